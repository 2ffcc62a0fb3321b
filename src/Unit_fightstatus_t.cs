/// <summary>
/// Whether an army fights (Army._fightStatus); an attacking army's _attackUnitId names its enemy.
/// </summary>
public static class Unit_fightstatus_t {
	public const int UNIT_FIGHTSTATUS_NONE = 0;
	public const int UNIT_FIGHTSTATUS_ATTACK = 1;
}
