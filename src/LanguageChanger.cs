using System.Collections.Generic;
using UnityEngine;
using Valrolia.UI;

/// <summary>
/// Static helpers for switching the I2 Localization language.
/// </summary>
public class LanguageChanger : MonoBehaviour
{
    private static int currentLanguageIndex = 0;
    private static List<string> languages;
    private static string currentLanguage = null;

    void Start()
    {
         
    }


    /// <summary>
    /// Sets the language to the language provided
    /// </summary>
    /// <param name="_language">The language.</param>
    public static void SetLanguage(string _language)
    {
        // Unknown language names are ignored; nothing changes and the menu is not reset.
        if (I2.Loc.LocalizationManager.HasLanguage(_language, true, true, true))
        {
            I2.Loc.LocalizationManager.CurrentLanguage = _language;
            Debug.Log("<color=orange>Language set to: " + _language + "</color>");

            // The main scene is rebuilt so its texts pick up the new language.
            Valrolia.UI.UIController.GetInstance().SetScene(UIScene.Main);
        }
    }

    /// <summary>
    /// Determines whether language is already active.
    /// </summary>
    /// <param name="_language">The language to check if the current language.</param>
    /// <returns>
    ///   <c>true</c> if [is language already active] [the specified language]; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsLanguageAlreadyActive(string _language)
    {
        // Exact, case-sensitive comparison against I2's current language name.
        return _language == I2.Loc.LocalizationManager.CurrentLanguage;
    }
}
