/// <summary>
/// A button of the password dialog: hands the entered password to its callback.
/// </summary>
public class ClickButtonStringPass : ClickButtonString {
}
