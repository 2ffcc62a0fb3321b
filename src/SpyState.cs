/// <summary>
/// State of the nation's spies; the client keeps only its hash and time.
/// </summary>
public class SpyState : PersistantState {
}
