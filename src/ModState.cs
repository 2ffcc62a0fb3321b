using System.Collections.Generic;

/// <summary>
/// The game's settings by name (e.g. "premiumCurrencyItem", "factoryLevelTanks").
/// </summary>
public class ModState : PersistantState {
	public Dictionary<string, int> _options;

	public ModState() {
		_options = new Dictionary<string, int>();
	}
}
