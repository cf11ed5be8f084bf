// Stand-in for UnityEngine.Material and Shader (engine stand-in): properties, keywords and tags kept in dictionaries; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		internal static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();
		public int maximumLOD;
		public bool isSupported { get { return true; } }

		public static Shader Find(string name)
		{
			Shader s;
			if (!s_found.TryGetValue(name, out s) || s == null) s_found[name] = s = new Shader { name = name };
			return s;
		}
		public static int PropertyToID(string name)
		{
			int id;
			if (!s_ids.TryGetValue(name, out id)) s_ids[name] = id = s_ids.Count + 1;
			return id;
		}
		internal static string nameOf(int id) { return s_ids.FirstOrDefault(kv => kv.Value == id).Key ?? "#" + id; }
		public static void SetGlobalFloat(string name, float value) { s_globals[name] = value; }
		public static void SetGlobalColor(string name, Color value) { s_globals[name] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { s_globals[name] = value; }
		public static void SetGlobalTexture(string name, Texture value) { s_globals[name] = value; }
		public static float GetGlobalFloat(string name) { object v; return s_globals.TryGetValue(name, out v) && v is float f ? f : 0f; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _props = new Dictionary<string, object>();
		readonly HashSet<string> _keywords = new HashSet<string>();
		readonly Dictionary<string, string> _tags = new Dictionary<string, string>();
		int _renderQueue = -1;

		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (var kv in mat._props) _props[kv.Key] = kv.Value;
			_keywords.UnionWith(mat._keywords);
			foreach (var kv in mat._tags) _tags[kv.Key] = kv.Value;
			_renderQueue = mat._renderQueue;
		}

		T get<T>(string name, T fallback) { object v; return _props.TryGetValue(name, out v) && v is T t ? t : fallback; }
		public bool HasProperty(string name) { return _props.ContainsKey(name); }
		public bool HasProperty(int nameID) { return HasProperty(Shader.nameOf(nameID)); }
		public void SetFloat(string name, float value) { _props[name] = value; }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.nameOf(nameID), value); }
		public float GetFloat(string name) { return get(name, 0f); }
		public float GetFloat(int nameID) { return GetFloat(Shader.nameOf(nameID)); }
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetColor(string name, Color value) { _props[name] = value; }
		public void SetColor(int nameID, Color value) { SetColor(Shader.nameOf(nameID), value); }
		public Color GetColor(string name) { return get(name, default(Color)); }
		public void SetVector(string name, Vector4 value) { _props[name] = value; }
		public void SetVector(int nameID, Vector4 value) { SetVector(Shader.nameOf(nameID), value); }
		public Vector4 GetVector(string name) { return get(name, default(Vector4)); }
		public void SetMatrix(string name, Matrix4x4 value) { _props[name] = value; }
		public void SetTexture(string name, Texture value) { _props[name] = value; }
		public void SetTexture(int nameID, Texture value) { SetTexture(Shader.nameOf(nameID), value); }
		public Texture GetTexture(string name) { return get<Texture>(name, null); }
		public Texture GetTexture(int nameID) { return GetTexture(Shader.nameOf(nameID)); }
		public void SetTextureOffset(string name, Vector2 value) { _props[name + "_ST.offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return get(name + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { _props[name + "_ST.scale"] = value; }
		public Vector2 GetTextureScale(string name) { return get(name + "_ST.scale", Vector2.one); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public int renderQueue { get { return _renderQueue < 0 ? 2000 : _renderQueue; } set { _renderQueue = value; } }
		public int passCount { get { return 1; } }
		public bool SetPass(int pass) { return true; }

		public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return _keywords.Contains(keyword); }
		public string[] shaderKeywords { get { return _keywords.ToArray(); } set { _keywords.Clear(); _keywords.UnionWith(value); } }
		public void SetOverrideTag(string tag, string val) { _tags[tag] = val; }
		public string GetTag(string tag, bool searchFallbacks, string defaultValue = "") { string v; return _tags.TryGetValue(tag, out v) ? v : defaultValue; }
	}
}
