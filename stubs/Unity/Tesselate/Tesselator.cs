// Stand-in for the Tesselate triangulator plugin: ear clipping of one simple contour, reported as triangles through the callbacks.
using System;
using System.Collections.Generic;

namespace Tesselate
{
	public class Tesselator
	{
		public enum TriangleListType { LineLoop, Triangles, TriangleStrip, TriangleFan }

		public delegate void CallBeginDelegate(TriangleListType type);
		public delegate void CallEndDelegate();
		public delegate void CallVertexDelegate(int data);
		public delegate void CallCombineDelegate(double[] coords3, int[] data4, double[] weight4, out int outData);
		public delegate void CallEdgeFlagDelegate(bool isEdge);

		public event CallBeginDelegate callBegin;
		public event CallEndDelegate callEnd;
		public event CallVertexDelegate callVertex;
		// Only needed where contours cross; a simple contour never calls it.
#pragma warning disable 0067
		public event CallCombineDelegate callCombine;
#pragma warning restore 0067
		public event CallEdgeFlagDelegate callEdgeFlag;

		readonly List<double[]> coords = new List<double[]>();
		readonly List<int> data = new List<int>();

		public void BeginPolygon()
		{
			coords.Clear();
			data.Clear();
		}

		public void BeginContour()
		{
		}

		public void AddVertex(double[] coords3, int vertexData)
		{
			coords.Add(coords3);
			data.Add(vertexData);
		}

		public void EndContour()
		{
		}

		/// <summary>
		/// Projects the contour onto the plane of its normal and clips ears until one triangle is
		/// left; each triangle keeps the contour's winding, its edges flagged as border or inside.
		/// </summary>
		public void EndPolygon()
		{
			int n = coords.Count;
			if (n < 3)
				return;
			double nx = 0, ny = 0, nz = 0;
			for (int i = 0; i < n; i++) {
				double[] a = coords[i], b = coords[(i + 1) % n];
				nx += (a[1] - b[1]) * (a[2] + b[2]);
				ny += (a[2] - b[2]) * (a[0] + b[0]);
				nz += (a[0] - b[0]) * (a[1] + b[1]);
			}
			// drop the axis the normal points along; orientation from the sign of that component
			int u = 0, v = 1;
			double sign = nz;
			if (Math.Abs(nx) > Math.Abs(ny) && Math.Abs(nx) > Math.Abs(nz)) {
				u = 1; v = 2; sign = nx;
			} else if (Math.Abs(ny) > Math.Abs(nz)) {
				u = 2; v = 0; sign = ny;
			}
			double[] px = new double[n], py = new double[n];
			for (int i = 0; i < n; i++) {
				px[i] = coords[i][u];
				py[i] = coords[i][v] * (sign < 0 ? -1 : 1);
			}

			List<int> left = new List<int>();
			for (int i = 0; i < n; i++)
				left.Add(i);
			callBegin?.Invoke(TriangleListType.Triangles);
			while (left.Count > 3) {
				int ear = FindEar(left, px, py);
				int count = left.Count;
				int prev = left[(ear + count - 1) % count], cur = left[ear], next = left[(ear + 1) % count];
				Emit(prev, cur, next, IsBorder(prev, cur, n), IsBorder(cur, next, n), false);
				left.RemoveAt(ear);
			}
			Emit(left[0], left[1], left[2], IsBorder(left[0], left[1], n), IsBorder(left[1], left[2], n), IsBorder(left[2], left[0], n));
			callEnd?.Invoke();
		}

		static bool IsBorder(int a, int b, int n)
		{
			return (a + 1) % n == b;
		}

		void Emit(int a, int b, int c, bool edgeAB, bool edgeBC, bool edgeCA)
		{
			callEdgeFlag?.Invoke(edgeAB);
			callVertex?.Invoke(data[a]);
			callEdgeFlag?.Invoke(edgeBC);
			callVertex?.Invoke(data[b]);
			callEdgeFlag?.Invoke(edgeCA);
			callVertex?.Invoke(data[c]);
		}

		static double Cross(int a, int b, int c, double[] px, double[] py)
		{
			return (px[b] - px[a]) * (py[c] - py[a]) - (py[b] - py[a]) * (px[c] - px[a]);
		}

		/// <summary>
		/// A convex corner whose triangle holds no other remaining vertex; with none (a degenerate
		/// contour), the corner with the largest turn.
		/// </summary>
		static int FindEar(List<int> left, double[] px, double[] py)
		{
			int count = left.Count, best = 0;
			double bestTurn = double.MinValue;
			for (int i = 0; i < count; i++) {
				int a = left[(i + count - 1) % count], b = left[i], c = left[(i + 1) % count];
				double turn = Cross(a, b, c, px, py);
				if (turn > bestTurn) {
					bestTurn = turn;
					best = i;
				}
				if (turn <= 0)
					continue;
				bool empty = true;
				foreach (int p in left) {
					if (p == a || p == b || p == c)
						continue;
					if (Cross(a, b, p, px, py) >= 0 && Cross(b, c, p, px, py) >= 0 && Cross(c, a, p, px, py) >= 0) {
						empty = false;
						break;
					}
				}
				if (empty)
					return i;
			}
			return best;
		}
	}
}
