using UnityEngine;

/// <summary>
/// Scale factor of the display against the screen height the map lines were drawn for: 1 on that
/// height, 0.5 on half of it. ProvincesManager and WayArrow scale their line widths by it, so it must
/// wake before them.
/// </summary>
public class DisplayManager : MonoBehaviour
{
	public static DisplayManager Instance;

	private const float REFERENCE_HEIGHT = 640f;

	public float factor = 1f;

	void Awake()
	{
		Instance = this;
		factor = Screen.height / REFERENCE_HEIGHT;
	}
}
