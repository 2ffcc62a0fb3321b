/// <summary>
/// A closed border; Coords holds x at even and y at odd indices.
/// </summary>
public class Polygon
{
	public int NumPoints;
	public float[] Coords;

	public static Polygon PolygonWithSize (int numPoints)
	{
		Polygon p = new Polygon ();
		p.NumPoints = numPoints;
		p.Coords = new float[numPoints * 2];
		return p;
	}
}
