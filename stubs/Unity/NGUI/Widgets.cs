// Stand-in for NGUI's widgets and panels: what a widget shows (text, sprite name, colour, size) is kept for Start's `show`; there is no renderer.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UI2DSprite : UIWidget
{
}

public class UIPanel : MonoBehaviour
{
	public Vector4 baseClipRegion;
}

/// <summary>Nothing is drawn here, so no panel has a draw call.</summary>
public class UIDrawCall
{
	public static BetterList<UIDrawCall> list = new BetterList<UIDrawCall>();

	public UIPanel panel;
	public int finalRenderQueue;
}

public class BetterList<T> : List<T>
{
	public int size { get { return Count; } }
}
