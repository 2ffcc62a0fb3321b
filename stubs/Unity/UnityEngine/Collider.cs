// Stand-ins for Unity's colliders (no physics; PolygonCollider2D and BoxCollider2D know whether they hold a point).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public class BoxCollider : Collider { }

	public class Collider2D : Collider
	{
		/// <summary>Whether the world point lies inside this collider.</summary>
		public bool OverlapPoint(Vector2 point) { return enabled && Contains(transform.InverseTransformPoint(point)); }

		/// <summary>
		/// Every other 2D shape never holds a point here, whereas Unity's OverlapPoint tests each
		/// collider shape.
		/// </summary>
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

		public void SetPath(int index, Vector2[] path)
		{
			while (paths.Count <= index) paths.Add(new Vector2[0]);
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
