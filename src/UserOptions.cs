/// <summary>
/// State of the user's options; the client keeps only its hash and time.
/// </summary>
public class UserOptions : PersistantState {
}
