/// <summary>
/// State of the map's info; the client keeps only its hash and time.
/// </summary>
public class MapInfoState : PersistantState {
}
