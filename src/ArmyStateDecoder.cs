/// <summary>
/// Content: long server hash, long timestamp, int count, then per army int army id, int owner id,
/// int location id, point position (where it stands, or where its move started), int forced march
/// (2 for a forced march, else 0), int id of the army it attacks, int fight status, long arrival time
/// (ms, 0 when standing), int unit count, per unit (int unit type, int size), int command count, per move
/// command (point target, long start time in ms). The army's size is the sum of its units.
/// </summary>
public class ArmyStateDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		ArmyState state = new ArmyState();
		state.ConsumeHeader(data);
		int count = data.ConsumeInt();
		for (int i = 0; i < count; i++) {
			Army army = new Army();
			army._unitId = data.ConsumeInt();
			army._ownerId = data.ConsumeInt();
			army._locationId = data.ConsumeInt();
			PointI position = data.ConsumePoint();
			army._position = new UnityEngine.Vector2(position.X, position.Y);
			army._forcedMarch = data.ConsumeInt();
			army._attackUnitId = data.ConsumeInt();
			army._fightStatus = data.ConsumeInt();
			army._targetArrivalTime = data.ConsumeLong();
			int numUnits = data.ConsumeInt();
			for (int j = 0; j < numUnits; j++) {
				Unit unit = new Unit();
				unit._unitType = data.ConsumeInt();
				unit._size = data.ConsumeInt();
				army._units[unit._unitType] = unit;
				army._size += unit._size;
			}
			int numCommands = data.ConsumeInt();
			for (int j = 0; j < numCommands; j++) {
				MoveCommand move = new MoveCommand();
				move._targetPos = data.ConsumePoint();
				move._startTime = data.ConsumeLong();
				army._commands.Add(move);
			}
			state._armies[army._unitId] = army;
		}
		return state;
	}
}
