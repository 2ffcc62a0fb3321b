using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Input of the map camera. A tap on a province hands its "Area" to the provinces through
/// "OnTouchProvince"; menus and dialogs block the map while they lie over it. The camera moves and
/// zooms on "OnMoveZoomTo", kept over the sea when isCameraClamp is set.
/// </summary>
public class MapInput : MonoBehaviour
{
	public bool isCameraClamp = true;
	public bool isBlocked = false;

	void OnEnable()
	{
		Messenger<Vector3, float, float>.AddListener("OnMoveZoomTo", OnMoveZoomTo);
		Messenger.AddListener("OnBlockRaycast", OnBlockRaycast);
		Messenger.AddListener("OnFreeMapInput", OnFreeMapInput);
	}

	void OnDisable()
	{
		Messenger<Vector3, float, float>.RemoveListener("OnMoveZoomTo", OnMoveZoomTo);
		Messenger.RemoveListener("OnBlockRaycast", OnBlockRaycast);
		Messenger.RemoveListener("OnFreeMapInput", OnFreeMapInput);
	}

	void OnBlockRaycast()
	{
		isBlocked = true;
	}

	void OnFreeMapInput()
	{
		isBlocked = false;
	}

	/// <summary>
	/// Centres the camera on the point and zooms so that a height of size fills the view.
	/// </summary>
	void OnMoveZoomTo(Vector3 center, float size, float time)
	{
		Camera cam = GetComponent<Camera>();
		if (isCameraClamp && MapManager.seaMax != MapManager.seaMin)
		{
			center.x = Mathf.Clamp(center.x, MapManager.seaMin.x, MapManager.seaMax.x);
			center.y = Mathf.Clamp(center.y, MapManager.seaMin.y, MapManager.seaMax.y);
		}
		transform.position = new Vector3(center.x, center.y, transform.position.z);
		if (size > 0)
		{
			cam.orthographicSize = size;
		}
	}

	/// <summary>
	/// A touch on the map at a world point: the province whose area holds it is touched.
	/// </summary>
	public void Tap(Vector2 point)
	{
		GameObject controller = GameObject.FindGameObjectWithTag("MapViewController");
		if (isBlocked || controller == null)
		{
			return;
		}
		MapManager map = controller.GetComponent<MapViewController>().map;
		foreach (GameObject province in new List<GameObject>(map.provincesObjs.Values))
		{
			Transform area = province.transform.FindChild("Area");
			if (area.GetComponent<PolygonCollider2D>().OverlapPoint(point))
			{
				Messenger<Transform>.Broadcast("OnTouchProvince", area);
				return;
			}
		}
	}
}
