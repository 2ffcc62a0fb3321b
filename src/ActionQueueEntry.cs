/*
 * Records a queued action, its error message and the game-state updates to request afterwards.
 * updateStates and updateHashes are parallel lists that the constructor pairs into
 * UpdateGameStateAction objects.
 */
using System;
using System.Collections;

public class ActionQueueEntry {
	
	public Action action;
	public ArrayList updateStates;
	public ArrayList updateHashes;
	public string errorMessage;
	
	public ArrayList updateActions;
	
	public ActionQueueEntry (Action action, string errorMessage, ArrayList updateStates, ArrayList updateHashes) {
		this.action = action;
		this.errorMessage = errorMessage;
		this.updateStates = updateStates;
		this.updateHashes = updateHashes;
		
		this.updateActions = new ArrayList();
		// Indexes both lists by the same i, so updateHashes needs at least as many entries as
		// updateStates, holding boxed longs.
		for (int i = 0; i < updateStates.Count; i++) {
			GameStateType stateType = (GameStateType) updateStates[i];
			long hash = (long) updateHashes[i];
			this.updateActions.Add(new UpdateGameStateAction(stateType, hash));
		}
	}
}
