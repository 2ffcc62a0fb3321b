/// <summary>
/// Unit types of an army's parts (Unit._unitType).
/// </summary>
public static class Unit_t {
	public static int UNIT_INFANTRY() {return 0;}
	public static int UNIT_ARMOR() {return 1;}
}
