/*
 * Checks Province geometry and neighbour lookups on objects built by hand. WithBorder turns a flat
 * x,y list into a closed border, so IsInsidePoint can be tested on a square and on a concave U
 * shape. The second test creates land and sea connections directly and checks which provinces and
 * sea points count as neighbours.
 */
using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>
/// Province geometry and neighbourhood as the map builds them.
/// </summary>
public class ProvinceTests
{
	/// <summary>
	/// Takes pairs x0,y0,x1,y1,… and sizes the polygon one point larger than given, then repeats
	/// the first pair at the end. For the square's 8 numbers the border has 5 points, and
	/// Coords[8], Coords[9] hold 0,0. InitVertices runs only after Coords is complete.
	/// </summary>
	static Province WithBorder (params float[] xy)
	{
		Province province = new Province (1);
		province._border = Polygon.PolygonWithSize (xy.Length / 2 + 1);
		xy.CopyTo (province._border.Coords, 0);
		province._border.Coords[xy.Length] = xy[0];
		province._border.Coords[xy.Length + 1] = xy[1];
		province.InitVertices ();
		return province;
	}

	[Fact]
	public void PointInsideConvexAndConcaveBorders ()
	{
		Province square = WithBorder (0, 0, 10, 0, 10, 10, 0, 10);

		Assert.True (square.IsInsidePoint (new Vector2 (5, 5)));
		Assert.True (square.IsInsidePoint (new Vector2 (1, 9)));
		Assert.False (square.IsInsidePoint (new Vector2 (12, 5)));
		Assert.False (square.IsInsidePoint (new Vector2 (5, -1)));

		// A U open to the top: the notch between the arms is outside.
		Province u = WithBorder (0, 0, 30, 0, 30, 30, 20, 30, 20, 10, 10, 10, 10, 30, 0, 30);

		Assert.True (u.IsInsidePoint (new Vector2 (5, 25)));
		Assert.True (u.IsInsidePoint (new Vector2 (25, 25)));
		Assert.True (u.IsInsidePoint (new Vector2 (15, 5)));
		// (15,20) lies inside the bounding box but in the notch: above y 10 and between the arms
		// at x 10 and x 20.
		Assert.False (u.IsInsidePoint (new Vector2 (15, 20)));
	}

	[Fact]
	public void NeighboursThroughLandAndOneSeaPointButNotTwo ()
	{
		Province home = new Province (1);
		Province byLand = new Province (2);
		Province overSea = new Province (3);
		Province farOverSea = new Province (4);
		Province behindByLand = new Province (5);
		SeaPoint coast = new SeaPoint (10, new Vector2 (1, 0));
		SeaPoint open = new SeaPoint (11, new Vector2 (2, 0));
		SeaPoint far = new SeaPoint (12, new Vector2 (3, 0));
		// The connections are not kept in variables; constructing one is enough for its endpoints
		// to find it.
		new LandConnection (1, home, byLand, home);
		new LandConnection (2, byLand, behindByLand, byLand);
		new SeaConnection (3, home, coast);
		new SeaConnection (4, coast, overSea);
		new SeaConnection (5, home, open);
		new SeaConnection (6, open, far);
		new SeaConnection (7, far, farOverSea);

		// A neighbour is one land step away, or reached through a single sea point. behindByLand
		// needs two land steps and farOverSea needs two sea points, so neither is listed. Both sea
		// points next to home are listed.
		ArrayList provinces = home.NeighbouringProvinces ();
		ArrayList seaPoints = home.NeighbouringSeapoints ();

		Assert.Equal (2, provinces.Count);
		Assert.Contains (byLand, provinces.ToArray ());
		Assert.Contains (overSea, provinces.ToArray ());
		Assert.Equal (2, seaPoints.Count);
		Assert.Contains (coast, seaPoints.ToArray ());
		Assert.Contains (open, seaPoints.ToArray ());
	}
}
