/// <summary>
/// The order to march from the army's position to a target; it started at _startTime (ms since 1970).
/// </summary>
public class MoveCommand : Command {
	public PointI _targetPos;
	public long _startTime;
}
