using UnityEngine;

/// <summary>
/// The component InfoDialogViewController.ShowGameOverDialog finds on its game-over view.
/// </summary>
public class GameOverDialog : MonoBehaviour
{
	/// <summary>
	/// The view's OK.
	/// </summary>
	private void OnOK()
	{
		InfoDialogViewController.Instance.HideGameOverDialog();
	}
}
