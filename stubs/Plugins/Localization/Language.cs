// Stand-in for the M2H Localization package (Language, LanguageCode): texts come from
// <Resources>/Languages/<CODE>.txt (lines "key=value", "\n" for a line break) when that file
// exists; a key with no text gives the key itself.
using System.Collections.Generic;
using System.IO;

public enum LanguageCode { EN, DE, FR, ES, IT, NL, PL, RU, TR, CS, HU, JA, PT_BR, None }

public static class Language {
	static LanguageCode _current = LanguageCode.EN;
	static Dictionary<string, string> _texts;

	static Dictionary<string, string> texts {
		get {
			if (_texts == null) {
				_texts = new Dictionary<string, string>();
				string file = Path.Combine(Path.Combine(UnityEngine.Host.resourcesPath ?? "", "Languages"), _current + ".txt");
				if (File.Exists(file)) {
					foreach (string line in File.ReadAllLines(file)) {
						int eq = line.IndexOf('=');
						if (eq > 0) _texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
					}
				}
			}
			return _texts;
		}
	}

	public static string Get(string key) {
		string text;
		return key != null && texts.TryGetValue(key, out text) ? text : key;
	}

	public static string Get(string key, params object[] args) {
		return string.Format(Get(key), args);
	}

	public static bool Has(string key) {
		return key != null && texts.ContainsKey(key);
	}

	public static LanguageCode CurrentLanguage() {
		return _current;
	}

	public static void SwitchLanguage(LanguageCode code) {
		_current = code;
		_texts = null;
	}
}
