using UnityEngine;

/// <summary>
/// The component InfoDialogViewController.ShowGameOverDialog finds on its game-over view.
/// </summary>
public class GameOverDialog : MonoBehaviour
{
}
