/// <summary>
/// Message type byte of a request's header: a user action that changes the game, or a request that
/// only reads it.
/// </summary>
public enum ActionType {
	ACTION = 1,
	UPDATE = 2
}
