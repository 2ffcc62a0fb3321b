using System.Collections.Generic;
using UnityEngine;

public partial class Localization
{
  /// <summary>
  /// The debug window OnGUI opens: the language in use and its number of keys, a button for each
  /// of the device's languages that loads it, and with bManualTest every key with its text.
  /// </summary>
  private void WindowFunction(int windowID)
  {
    GUILayout.Label("Language: " + currentLanguageCodeIdentifier + (isParsed ? "" : " (loading)") + ", keys: " + table.Count);
    if (orderedSystemLanguageList != null) {
      GUILayout.BeginHorizontal();
      foreach (string code in orderedSystemLanguageList) {
        if (GUILayout.Button(code)) {
          SetLanguages(code);
        }
      }
      GUILayout.EndHorizontal();
    }
    if (bManualTest) {
      foreach (KeyValuePair<string, string> entry in table) {
        GUILayout.Label(entry.Key + " = " + Get(entry.Key));
      }
    }
  }
}
