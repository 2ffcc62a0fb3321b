/// <summary>
/// The game's newspaper; the client reads its standings.
/// </summary>
public class NewspaperState : PersistantState {
	public Standings _standings;

	public NewspaperState() {
		_standings = new Standings();
	}
}
