/*
 * Triangulates one polygon outline with the Tesselate library into a flat list of vertex indices
 * into the input array, which ProvincesManager reads as mesh triangles. Every vertex goes into one
 * contour tagged with its array position, and VertexCallBack appends those tags in the order the
 * tessellator emits them.
 */
using UnityEngine;
using System.Collections.Generic;
using Tesselate;
/// <summary>
/// 任意多边形网格，剖分类
/// </summary>
public class Tesselation
{
	public static Tesselation Instance;
	public Tesselator tesselator;
	public List<int> m_VertexIndexList=new List<int>();//绘界面多边形的三角形索引值

	public List<Vector3> verts = new List<Vector3>();
    int dataIndex;
	//划分组件
	private Tesselator.TriangleListType m_TriangleListType;

	public Tesselation()
	{
	}


	public void Tesselate(Vector3[] vert)
	{
        // A fresh tesselator and cleared lists on each call let one instance be reused without
        // mixing results.
        tesselator = new Tesselator();
        tesselator.callBegin += new Tesselator.CallBeginDelegate(BeginCallBack);
		tesselator.callEnd += new Tesselator.CallEndDelegate(EndCallBack);
		tesselator.callVertex += new Tesselator.CallVertexDelegate(VertexCallBack);
		tesselator.callCombine+= new Tesselator.CallCombineDelegate(CombineCallBack);
		tesselator.callEdgeFlag += new Tesselator.CallEdgeFlagDelegate(EdgeFlagCallBack);
		m_VertexIndexList.Clear();

		verts.Clear();

		tesselator.BeginPolygon();
		tesselator.BeginContour();
		for(int i = 0; i < vert.Length; i++)
		{
			double[] data = new double[3];
			data[0] = vert[i].x;
			data[1] = vert[i].y;
			data[2] = vert[i].z;

			verts.Add(new Vector3(vert[i].x,vert[i].y,vert[i].z));

			tesselator.AddVertex(data ,i);
		}
		tesselator.EndContour();
		tesselator.EndPolygon();
	}

	public void BeginCallBack(Tesselator.TriangleListType type) 
	{ 
	}

	public void EndCallBack()
	{

	}

	public void VertexCallBack(int index) 
	{ 
		m_VertexIndexList.Add(index);
	}

	public void CombineCallBack(double[] coords3 , int[] data4 , double[] weight4 , out int outData)
	{
		// No new vertex is made where edges cross; the third of the four source indices is reused,
		// so indices stay within the input array.
		outData = data4[2];
	}

	public void EdgeFlagCallBack(bool IsEdge)
	{

	}

}
