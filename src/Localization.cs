using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.IO;
using UnityEngine;

public partial class Localization : MonoBehaviour
{
  /// <summary>
  /// Only the first instance to wake becomes Instance. Later ones still build their own table and
  /// load a language on Start.
  /// </summary>
  private static Localization instance = null;

  public bool isParsed = false;

  /// <summary>
  /// The localization dictionary
  /// </summary>
  private Dictionary<string, string> table;
  private List<string> orderedSystemLanguageList;
  
  /// <summary>
  /// The localization folder name.
  /// </summary>
  public string localizationFolder = "Localization";
  
  #region Debug
  
  /// <summary>
  /// Height is read from Screen.height once, when the component is created.
  /// </summary>
  private Rect windowRect = new Rect(20, 0, 600, Screen.height); 
  private bool bIsStillLoadingFile = false;
  
  /// <summary>
  /// The current language code which is used to localize the content
  /// </summary>
  private string currentLanguageCodeIdentifier;
  
  /// <summary>
  /// Show a debug info window in the top left corner
  /// </summary>
  public bool showDebugInfoWindow = false;
  
  #endregion

  #region Manual Tests

  private Vector2 scrollPosition;
  public bool bManualTest;

  #endregion

  #region Singleton
  public static Localization Instance { get { return instance; } }
  #endregion

  #region Properties
  /// <summary>
  /// Gets the currently used language code identifier
  /// </summary>
  /// <value>The current language code identifier.</value>
  public string CurrentLanguageCodeIdentifier {
    get {
      return currentLanguageCodeIdentifier;
    }
  }
  #endregion
  
  #region Monobehaviour implementation
  
  private void Awake()
  {
    if (instance == null) {
      instance = this;
    }

    // Created in Awake so it exists before Start loads a language.
    table = new Dictionary<string, string>();
  }

  void Start(){
    List<string> orderedListOfLanguages = GetAvailableLanguagesOnThisDevice();
    SetLanguages(orderedListOfLanguages);
  }
  
  #endregion
  
  #region Public methods
  
  /// <summary>
  /// Returns the most prefered language-code of the device
  /// </summary>
  /// <returns>The most prefered language code of the device</returns>
  public string PreferredLanguageCode(){
    // Before Start has built the list, this falls back to "en".
    if (orderedSystemLanguageList != null && orderedSystemLanguageList.Count > 0) {
      return orderedSystemLanguageList[0];
    } else {
      return "en";
    }
  }
  
  /// <summary>
  /// Returns the most prefered language-code of the device
  /// </summary>
  /// <returns>The most prefered language code of the device</returns>
  [System.Obsolete("Please use PreferredLanguageCode")]
  public string PreferredLocale(){
    return PreferredLanguageCode();
  }

  /// <summary>
  /// Returns a ordered (most preferred to least preferred) list of available languages
  /// on the device (based on Application.systemLanguage.
  /// </summary>
  /// <returns>Ordered list of available languages</returns>
  public List<string> GetAvailableLanguagesOnThisDevice(){

    SystemLanguage systemLanguage = Application.systemLanguage;
    string currentSystemLanguage = LocalizationHelper.ConvertSystemlanguageToISO6391(systemLanguage);

    //Build a ordered list of languages which are preferred (by the user)
    orderedSystemLanguageList = new List<string>();
    // Unmapped system languages convert to "en", which gives ["en", "en"]. The duplicate does no
    // harm, because loading stops at the first file found.
    orderedSystemLanguageList.Add(currentSystemLanguage); //The systemlanguage is the most preferred lanugage
    //As fallback-setup language code identifiers for en
    orderedSystemLanguageList.Add("en");
    return orderedSystemLanguageList;
  }

  /// <summary>
  /// Sets the languages to the one which is specified as param. 
  /// Localization will try to load the specified language.
  /// 
  /// If the specified language is not found a fallback language (en) is loaded.
  /// </summary>
  /// <param name="languageCodeIdentifier">language code, for example en for english or de for german</param>
  public void SetLanguages(string languageCodeIdentifier){
    // This local list shadows the field, so PreferredLanguageCode keeps reporting the device
    // language after this call.
    List<string> orderedSystemLanguageList = new List<string>();
    orderedSystemLanguageList.Add(languageCodeIdentifier);
    
    //As fallback-setup language code identifiers for en
    orderedSystemLanguageList.Add("en");
    
    SetLanguages(orderedSystemLanguageList);
  }
  
  /// <summary>
  /// Loads the localization content of the first language in the list that has a resource file.
  /// </summary>
  /// <param name="languageCodeIdentifiers">Language code identifiers, most preferred first.</param>
  public void SetLanguages(List<string> languageCodeIdentifiers){
    
    // A call made while the flag is set returns without changing the language.
    if (bIsStillLoadingFile == true) {
      return ;
    }
    
    // The first code with a resource file wins. If none has one, the table and the current code
    // stay as they were.
    foreach ( string languageCodeIdentifier in languageCodeIdentifiers ) {
      // Loads a path such as "Localization/de" from a Resources folder, with no file extension.
      string resourceFileName = localizationFolder + "/" + languageCodeIdentifier;
      TextAsset languageTextAsset = (TextAsset) Resources.Load(resourceFileName);
      
      if (languageTextAsset != null) {
        
        this.currentLanguageCodeIdentifier = languageCodeIdentifier;
        
        table.Clear();
        
        StartCoroutine( ParseLocalizationTextAsset(languageCodeIdentifier, languageTextAsset));
        break; // First found is the preferred one
      }
    }
  }
  
