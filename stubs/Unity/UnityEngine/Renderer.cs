// Stand-ins for Unity's renderers, MeshFilter, Mesh, Material and Texture2D (no drawing; bounds come from the mesh and transform).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool isEnabled = true;
		[SerializeField] Material shared;
		bool instanced;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public int sortingOrder;
		public string sortingLayerName = "Default";

		public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }

		/// <summary>This renderer's own copy of its shared material, made at the first use, as in Unity.</summary>
		public Material material
		{
			get
			{
				if (!instanced) { shared = new Material(shared); instanced = true; }
				return shared;
			}
			set { shared = value; instanced = true; }
		}

		/// <summary>The world box around the mesh (or the object's point where there is none).</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter == null ? null : filter.sharedMesh;
				if (mesh == null || mesh.vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
				Bounds local = mesh.bounds;
				Vector3 min = local.min, max = local.max;
				var b = new Bounds(transform.TransformPoint(min), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { }

	public class MeshFilter : Component
	{
		[SerializeField] Mesh shared;
		public Mesh sharedMesh { get { return shared; } set { shared = value; } }
		/// <summary>
		/// This returns the shared mesh itself and creates one only when there is none; Unity's
		/// mesh getter instead makes this filter its own copy of the shared mesh on first access.
		/// </summary>
		public Mesh mesh { get { if (shared == null) shared = new Mesh(); return shared; } set { shared = value; } }
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;

		/// <summary>Setting the vertices recalculates the bounds, as in Unity.</summary>
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(verts[0], Vector3.zero);
			foreach (Vector3 v in verts) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>
		/// Does nothing here; Unity computes vertex normals from the triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public int renderQueue = 2000;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public void SetColor(string property, Color value) { if (property == "_Color") color = value; else colors[property] = value; }

		internal Material() { name = "Default"; }

		public Material(Material source)
		{
			name = source == null ? "Default" : source.name;
			if (source == null) return;
			color = source.color;
			renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color>(source.colors);
		}
	}

	public class Texture2D : Object { }

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Material material;
	}
}
