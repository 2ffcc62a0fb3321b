/// <summary>
/// The units of one type in an army.
/// </summary>
public class Unit {
	public int _unitType; // Unit_t
	public int _size;
}