  /// <summary>
  /// Trim key from the localization file
  /// </summary>
  /// <param name="key"> the key</param>
  /// <returns>Processed key</returns>
  string ProcessKey(string key){
    string processedKey = key;
    processedKey = processedKey.Trim();
    
    return processedKey;
  }
  
  /// <summary>
  /// Mainly Localizes the string for the key.
  /// </summary>
  /// <param name="parameters">The parameters.</param>
  public string Get(string key, params object[] parameters)
  {
    // Trimmed the same way as file keys, so " title " finds "title".
    key = ProcessKey(key);
    
    if (table == null) {
      return key;
    }
    
    // Until a file has been parsed, callers get the key itself.
    if (isParsed == false) {
      return key;
    }
    
    if (table.ContainsKey(key)) {
      string translatedValue = table[key];
      
      try {
        // try to added the parameters with a standard format
        translatedValue = string.Format(translatedValue, parameters);
      } catch (System.FormatException) {
      }
      
      // Replace the escaped newline sequence "\n" with the environment's newline
      translatedValue = translatedValue.Replace("\\n",System.Environment.NewLine);
      
      
      return translatedValue;
    }
    // A missing key returns the trimmed key.
    return key;
  }
  
  #endregion

  /// <summary>
  /// Parse a localization text asset
  /// </summary>
  /// <returns>Coroutine handle</returns>
  /// <param name="languageTextAsset">Text Asset Reference</param>
  IEnumerator ParseLocalizationTextAsset(string languageCodeIdentifier, TextAsset languageTextAsset)
  {
    this.bIsStillLoadingFile = true;
    
    string fileContent = languageTextAsset.text;
    
    System.IO.StringReader reader = new System.IO.StringReader(fileContent);
    
    if (reader != null) {
      while (reader.Peek() >=0) {
        
        string line = reader.ReadLine();

        if (string.IsNullOrEmpty(line)){
          continue;
        }

        // Only lines with exactly one '=' are kept, so values cannot contain '='. Only the key is
        // trimmed: "title = Map" gives key "title" and value " Map".
        string[] arr = line.Split("="[0]);
        
        if (arr.Length !=2)
          continue;
        
        string key = arr[0];
        string value = arr[1];
        
        key = ProcessKey(key);
        
        // A key repeated in the file takes its last value.
        table[key] = value;
      }
    }
    this.bIsStillLoadingFile = false;
    // Set only after the whole file has been read.
    this.isParsed = true;
    yield return new WaitForEndOfFrame();
  }
  
  #region GUI
  private void OnGUI()
  {
    if( showDebugInfoWindow ) {
      this.windowRect = GUI.Window(0, this.windowRect, WindowFunction, "Debug Localization");
    }
  }
  
  #endregion
}

/// <summary>
/// Localization helper contains static methods to convert language-code or enums
/// </summary>
public static class LocalizationHelper
{
  
  /// <summary>
  /// Gets the ISO 639-1 code of a UnityEngine.SystemLanguage.
  /// </summary>
  /// <returns>The ISO 639-1 language code</returns>
  /// <param name="language">The systemlanguage enum which is returned by Unity</param>
  public static string ConvertSystemlanguageToISO6391(SystemLanguage language)
  {
    
    // Unlisted languages return "en". Norwegian maps to "nb" and SerboCroatian to "sr".
    switch( language ){
    case SystemLanguage.Afrikaans: return "af";
    case SystemLanguage.Arabic: return "ar";
    case SystemLanguage.Basque: return "eu";
    case SystemLanguage.Belarusian: return "be";
    case SystemLanguage.Bulgarian: return "bg";
    case SystemLanguage.Catalan: return "ca";
    case SystemLanguage.Chinese: return "zh";
    case SystemLanguage.Czech: return "cs";
    case SystemLanguage.Danish: return "da";
    case SystemLanguage.Dutch: return "nl";
    case SystemLanguage.Estonian: return "et";
    case SystemLanguage.Faroese: return "fo";
    case SystemLanguage.Finnish: return "fi";
    case SystemLanguage.French: return "fr";
    case SystemLanguage.German: return "de";
    case SystemLanguage.Greek: return "el";
    case SystemLanguage.Hebrew: return "he";
    case SystemLanguage.Hungarian: return "hu";
    case SystemLanguage.Icelandic: return "is";
    case SystemLanguage.Indonesian: return "id";
    case SystemLanguage.Italian: return "it";
    case SystemLanguage.Japanese: return "ja";
    case SystemLanguage.Korean: return "ko";
    case SystemLanguage.Latvian: return "lv";
    case SystemLanguage.Lithuanian: return "lt";
    case SystemLanguage.Norwegian: return "nb";
    case SystemLanguage.Polish: return "pl";
    case SystemLanguage.Portuguese: return "pt";
    case SystemLanguage.Romanian: return "ro";
    case SystemLanguage.Russian: return "ru";
    case SystemLanguage.SerboCroatian: return "sr";
    case SystemLanguage.Slovak: return "sk";
    case SystemLanguage.Slovenian: return "sl";
    case SystemLanguage.Spanish: return "es";
    case SystemLanguage.Swedish: return "sv";
    case SystemLanguage.Thai: return "th";
    case SystemLanguage.Turkish: return "tr";
    case SystemLanguage.Ukrainian: return "uk";
    case SystemLanguage.Vietnamese: return "vi";
    default: return "en"; //default setting;
    }
  }
}
