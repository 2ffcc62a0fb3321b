using System;
using System.Collections.Generic;

/// <summary>
/// Base of every state the game server sends: the server's hash and time of the state, and when the
/// client last received it.
/// </summary>
public class PersistantState {
	public long serverHash;
	public long timestamp;
	public DateTime lastUpdateUTC;

	private static Dictionary<string, GameStateType> stateTypes;

	/// <summary>
	/// The server's class name of each state (and of a single province) with its type.
	/// </summary>
	public static Dictionary<string, GameStateType> GetAllStateTypes() {
		if (stateTypes == null) {
			Dictionary<string, GameStateType> types = new Dictionary<string, GameStateType>();
			types.Add("ultshared.UltAdminState", GameStateType.STATE_TYPE_ADMIN);
			types.Add("ultshared.UltArmyState", GameStateType.STATE_TYPE_ARMY);
			types.Add("ultshared.UltCompleteServerStateWrapper", GameStateType.STATE_TYPE_COMPLETE_WRAPPER);
			types.Add("ultshared.UltDiplomacyState", GameStateType.STATE_TYPE_DIPLOMACY);
			types.Add("ultshared.UltGameInfoState", GameStateType.STATE_TYPE_GAME_INFO);
			types.Add("ultshared.UltInventory", GameStateType.STATE_TYPE_INVENTORY);
			types.Add("ultshared.UltMapState", GameStateType.STATE_TYPE_MAP);
			types.Add("ultshared.UltMapInfoState", GameStateType.STATE_TYPE_MAP_INFO);
			types.Add("ultshared.UltModState", GameStateType.STATE_TYPE_MOD);
			types.Add("ultshared.UltNewspaperState", GameStateType.STATE_TYPE_NEWSPAPER);
			types.Add("ultshared.UltPlayerState", GameStateType.STATE_TYPE_PLAYER);
			types.Add("ultshared.UltPremiumState", GameStateType.STATE_TYPE_PREMIUM);
			types.Add("ultshared.UltProvince", GameStateType.STATE_TYPE_PROVINCE_STATE);
			types.Add("ultshared.UltResourceState", GameStateType.STATE_TYPE_RESOURCE);
			types.Add("ultshared.UltSMSOptions", GameStateType.STATE_TYPE_SMS_OPTIONS);
			types.Add("ultshared.UltSpyState", GameStateType.STATE_TYPE_SPY);
			types.Add("ultshared.UltStatisticState", GameStateType.STATE_TYPE_STATISTIC);
			types.Add("ultshared.UltTutorialState", GameStateType.STATE_TYPE_TUTORIAL_STATE);
			types.Add("ultshared.UltUserOptions", GameStateType.STATE_TYPE_USER_OTPIONS);
			stateTypes = types;
		}
		return stateTypes;
	}

	/// <summary>
	/// Throws KeyNotFoundException for a class name that is no state.
	/// </summary>
	public static GameStateType GameStateTypeForName(string name) {
		return GetAllStateTypes()[name];
	}

	/// <summary>
	/// Every state's content starts with these two: long server hash, long timestamp.
	/// </summary>
	public void ConsumeHeader(BinaryMelmeraReader data) {
		serverHash = data.ConsumeLong();
		timestamp = data.ConsumeLong();
	}
}
