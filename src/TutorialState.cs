/// <summary>
/// State of the tutorial's progress on the server; the client keeps only its hash and time.
/// </summary>
public class TutorialState : PersistantState {
}
