/// <summary>
/// An order an army carries out (Army._commands).
/// </summary>
public class Command {
}
