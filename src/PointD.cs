/// <summary>
/// Mutable pair of double coordinates; the parameterless constructor leaves both at zero.
/// </summary>
public class PointD
{
	public double X;
	public double Y;

	public PointD ()
	{
	}

	public PointD (double x, double y)
	{
		X = x;
		Y = y;
	}
}
