/// <summary>
/// Base of every request to the game server; ActionEncoding finds the encoder by the concrete class.
/// </summary>
public abstract class Action {
}
