/// <summary>
/// Sends infantry and tanks of an army to a province (a move, or an attack where another nation
/// holds it), on a forced march if asked.
/// </summary>
public class ArmyAction : Action {
	
	public int armyId;
	public int targetProvinceId;
	public int infantry;
	public int tanks;
	public bool forcedMarch;
	
	public static ArmyAction ArmyActionWithArmy(int armyId, int targetProvinceId, int infantry, int tanks, bool forcedMarch) {
		ArmyAction action = new ArmyAction();
		action.armyId = armyId;
		action.targetProvinceId = targetProvinceId;
		action.infantry = infantry;
		action.tanks = tanks;
		action.forcedMarch = forcedMarch;
		return action;
	}
}
