// Stand-in for UnityEngine.Object (engine stand-in): destroyed-equals-null, Destroy/DestroyImmediate, Instantiate (clones a GameObject tree by reflection), FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int s_nextId;
		internal static readonly Dictionary<int, Object> s_all = new Dictionary<int, Object>();
		internal static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();

		int _id;
		internal bool _destroyed;
		internal bool _dontDestroyOnLoad;
		string _name = "";

		public Object() { register(); }

		void register()
		{
			_id = ++s_nextId;
			s_all[_id] = this;
		}

		public virtual string name { get { return _name; } set { _name = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return _id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool isNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
		public static implicit operator bool(Object o) { return !isNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = isNull(a), bn = isNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other)
		{
			if (other == null) return isNull(this);
			Object o = other as Object;
			return !ReferenceEquals(o, null) && this == o;
		}
		public override int GetHashCode() { return _id; }

		// --- destruction ---
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (isNull(obj)) return;
			s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj)
		{
			if (isNull(obj)) return;
			obj.destroyNow();
		}
		internal virtual void destroyNow()
		{
			if (_destroyed) return;
			_destroyed = true;
			s_all.Remove(_id);
			if (this is ScriptableObject) { Host.sendMessage(this, "OnDisable"); Host.sendMessage(this, "OnDestroy"); }
		}
		internal static void performPendingDestroys()
		{
			for (int i = 0; i < s_pendingDestroy.Count; i++)
			{
				var e = s_pendingDestroy[i];
				if (e.Value > Time.time) continue;
				s_pendingDestroy.RemoveAt(i--);
				if (e.Key) e.Key.destroyNow();
			}
		}
		public static void DontDestroyOnLoad(Object target)
		{
			if (isNull(target)) return;
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// For a child GameObject or a component on one, this stub flags the hierarchy's root
			// to survive loads. Unity only accepts root GameObjects or components on them, and
			// warns otherwise.
			if (go != null) go.transform.root.gameObject._dontDestroyOnLoad = true;
			else target._dontDestroyOnLoad = true;
		}

		// --- finding ---
		internal static bool isLive(Object o)
		{
			if (isNull(o)) return false;
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			return go == null || go.activeInHierarchy;
		}
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return s_all.Values.Where(o => type.IsInstanceOfType(o) && isLive(o)).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		internal static T[] findAll<T>() { return s_all.Values.OfType<T>().ToArray(); }

		// --- instantiation ---
		public static T Instantiate<T>(T original) where T : Object { return (T)clone(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)clone(original, position, rotation); }

		static Object clone(Object original, Vector3? pos, Quaternion? rot)
		{
			if (isNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				// A ScriptableObject or other non-scene object is copied with MemberwiseClone, so
				// lists, arrays and nested objects in its fields stay shared with the original.
				// Unity's Instantiate gives the copy its own serialized data.
				Object copy = (Object)original.MemberwiseClone();
				copy.register();
				copy._dontDestroyOnLoad = false;
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject) { Host.sendMessage(copy, "Awake"); Host.sendMessage(copy, "OnEnable"); }
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = cloneTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var kv in map)
			{
				serializationCallback(kv.Key, true);
				copyFields(kv.Key, kv.Value, map);
				serializationCallback(kv.Value, false);
			}
			Transform t = root.transform, st = srcGo.transform;
			t.position = pos ?? st.position;
			t.rotation = rot ?? st.rotation;
			root.activateTree();
			return original is GameObject ? root : map[original];
		}

		static void serializationCallback(Object o, bool before)
		{
			var r = o as ISerializationCallbackReceiver;
			if (r == null) return;
			try { if (before) r.OnBeforeSerialize(); else r.OnAfterDeserialize(); }
			catch (Exception e) { Debug.LogException(e, o); }
		}

		static GameObject cloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, src.transform.GetType());
			map[src] = go;
			go._activeSelf = src._activeSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			go.isStatic = src.isStatic;
			go.hideFlags = src.hideFlags;
			foreach (Component c in src._components)
			{
				Component nc;
				if (c is Transform) { nc = go.transform; ((Transform)c).copyTo((Transform)nc); }
				else nc = go.attach(c.GetType(), false);
				if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
				map[c] = nc;
			}
			foreach (Transform child in src.transform._children)
				cloneTree(child.gameObject, map).transform.setParentRaw(go.transform);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] fieldsOf(Type type)
		{
			FieldInfo[] r;
			if (s_fields.TryGetValue(type, out r)) return r;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && !isCoreType(t); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized && !engine) continue;
					if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
				}
			}
			return s_fields[type] = list.ToArray();
		}
		static bool isCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(ScriptableObject);
		}

		static readonly object s_skip = new object();
		static void copyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			if (src is GameObject || src is Transform) return;
			copyMembers(src, dst, map, 0);
		}
		static void copyMembers(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in fieldsOf(src.GetType()))
			{
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				object v = f.GetValue(src), c = copyValue(v, map, depth);
				if (c != s_skip) f.SetValue(dst, c);
				else if (f.DeclaringType.Assembly == typeof(Object).Assembly) f.SetValue(dst, v);
			}
		}

		static object copyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (depth > 7 || v is Delegate) return s_skip;
			Type type = v.GetType();
			if (v is Array arr)
			{
				if (arr.Rank > 1) return s_skip;
				Array na = Array.CreateInstance(type.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) { object e = copyValue(arr.GetValue(i), map, depth + 1); if (e != s_skip) na.SetValue(e, i); }
				return na;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v) { object c = copyValue(e, map, depth + 1); if (c != s_skip) nl.Add(c); }
				return nl;
			}
			bool engine = type.Assembly == typeof(Object).Assembly;
			if (!engine && (!type.IsSerializable || type.Assembly == typeof(object).Assembly)) return s_skip;
			object n;
			try { n = Activator.CreateInstance(type, true); }
			catch { n = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type); }
			copyMembers(v, n, map, depth + 1);
			return n;
		}

		internal static void resetAll()
		{
			s_pendingDestroy.Clear();
			foreach (GameObject go in findAll<GameObject>()) if (go.transform.parent == null) go.destroyNow();
			foreach (Object o in s_all.Values.ToArray()) o.destroyNow();
			s_all.Clear();
		}
	}
}
