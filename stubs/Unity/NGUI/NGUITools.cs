// Stand-in for NGUI's NGUITools: adding a child from a template, activating and destroying objects.
using UnityEngine;

public static class NGUITools
{
	/// <summary>A copy of prefab under parent, on parent's layer, at its origin.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab, parent.transform);
		go.layer = parent.layer;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
			go.SetActive(state);
	}

	/// <summary>A GameObject leaves its parent at once (a table no longer counts it) and is destroyed at the end of the frame.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null)
			return;
		if (obj is GameObject go)
			go.transform.parent = null;
		Object.Destroy(obj);
	}
}
