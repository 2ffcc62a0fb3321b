// Stand-in for UnityEngine.Camera: an orthographic camera (no rendering).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public bool orthographic = true;

		/// <summary>The first active camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }
	}
}
