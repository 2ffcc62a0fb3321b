/// <summary>
/// Mutable pair of int coordinates, such as a move command's target; both default to zero.
/// </summary>
public class PointI
{
	public int X;
	public int Y;

	public PointI ()
	{
	}

	public PointI (int x, int y)
	{
		X = x;
		Y = y;
	}
}
