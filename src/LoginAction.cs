/// <summary>
/// Logs the user of the auth block in to its game and nation.
/// </summary>
public class LoginAction : Action {
}
