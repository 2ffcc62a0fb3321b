/// <summary>
/// The map's controller, in its smallest form so far: what the menus and in-game lists read.
/// </summary>
public class MapViewController : ViewController {
	public CommunicationManager communicationManager;
	public GameState gameState;
}
