using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Orders map markers by their height on the map, lowest first. MapManager reverses the sorted list
/// and hands out z from the back, so a marker lower on the screen is drawn in front of one above it.
/// </summary>
public class GameObjectOrderingClass : IComparer<GameObject>
{
	public int Compare(GameObject x, GameObject y)
	{
		return x.transform.position.y.CompareTo(y.transform.position.y);
	}
}
