/// <summary>
/// A request with no content, answered with ok; it keeps a connection in use.
/// </summary>
public class DummyAction : Action {
}
