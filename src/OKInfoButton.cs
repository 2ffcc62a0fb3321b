/// <summary>
/// The OK button of an info dialog: broadcasts its message and closes the dialog.
/// </summary>
public class OKInfoButton : ClickButton {
}
