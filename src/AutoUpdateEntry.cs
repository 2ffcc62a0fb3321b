using System;

public class AutoUpdateEntry {
	
	//what type of actionstate to update
	public GameStateType stateType;
	
	//minimum amount of seconds in between update actions
	public double timeBetweenUpdates;
	
	//when was the last time we sent an update action
	public DateTime lastUpdate;
	
	/// <summary>
	/// lastUpdate stays at DateTime.MinValue, so the first interval check sees a long elapsed time.
	/// </summary>
	public AutoUpdateEntry(GameStateType stateTypeId, double interval){
		stateType = stateTypeId;
		timeBetweenUpdates = interval;
	}
}
