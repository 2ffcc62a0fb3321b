/*
 * Bounces the object back and forth along its local left.
 */
using UnityEngine;

public class TweenArrow : MonoBehaviour {

	TweenPosition				tween;
	Vector3		start,end;
	
	public void StartTween () {
		start		= transform.position;
		Vector3 dir = transform.TransformDirection(Vector3.right).normalized;
		// The end point lies 30 units opposite local right; the motion repeats every 0.3 seconds.
		end			= start - dir*30.0f;
		
		tween 		= TweenPosition.Begin (gameObject, 0.3f, end);
		tween.style =	UITweener.Style.PingPong;
	}
}
