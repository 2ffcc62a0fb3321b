/*
 * Unity component holding a TcpClient that each ConnectWithHost call replaces.
 */
using UnityEngine;
using System.Net.Sockets;

public class PacketOrientedConnection : MonoBehaviour {

	TcpClient tcpClient;
	
	void Awake() {
	
	}
	
	void ConnectWithHost(string host, int port) {
		tcpClient = new TcpClient();
	}
}
