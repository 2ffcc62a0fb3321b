// Stand-in for NGUI's controls: buttons, the button that sends a message by name, progress bars and sliders, inputs, tables and scroll views.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback callback;

	public EventDelegate(Callback callback)
	{
		this.callback = callback;
	}

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		list.Add(new EventDelegate(callback));
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray())
			d.callback();
	}
}

public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;
}

/// <summary>
/// On a click, calls the method functionName on every component of target (its own object when
/// target is null).
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (string.IsNullOrEmpty(functionName))
			return;
		(target == null ? gameObject : target).SendMessage(functionName);
	}
}

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float current = 1f;

	/// <summary>Kept within 0..1; setting it runs onChange.</summary>
	public float value
	{
		get { return current; }
		set
		{
			current = Mathf.Clamp01(value);
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public bool isSelected;
	string text = "";

	/// <summary>The typed text, shown in label.</summary>
	public string value
	{
		get { return text; }
		set
		{
			text = value ?? "";
			if (label != null)
				label.text = text;
		}
	}
}

/// <summary>Orders its children by name on the frame after repositionNow is set.</summary>
public class UITable : MonoBehaviour
{
	public bool repositionNow;

	void LateUpdate()
	{
		if (repositionNow) {
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
			children.Add(transform.GetChild(i));
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		foreach (Transform child in children)
			child.SetAsLastSibling();
	}
}

/// <summary>Nothing scrolls here: the content always stands at its start.</summary>
public class UIScrollView : MonoBehaviour
{
	public void ResetPosition()
	{
	}
}
