/// <summary>
/// A button of the username dialog: hands the entered name to its callback.
/// </summary>
public class ClickButtonStringUser : ClickButtonString {
}
