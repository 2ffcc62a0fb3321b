/*
 * Plain data with public fields and no logic of its own beyond what it inherits from
 * PersistantState.
 */
using System.Collections.Generic;

/// <summary>
/// The game's settings and progress, as GameInfoStateDecoder reads them.
/// </summary>
public class GameInfoState : PersistantState {
	public int _dayOfGame;
	public long _nextDayTime;
	public bool _goldRound;
	public bool _demoGame;
	public bool _endOfGame;
	public string _password;
	public int _numOpenSlots;
	public int _numVictoryPoints;
	public byte _teamSettings;
	public byte _countrySelection;
	public int _numberOfTeams;
	public int _numberOfPlayers;
	public byte _aiLevel;
	public byte _ranked;
	/// <summary>
	/// No constructor creates this dictionary, so it stays null until something assigns it.
	/// </summary>
	public Dictionary<string, GameFeature> _gameFeatures;
	public long _startOfGame;
}
