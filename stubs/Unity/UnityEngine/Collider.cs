// Stand-ins for Unity's colliders (no physics; PolygonCollider2D and BoxCollider2D know whether they hold a point).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Collider2D : Collider
	{
		/// <summary>Whether the world point lies inside this collider.</summary>
		public bool OverlapPoint(Vector2 point) { return enabled && Contains(transform.InverseTransformPoint(point)); }

		internal virtual bool Contains(Vector2 local) { return false; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 center;
		public Vector2 size = Vector2.one;

		internal override bool Contains(Vector2 p)
		{
			return System.Math.Abs(p.x - center.x) <= size.x / 2 && System.Math.Abs(p.y - center.y) <= size.y / 2;
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		[SerializeField] List<Vector2[]> paths = new List<Vector2[]>();

		public int pathCount { get { return paths.Count; } set { while (paths.Count < value) paths.Add(new Vector2[0]); if (paths.Count > value) paths.RemoveRange(value, paths.Count - value); } }
		public Vector2[] points { get { return paths.Count > 0 ? paths[0] : new Vector2[0]; } set { SetPath(0, value); } }

		public Vector2[] GetPath(int index) { return (Vector2[])paths[index].Clone(); }

		public void SetPath(int index, Vector2[] path)
		{
			if (index >= paths.Count) pathCount = index + 1;
			paths[index] = (Vector2[])path.Clone();
		}

		/// <summary>Even-odd rule over all paths.</summary>
		internal override bool Contains(Vector2 p)
		{
			bool inside = false;
			foreach (Vector2[] path in paths)
				for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
					if ((path[i].y > p.y) != (path[j].y > p.y)
						&& p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
						inside = !inside;
			return inside;
		}
	}
}
