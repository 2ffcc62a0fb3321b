/*
 * Builds a binary message in memory: each value goes through one BinaryWriter over a MemoryStream,
 * so bytes pile up in call order and GetBuffer returns all of them. Multi-byte integers are put in
 * network (big-endian) order first. Strings and points begin with a MelmeraODFTypes tag byte, and
 * a null point or null or empty string becomes a lone NULL tag.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

public class BinaryMelmeraWriter
{
	protected BinaryWriter writer;
	protected MemoryStream stream;

	public BinaryMelmeraWriter ()
	{
		stream = new MemoryStream ();
		writer = new BinaryWriter (stream, new UTF8Encoding ());

	}

	public long GetSize ()
	{
		return this.stream.Length;
	}

	public long Length ()
	{
		return this.stream.Length;
	}

	public byte[] GetBuffer ()
	{
		// Returns a copy sized to the written data, not the stream's larger internal buffer.
		return this.stream.ToArray ();
	}

	public void Flush ()
	{
		this.stream.Flush ();
	}

	public void WriteNull ()
	{
		WriteByte ((byte)MelmeraODFTypes.NULL);
	}

	public void WriteByte (byte b)
	{
		this.writer.Write (b);
	}

	public void WriteWord (short word)
	{
		this.writer.Write (System.Net.IPAddress.HostToNetworkOrder (word));
	}

	public void WriteInt (int int32)
	{
		this.writer.Write (System.Net.IPAddress.HostToNetworkOrder (int32));
	}

	public void WriteLong (long int64)
	{
		this.writer.Write (System.Net.IPAddress.HostToNetworkOrder (int64));
	}

	public void WriteString (string str)
	{
		if (string.IsNullOrEmpty (str)) {
			WriteNull ();
			return;
		}

		byte[] uft8Bytes = System.Text.Encoding.UTF8.GetBytes (str);
		// The 16-bit prefix holds at most 65535 bytes: a longer text is cut there, before a whole character.
		int byteSize = Math.Min (uft8Bytes.Length, ushort.MaxValue);
		// A byte of the form 10xxxxxx continues a character, so stepping back past such bytes puts
		// the cut on a lead byte.
		while (byteSize < uft8Bytes.Length && (uft8Bytes [byteSize] & 0xC0) == 0x80) {
			byteSize--;
		}
		this.WriteByte ((byte)MelmeraODFTypes.STRING);
		// A 65535-byte length casts to short -1, whose bits are written as FF FF and read back
		// unsigned.
		this.WriteWord ((short)byteSize);
		this.writer.Write (uft8Bytes, 0, byteSize);
	}

	public void WriteBytes (byte[] bytes)
	{
		this.writer.Write (bytes);
	}

	public void WriteBool (bool value)
	{
		this.writer.Write (value);
	}

	public void WriteDouble (double value)
	{
		this.WriteLong (BitConverter.DoubleToInt64Bits (value));
	}

	public void WritePoint (PointI point)
	{
		if (null == point) {
			WriteNull ();
			return;
		}
		this.WriteByte ((byte)MelmeraODFTypes.POINT);
		this.WriteInt (point.X);
		this.WriteInt (point.Y);
	}

	public void WritePoint2D (PointD point)
	{
		this.WriteByte ((byte)MelmeraODFTypes.POINT_2D);
		this.WriteDouble (point.X);
		this.WriteDouble (point.Y);
		
	}

	public void WriteFloat (float value)
	{
		byte[] float2arrayBase = BitConverter.GetBytes (value);
		// Reversing the host-order bytes gives big-endian on a little-endian host.
		Array.Reverse (float2arrayBase);
		this.WriteBytes (float2arrayBase);
	}
}
