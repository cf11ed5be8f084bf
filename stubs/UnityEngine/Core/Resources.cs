// Stand-in for UnityEngine.Resources and TextAsset (engine stand-in): Load reads data files under Host.resourcesPath:
// X.json -> a ScriptableObject (type requested, or "$type", or named X) filled by Newtonsoft.Json with Unity's field rules; X.txt (or X.json,
// when a TextAsset is asked) -> TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] _bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] s_textExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object cached;
			if (s_cache.TryGetValue(path, out cached) && cached && systemTypeInstance.IsInstanceOfType(cached)) return cached;
			Object loaded = load(path, systemTypeInstance);
			if (loaded) s_cache[path] = loaded;
			return loaded;
		}

		static Object load(string path, Type type)
		{
			string basePath = Path.Combine(Host.resourcesPath, path.Replace('/', Path.DirectorySeparatorChar));
			string name = Path.GetFileName(path);
			if (!typeof(TextAsset).IsAssignableFrom(type) && File.Exists(basePath + ".json"))
			{
				string json = File.ReadAllText(basePath + ".json");
				JObject obj = JsonConvert.DeserializeObject<JObject>(json, s_settings);
				Type soType = type.IsSubclassOf(typeof(ScriptableObject)) && !type.IsAbstract && !type.ContainsGenericParameters ? type : findType((string)obj["$type"] ?? name);
				if (soType == null || !type.IsAssignableFrom(soType)) return null;
				obj.Remove("$type");
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(soType, true);
				JsonSerializer.Create(s_settings).Populate(obj.CreateReader(), so);
				so.name = name;
				(so as ISerializationCallbackReceiver)?.OnAfterDeserialize();
				Host.sendMessage(so, "Awake");
				Host.sendMessage(so, "OnEnable");
				return so;
			}
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in s_textExtensions)
				if (File.Exists(basePath + ext)) return new TextAsset(File.ReadAllBytes(basePath + ext)) { name = name };
			return null;
		}

		static Type findType(string name)
		{
			Type[] all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } }).Where(t => t.IsSubclassOf(typeof(ScriptableObject)) && !t.IsAbstract && !t.ContainsGenericParameters).ToArray();
			return all.FirstOrDefault(t => t.FullName == name) ?? all.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		// Unity's serialization rules: public or [SerializeField] fields, not [NonSerialized], not static/readonly; engine objects left empty.
		class UnityFieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var list = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
							list.Add(f);
				return list;
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract c = base.CreateObjectContract(objectType);
				if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
					c.DefaultCreator = () => System.Runtime.Serialization.FormatterServices.GetUninitializedObject(objectType);
				return c;
			}
		}
		static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
		};

		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.findAll<T>().Where(o => o).ToArray(); }
		/// <summary>
		/// This returns an operation that is already done and unloads nothing. In Unity, the unload
		/// runs asynchronously.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
		/// <summary>
		/// The body is empty, so the asset stays in memory and in the Load cache. Unity frees the
		/// asset's data.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
