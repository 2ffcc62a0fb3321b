/// <summary>
/// The map's touch input, in its smallest form so far: what MenuView sets.
/// </summary>
public class MapInput : UnityEngine.MonoBehaviour {
	public bool isCameraClamp;
}
