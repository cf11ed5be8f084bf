/*
 * Keeps the game's language aligned with the Steam client's language. enforceLanguage runs once in
 * onAwake and then once per second from a coroutine started in onEnable. The first call that finds
 * a SteamManager only caches the parsed language in languageCode. Each later call switches
 * Language if it differs and refreshes Registry.currLanguageCultureInfo from the locale map.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;


public class SteamLanguageEnforcer : GARRETRAMonoBehaviour {

	/// <summary>
	/// Every code parseSteamLanguage can return needs an entry here, or the lookup in
	/// enforceLanguage throws.
	/// </summary>
	private static Dictionary<LanguageCode, string> _languageCodeLocaleMap = new Dictionary<LanguageCode, string> {
		{ LanguageCode.PT_BR, "pt-BR"},
		{ LanguageCode.CS, "cs-CZ" },
		{ LanguageCode.NL, "nl-NL" },
		{ LanguageCode.FR, "fr-FR" },
		{ LanguageCode.DE, "de-DE" },
		{ LanguageCode.HU, "hu-HU" },
		{ LanguageCode.IT, "it-IT" },
		{ LanguageCode.JA, "ja-JP" },
		{ LanguageCode.PL, "pl-PL" },
		{ LanguageCode.RU, "ru-RU" },
		{ LanguageCode.ES, "es-ES" },
		{ LanguageCode.TR, "tr-TR" },
		{ LanguageCode.EN, "en-US"}
	};

	/// <summary>
	/// Stays null until Steam is available, then is never re-read, so a later change of Steam's
	/// language is not picked up.
	/// </summary>
	private LanguageCode? languageCode = null;


	protected override void onAwake() {
		base.onAwake();

		enforceLanguage();
	}


	protected override void onEnable() {
		base.onEnable();

		StartCoroutine(slowUpdateCo());
	}


	private IEnumerator slowUpdateCo() {
		while(true) {
			enforceLanguage();
			yield return WaitForSecondsRT(1.0f);
		}
	}


	private void enforceLanguage() {
		SteamManager steam = GARRETRASingleton<SteamManager>.inst;

		if(steam != null) {
			// Caching only; the language is applied on the next call.
			if(languageCode == null) {
				languageCode = parseSteamLanguage(steam.getCurrentGameLanguage());
			}
			else {
				if(Language.CurrentLanguage() != languageCode.Value) {
					Language.SwitchLanguage(languageCode.Value);
				}

				// Recreated on every pass, even when the language did not change.
				Registry.currLanguageCultureInfo = CultureInfo.CreateSpecificCulture(_languageCodeLocaleMap[languageCode.Value]);
			}
		}
	}


	/// <summary>
	/// Both "brazilian" and "portuguese" map to PT_BR; any other string falls through to English.
	/// </summary>
	private LanguageCode parseSteamLanguage(string steamGameLanguage) {
		// Values from https://partner.steamgames.com/doc/store/localization#7
		switch(steamGameLanguage) {
			case "brazilian":
				return LanguageCode.PT_BR;
			case "czech":
				return LanguageCode.CS;
			case "dutch":
				return LanguageCode.NL;
			case "french":
				return LanguageCode.FR;
			case "german":
				return LanguageCode.DE;
			case "hungarian":
				return LanguageCode.HU;
			case "italian":
				return LanguageCode.IT;
			case "japanese":
				return LanguageCode.JA;
			case "polish":
				return LanguageCode.PL;
			case "portuguese":
				return LanguageCode.PT_BR;
			case "russian":
				return LanguageCode.RU;
			case "spanish":
				return LanguageCode.ES;
			case "turkish":
				return LanguageCode.TR;
		}

		// Return English as default language.
		return LanguageCode.EN;
	}
}
