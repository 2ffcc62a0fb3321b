// Stand-in for the iTween plugin: ColorTo, MoveBy and RotateBy really tween over frames (linear; ease types are not applied), with delay and loop type.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each ColorTo, MoveBy or RotateBy call adds one iTween component to the target, reading time,
/// delay and looptype case-insensitively; Update then lerps from the captured start value each
/// frame and destroys the component once a non-looping tween ends.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum LoopType { none, loop, pingPong }

	enum Kind { Color, Move, Rotate }

	Kind kind;
	float time = 1f;
	float delay;
	LoopType loopType = LoopType.none;
	Color fromColor, toColor;
	Vector3 fromVector, toVector;
	float elapsed;

	/// <summary>A table from alternating keys and values.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		// An odd trailing argument is silently dropped here, whereas iTween's Hash logs an error
		// and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2)
			table[args[i]] = args[i + 1];
		return table;
	}

	/// <summary>To "color" on the object's renderer material.</summary>
	public static void ColorTo(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, Kind.Color, args);
		tween.fromColor = target.GetComponent<Renderer>().material.color;
		tween.toColor = (Color)Get(args, "color");
	}

	/// <summary>By "x", "y", "z" in local space.</summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, Kind.Move, args);
		tween.fromVector = target.transform.localPosition;
		tween.toVector = tween.fromVector + Amount(args, 1f);
	}

	/// <summary>By "x", "y", "z" in whole turns.</summary>
	public static void RotateBy(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, Kind.Rotate, args);
		tween.fromVector = target.transform.localEulerAngles;
		tween.toVector = tween.fromVector + Amount(args, 360f);
	}

	/// <summary>Stops every tween on the object at once.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.enabled = false;
			Destroy(tween);
		}
	}

	static iTween Launch(GameObject target, Kind kind, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		object value;
		if ((value = Get(args, "time")) != null)
			tween.time = Convert.ToSingle(value);
		if ((value = Get(args, "delay")) != null)
			tween.delay = Convert.ToSingle(value);
		if ((value = Get(args, "looptype")) != null)
			tween.loopType = value is LoopType type ? type : (LoopType)Enum.Parse(typeof(LoopType), value.ToString());
		return tween;
	}

	/// <summary>Keys are matched without regard to case ("looptype", "loopType").</summary>
	static object Get(Hashtable args, string key)
	{
		foreach (DictionaryEntry entry in args)
			if (string.Equals(entry.Key.ToString(), key, StringComparison.OrdinalIgnoreCase))
				return entry.Value;
		return null;
	}

	static Vector3 Amount(Hashtable args, float scale)
	{
		Vector3 amount = Vector3.zero;
		object value;
		if ((value = Get(args, "x")) != null)
			amount.x = Convert.ToSingle(value) * scale;
		if ((value = Get(args, "y")) != null)
			amount.y = Convert.ToSingle(value) * scale;
		if ((value = Get(args, "z")) != null)
			amount.z = Convert.ToSingle(value) * scale;
		return amount;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay)
			return;
		float percent = time > 0f ? (elapsed - delay) / time : 1f;
		if (loopType == LoopType.none && percent >= 1f) {
			Apply(1f);
			enabled = false;
			Destroy(this);
			return;
		}
		if (loopType == LoopType.loop)
			percent -= Mathf.Floor(percent);
		if (loopType == LoopType.pingPong) {
			percent %= 2f;
			if (percent > 1f)
				percent = 2f - percent;
		}
		Apply(percent);
	}

	void Apply(float percent)
	{
		switch (kind) {
		case Kind.Color:
			GetComponent<Renderer>().material.color = Color.Lerp(fromColor, toColor, percent);
			break;
		case Kind.Move:
			transform.localPosition = Vector3.Lerp(fromVector, toVector, percent);
			break;
		case Kind.Rotate:
			transform.localEulerAngles = Vector3.Lerp(fromVector, toVector, percent);
			break;
		}
	}
}
