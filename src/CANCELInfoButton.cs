/// <summary>
/// The CANCEL button of an info dialog: broadcasts its message and closes the dialog.
/// </summary>
public class CANCELInfoButton : ClickButton {
}
