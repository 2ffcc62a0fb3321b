// Stand-in for NGUI's tweens and SpringPosition: they really move positions and colours over frames.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	float factor;
	float direction = 1f;

	protected abstract void OnUpdate(float factor);

	void Update()
	{
		factor += direction * (duration > 0f ? Time.deltaTime / duration : 1f);
		if (style == Style.Once && factor >= 1f) {
			OnUpdate(1f);
			enabled = false;
			return;
		}
		if (style == Style.Loop && factor > 1f)
			factor -= Mathf.Floor(factor);
		if (style == Style.PingPong && (factor > 1f || factor < 0f)) {
			factor = factor > 1f ? 2f - factor : -factor;
			direction = -direction;
		}
		OnUpdate(factor);
	}

	/// <summary>The tween of that type on go (added if missing), restarted from its current state.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.style = Style.Once;
		tween.duration = duration;
		tween.factor = 0f;
		tween.direction = 1f;
		tween.enabled = true;
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}
}

/// <summary>Tweens the colour of the object's widget, or else of its renderer's material.</summary>
public class TweenColor : UITweener
{
	public Color from;
	public Color to;

	Color current
	{
		get {
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
				return widget.color;
			return renderer != null ? renderer.material.color : Color.white;
		}
		set {
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
				widget.color = value;
			else if (renderer != null)
				renderer.material.color = value;
		}
	}

	protected override void OnUpdate(float factor)
	{
		current = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		tween.from = tween.current;
		tween.to = color;
		return tween;
	}
}

/// <summary>
/// Moves the local position toward target a little each frame (more for a higher strength); once
/// there, it disables itself and calls onFinished. Idle until a target is given.
/// </summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished(SpringPosition spring);

	public float strength = 10f;
	public OnFinished onFinished;
	Vector3 goal;
	bool hasGoal;

	public Vector3 target
	{
		get { return goal; }
		set { goal = value; hasGoal = true; }
	}

	void Update()
	{
		if (!hasGoal)
			return;
		Vector3 pos = Vector3.Lerp(transform.localPosition, goal, 1f - (float)System.Math.Exp(-strength * Time.deltaTime));
		if ((pos - goal).sqrMagnitude > 0.0001f) {
			transform.localPosition = pos;
			return;
		}
		transform.localPosition = goal;
		enabled = false;
		if (onFinished != null)
			onFinished(this);
	}
}
