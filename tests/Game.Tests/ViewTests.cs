/*
 * Loads the prefabs under Resources and checks that their scripts find their parts. The first test
 * opens each dialog of InfoDialogViewController under a root tagged UIParent. After a short engine
 * step it requires every label to show text, then drives the username and password input dialogs.
 * The second test loads every prefab with Debug output captured and expects nothing to be written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The views of Resources/ as the scripts find their parts in them.
/// </summary>
public class ViewTests
{
	/// <summary>Every label of the dialog, after its scripts have started.</summary>
	static UILabel[] LabelsOf(GameObject dialog)
	{
		Assert.True(dialog != null, "no dialog shown");
		Engine.Step(0.1f);
		return dialog.GetComponentsInChildren<UILabel>();
	}

	[Fact]
	public void EveryDialogOfInfoDialogViewControllerShowsItsTexts()
	{
		GameObject root = new GameObject("UIRoot");
		try {
			root.tag = "UIParent";
			root.AddComponent<Localization>();
			// UserManager is disabled, and its username Tester is what the welcome text is checked
			// for at the end.
			UserManager user = root.AddComponent<UserManager>();
			user.enabled = false;
			user.userCredentials.username = "Tester";
			InfoDialogViewController dialogs = root.AddComponent<InfoDialogViewController>();

			var shows = new List<System.Action> {
				() => dialogs.ShowInfoWindow("Info"),
				() => dialogs.ShowInfoWindow("Info", true, true, "OnOK", "OnNo"),
				() => dialogs.ShowInfoWindow("Info", "Left", "Right", true, true, "OnLeft", "OnRight"),
				() => dialogs.ShowActivityView("Info", true, true, true, true, "a", "b", "c", "d"),
				() => dialogs.ShowInfoPasswordDialog("secret", null, null, null),
				() => dialogs.ShowCreatePrivateGameDialog("a", "b", "c", "secret"),
			};
			// Every one-argument dialog gets the same OK callback name. Each foreach iteration has
			// its own show variable, so each lambda calls its own method.
			foreach (System.Action<string> show in new System.Action<string>[] {
				dialogs.ShowCommandorDialog, dialogs.ShowMoveArmyDialog, dialogs.ShowSelectNumUnitsDialog,
				dialogs.ShowArmyRouteDialog, dialogs.ShowProduceProductionDialog, dialogs.ShowProduceDialog,
				dialogs.ShowOpponentTutorialCommander, dialogs.ShowStartWinningDialog, dialogs.ShowRankingTutorialDialog,
				dialogs.ShowStartProductionDialog, dialogs.ShowGameListTutorialCommander, dialogs.ShowProvinceListInfoDialog,
				dialogs.ShowRankingInfoDialog, dialogs.ShowSettingsInfoDialog, dialogs.ShowShopInfoDialog,
				dialogs.ShowGameListInfoDialog, dialogs.ShowDiplomacyInfoDialog, dialogs.ShowProvinceInfoDialog,
				dialogs.ShowProvinceFortressInfoDialog, dialogs.ShowProvinceFactoryInfoDialog,
				dialogs.ShowProvinceTankInfoDialog, dialogs.ShowProvinceInfantryInfoDialog })
				shows.Add(() => show("OnOK"));
			shows.Add(() => dialogs.ShowSkipTutorialCommander("OnOK", "OnSkip"));

			// All label texts are joined with "|", so a single Contains can look for the welcome
			// line across every dialog.
			string shown = string.Empty;
			foreach (System.Action show in shows) {
				show();
				foreach (UILabel label in LabelsOf(dialogs.currentDialog)) {
					Assert.False(string.IsNullOrEmpty(label.text), dialogs.currentDialog.name + "/" + label.name + " shows nothing");
					shown += label.text + "|";
				}
			}
			Assert.Contains("Welcome General Tester!", shown);

			// Title, info and status are set on the returned view, then its labels are checked
			// through gameStartDialog.
			InfoStartGameDialogView start = dialogs.ShowStartGameDialog("OnOK", "OnBack");
			start.SetTitel("Game #1");
			start.SetInfo("Nation");
			start.SetStatusText("Connecting");
			foreach (UILabel label in LabelsOf(dialogs.gameStartDialog))
				Assert.False(string.IsNullOrEmpty(label.text), "ShowStartGameDialog/" + label.name + " shows nothing");

			string typed = null;
			dialogs.ShowUsernameInputDialog(null, name => typed = name);
			// Text typed into the field named Password reaches the callback once OK is clicked.
			dialogs.usernameInputDialog.transform.FindChild("Password").GetComponent<UIInput>().value = "Marshal";
			dialogs.usernameInputDialog.transform.FindChild("ButtonOK/Background").SendMessage("OnClick");
			Assert.Equal("Marshal", typed);
			dialogs.ShowPasswordInputDialog(null, name => typed = name);
			// For the password dialog, only the OK button's label link is checked.
			Assert.NotNull(dialogs.passwordInputDialog.transform.FindChild("ButtonOK/Background").GetComponent<ClickButtonStringPass>().label);
		} finally {
			Engine.Reset();
			// These instances are static, so they are cleared for the next test.
			InfoDialogViewController.Instance = null;
			UserManager.Instance = null;
		}
	}
	[Fact]
	public void EveryViewFindsTheComponentsItNamesAndTakesItsSettings()
	{
		// Debug.Output is swapped for a StringWriter and restored in finally, so the final assert
		// runs with the normal output back.
		TextWriter log = Debug.Output;
		StringWriter errors = new StringWriter();
		Debug.Output = errors;
		try {
			foreach (string file in Directory.GetFiles(Resources.Root, "*.prefab", SearchOption.AllDirectories)) {
				string path = Path.GetRelativePath(Resources.Root, file);
				// The path is made relative to Resources.Root and the .prefab ending is cut off
				// before it goes to Resources.Load.
				Assert.NotNull(Resources.Load(path.Substring(0, path.Length - ".prefab".Length)));
			}
		} finally {
			Debug.Output = log;
		}
		// Anything the scripts logged while the prefabs loaded fails the test and shows that text.
		Assert.Equal(string.Empty, errors.ToString());
	}
}
