// Stand-in for the Vectrosity line plugin: each line keeps its points, colour and width, and Draw3D puts the points in its vectorObject's mesh (no renderer).
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete, Points }

	public enum Joins { Fill, Weld, None }

	public enum EndCap { Front, Back, Both, Mirror, None }

	public class VectorLine
	{
		static readonly Dictionary<string, EndCap> endCaps = new Dictionary<string, EndCap>();

		public string name;
		public Vector3[] points;
		public Color color;
		public float lineWidth;
		public string endCap;
		public GameObject vectorObject;

		public VectorLine(string name, Vector3[] points, Material material, float width)
			: this(name, points, Color.white, material, width, LineType.Discrete, Joins.None)
		{
		}

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width)
			: this(name, points, color, material, width, LineType.Discrete, Joins.None)
		{
		}

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			this.points = points;
			this.color = color;
			this.lineWidth = width;
		}

		/// <summary>Registers a named end cap that lines name in endCap.</summary>
		public static void SetEndCap(string name, EndCap capType, Material material, Texture2D texture)
		{
			endCaps[name] = capType;
		}

		public static void RemoveEndCap(string name)
		{
			endCaps.Remove(name);
		}

		/// <summary>Makes the line's object on its first call; each call puts the current points in its mesh.</summary>
		public void Draw3D()
		{
			if (endCap != null && !endCaps.ContainsKey(endCap))
				Debug.LogError("VectorLine \"" + name + "\": no end cap named \"" + endCap + "\"");
			if (vectorObject == null) {
				vectorObject = new GameObject(name);
				vectorObject.AddComponent<MeshFilter>().mesh = new Mesh();
			}
			vectorObject.GetComponent<MeshFilter>().mesh.vertices = (Vector3[])points.Clone();
		}

		public void Resize(Vector3[] newPoints)
		{
			points = newPoints;
		}

		public void SetColor(Color newColor)
		{
			color = newColor;
		}

		public void SetTextureScale(float scale)
		{
		}

		public void SetTextureScale(float scale, float offset)
		{
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line != null && line.vectorObject != null)
				Object.Destroy(line.vectorObject);
			line = null;
		}
	}

	public class VectorPoints : VectorLine
	{
		public VectorPoints(string name, Vector3[] points, Material material, float width)
			: base(name, points, Color.white, material, width, LineType.Points, Joins.None)
		{
		}
	}
}
