using System.Collections.Generic;

/// <summary>
/// The armies the nation sees, by army id.
/// </summary>
public class ArmyState : PersistantState {
	public Dictionary<int, Army> _armies;

	public ArmyState() {
		_armies = new Dictionary<int, Army>();
	}
}
