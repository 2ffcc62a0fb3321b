/// <summary>
/// Starts playing the nation of the auth block in its game.
/// </summary>
public class ActivateGameAction : Action {
}
