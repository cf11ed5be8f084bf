// Stand-in for INIParser (INI file script): Open reads the file into sections of key=value lines,
// Close writes it back when something changed.
using System.Collections.Generic;
using System.IO;

public class INIParser {
	string _path;
	bool _changed;
	readonly List<KeyValuePair<string, List<KeyValuePair<string, string>>>> _sections = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

	public void Open(string path) {
		_path = path;
		_changed = false;
		_sections.Clear();
		if (!File.Exists(path)) return;
		List<KeyValuePair<string, string>> current = section("", true);
		foreach (string raw in File.ReadAllLines(path)) {
			string line = raw.Trim();
			if (line.Length == 0 || line[0] == ';' || line[0] == '#') continue;
			if (line[0] == '[' && line.EndsWith("]")) {
				current = section(line.Substring(1, line.Length - 2).Trim(), true);
				continue;
			}
			int eq = line.IndexOf('=');
			if (eq > 0) current.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
		}
	}

	public void Close() {
		if (_changed && _path != null) {
			using (var writer = new StreamWriter(_path)) {
				foreach (var s in _sections) {
					if (s.Key.Length == 0 && s.Value.Count == 0) continue;
					if (s.Key.Length > 0) writer.WriteLine("[" + s.Key + "]");
					foreach (var kv in s.Value) writer.WriteLine(kv.Key + "=" + kv.Value);
					writer.WriteLine();
				}
			}
		}
		_path = null;
		_changed = false;
		_sections.Clear();
	}

	List<KeyValuePair<string, string>> section(string name, bool create) {
		foreach (var s in _sections) {
			if (s.Key == name) return s.Value;
		}
		if (!create) return null;
		var entries = new List<KeyValuePair<string, string>>();
		_sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(name, entries));
		return entries;
	}

	public bool IsKeyExists(string sectionName, string key) {
		List<KeyValuePair<string, string>> entries = section(sectionName, false);
		return entries != null && entries.Exists(kv => kv.Key == key);
	}

	public string ReadValue(string sectionName, string key, string defaultValue) {
		List<KeyValuePair<string, string>> entries = section(sectionName, false);
		int i = entries == null ? -1 : entries.FindIndex(kv => kv.Key == key);
		return i < 0 ? defaultValue : entries[i].Value;
	}

	public bool ReadValue(string sectionName, string key, bool defaultValue) {
		string value = ReadValue(sectionName, key, defaultValue.ToString());
		bool result;
		if (bool.TryParse(value, out result)) return result;
		return value == "1" || (value != "0" && defaultValue);
	}

	public void WriteValue(string sectionName, string key, string value) {
		List<KeyValuePair<string, string>> entries = section(sectionName, true);
		int i = entries.FindIndex(kv => kv.Key == key);
		var entry = new KeyValuePair<string, string>(key, value);
		if (i < 0) entries.Add(entry);
		else entries[i] = entry;
		_changed = true;
	}

	public void WriteValue(string sectionName, string key, bool value) {
		WriteValue(sectionName, key, value ? "1" : "0");
	}
}
