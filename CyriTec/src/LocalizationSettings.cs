/*
 * Holds localization settings as a Unity asset and maps a language code string to the LanguageCode
 * enum member with the same name, ignoring case.
 */
using UnityEngine;

[System.Serializable]
public class LocalizationSettings : ScriptableObject {
    public string[] sheetTitles;
    public bool useSystemLanguagePerDefault = true;
    public string defaultLangCode = "EN";
    public string projectAcronym = "PRO";

    /// <summary>
    /// Upper-cases the input and compares it with each enum member's name, so "en" matches EN; an
    /// unknown code logs an error and falls back to EN.
    /// </summary>
    public static LanguageCode GetLanguageEnum(string langCode) {
        langCode = langCode.ToUpper();

        foreach (LanguageCode code in System.Enum.GetValues(typeof(LanguageCode))) {
            if (code + "" == langCode) {
                return code;
            }
        }

        Debug.LogError("ERORR: There is no language: [" + langCode + "]");

        return LanguageCode.EN;
    }
}
