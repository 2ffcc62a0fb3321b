using System.Collections;

/// <summary>
/// Asks for one or several game states; each type goes with the hash of the state the client holds
/// (for the province state: the province id).
/// </summary>
public class UpdateGameStateAction : Action {
	
	// GameStateType items, boxed
	public ArrayList stateTypes;
	// long items, boxed, in the order of stateTypes
	public ArrayList stateHashes;
	
	public UpdateGameStateAction(GameStateType stateType, long stateHash) {
		stateTypes = new ArrayList();
		stateHashes = new ArrayList();
		stateTypes.Add(stateType);
		stateHashes.Add(stateHash);
	}
	
	public UpdateGameStateAction(ArrayList stateTypes, ArrayList stateHashes) {
		this.stateTypes = stateTypes;
		this.stateHashes = stateHashes;
	}
}
