using System.Collections.Generic;

/// <summary>
/// The nations of the game by player id.
/// </summary>
public class PlayerState : PersistantState {
	public Dictionary<int, PlayerProfile> _players;

	public PlayerState() {
		_players = new Dictionary<int, PlayerProfile>();
	}
}
