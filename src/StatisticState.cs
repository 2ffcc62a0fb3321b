/// <summary>
/// State of the game's statistics; the client keeps only its hash and time.
/// </summary>
public class StatisticState : PersistantState {
}
