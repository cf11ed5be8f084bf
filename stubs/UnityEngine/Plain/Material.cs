// Stand-in for UnityEngine.Material and Shader (engine stand-in): properties and keywords kept in dictionaries; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, float> s_globalFloats = new Dictionary<string, float>();

		// Every name is found: the same Shader object for the same name.
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_found.TryGetValue(name, out s) || s == null) s_found[name] = s = new Shader { name = name };
			return s;
		}
		public static void SetGlobalFloat(string name, float value) { s_globalFloats[name] = value; }
	}

	public class Material : Object
	{
		// Replaced, never changed in place, so a copy made by Instantiate does not share later changes.
		Dictionary<string, object> _props = new Dictionary<string, object>();
		HashSet<string> _keywords = new HashSet<string>();
		int _renderQueue = -1;

		public Shader shader;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (var kv in mat._props) set(kv.Key, kv.Value);
			_keywords = new HashSet<string>(_keywords.Concat(mat._keywords));
			_renderQueue = mat._renderQueue;
		}

		void set(string name, object value) { _props = new Dictionary<string, object>(_props) { [name] = value }; }
		T get<T>(string name, T fallback) { object v; return _props.TryGetValue(name, out v) && v is T t ? t : fallback; }
		/// <summary>
		/// True only for properties set on this material, where Unity asks the shader, so a shader
		/// property that was never set reads false here.
		/// </summary>
		public bool HasProperty(string name) { return _props.ContainsKey(name); }
		public void SetFloat(string name, float value) { set(name, value); }
		public float GetFloat(string name) { return get(name, 0f); }
		public void SetColor(string name, Color value) { set(name, value); }
		public void SetVector(string name, Vector4 value) { set(name, value); }
		public void SetTexture(string name, Texture value) { set(name, value); }
		public Texture GetTexture(string name) { return get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { set(name + "_ST.offset", value); }
		public void SetTextureScale(string name, Vector2 value) { set(name + "_ST.scale", value); }
		public Vector2 GetTextureScale(string name) { return get(name + "_ST.scale", Vector2.one); }

		public Color color { get { return get("_Color", Color.white); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return get("_MainTex_ST.offset", Vector2.zero); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		// -1 means the shader's queue, Geometry (2000).
		public int renderQueue { get { return _renderQueue < 0 ? 2000 : _renderQueue; } set { _renderQueue = value; } }
		/// <summary>
		/// Always true here; Unity returns false when the pass cannot be set up.
		/// </summary>
		public bool SetPass(int pass) { return true; }

		public void EnableKeyword(string keyword) { _keywords = new HashSet<string>(_keywords) { keyword }; }
		public void DisableKeyword(string keyword) { _keywords = new HashSet<string>(_keywords.Where(k => k != keyword)); }
	}
}
