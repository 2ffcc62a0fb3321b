/// <summary>
/// The Left button of an info dialog: broadcasts its message and closes the dialog.
/// </summary>
public class LeftInfoButton : ClickButton {
}
