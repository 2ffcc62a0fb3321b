using UnityEngine;

/// <summary>
/// Sits on an army marker and holds the animator of its "UnitAnimation" child, whose "Unit" value
/// MapManager sets to the kind of troops shown.
/// </summary>
public class PlayUnitAnimation : MonoBehaviour
{
	public Animator anim;

	void Awake()
	{
		anim = transform.FindChild("UnitAnimation").GetComponent<Animator>();
	}

	/// <summary>
	/// Starts the march animation of a marker drawn when the map opens, once the army is known to move.
	/// </summary>
	public void StartAnimation()
	{
		Army army = GetComponent<UpdateUnitTime>().army;
		anim.SetBool("isAnimated", army != null && army.isMoving() && !army.isFighting());
	}
}
