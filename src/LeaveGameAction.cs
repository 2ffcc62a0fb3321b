/// <summary>
/// Leaves the game of the auth block; the server frees the player's nation.
/// </summary>
public class LeaveGameAction : Action {
}
