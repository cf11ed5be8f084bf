// Stand-in for UnityEngine.GameObject (engine stand-in): components, activation with the message methods, lookups, tags and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true, _dying;
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here, while Unity only accepts layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here, while Unity throws a UnityException when the tag is not
		/// defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }

		// --- activation ---
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy { get { return _activeSelf && !_destroyed && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			bool now = activeInHierarchy;
			if (was && !now) deactivateTree();
			else if (!was && now) activateTree();
		}
		internal void activateTree()
		{
			if (!activeInHierarchy) return;
			foreach (MonoBehaviour mb in _components.OfType<MonoBehaviour>().ToArray())
				if (activeInHierarchy) mb.activate();
			foreach (Transform child in _transform._children.ToArray()) child.gameObject.activateTree();
		}
		internal void deactivateTree()
		{
			foreach (MonoBehaviour mb in _components.OfType<MonoBehaviour>().ToArray()) mb.deactivate();
			foreach (Transform child in _transform._children.ToArray())
				if (child.gameObject._activeSelf) child.gameObject.deactivateTree();
		}

		internal override void destroyNow()
		{
			if (_destroyed || _dying) return;
			_dying = true;
			if (activeInHierarchy) deactivateTree();
			foreach (Transform child in _transform._children.ToArray()) child.gameObject.destroyNow();
			foreach (Component c in _components.ToArray()) c.destroyNow();
			if (_transform._parent != null) _transform._parent._children.Remove(_transform);
			_transform._parent = null;
			base.destroyNow();
		}

		// --- components ---
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return attach(componentType, true); }
		internal Component attach(Type type, bool live)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (_transform.GetType() == type) return _transform;
				Transform nt = (Transform)Activator.CreateInstance(type, true);
				nt._gameObject = this;
				_transform.replaceBy(nt);
				_components[_components.IndexOf(_transform)] = nt;
				_transform._destroyed = true;
				Object.s_all.Remove(_transform.GetInstanceID());
				_transform = nt;
				return nt;
			}
			if (live)
				foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
					foreach (Type req in new[] { rc.m_Type0, rc.m_Type1 })
						if (req != null && GetComponent(req) == null) attach(req, true);
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			if (live && activeInHierarchy && c is MonoBehaviour mb) mb.activate();
			return c;
		}

		public Component GetComponent(Type type) { return _components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { foreach (Component c in _components) if (c is T r) return r; return default(T); }
		public T[] GetComponents<T>() { return _components.OfType<T>().ToArray(); }

		IEnumerable<Component> inChildren(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (Component c in _components) yield return c;
			foreach (Transform child in _transform._children.ToArray())
				foreach (Component c in child.gameObject.inChildren(includeInactive)) yield return c;
		}
		IEnumerable<Component> inParent(bool includeInactive)
		{
			for (Transform t = _transform; t != null; t = t._parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject._components) yield return c;
		}
		public T GetComponentInChildren<T>() { return inChildren(false).OfType<T>().FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return inChildren(false).FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return inChildren(includeInactive).OfType<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return inChildren(includeInactive).Where(c => type.IsInstanceOfType(c)).ToArray(); }
		public T GetComponentInParent<T>() { return inParent(false).OfType<T>().FirstOrDefault(); }
		public Component GetComponentInParent(Type type) { return inParent(false).FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return inParent(includeInactive).OfType<T>().ToArray(); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return inParent(includeInactive).Where(c => type.IsInstanceOfType(c)).ToArray(); }

		// --- messages ---
		public void BroadcastMessage(string methodName, SendMessageOptions options) { send(inChildren(false).ToArray(), methodName, null, options); }
		void send(Component[] targets, string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (Component c in targets)
				if (c is MonoBehaviour && c) found |= Host.sendMessage(c, methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
		}


		// As Unity: the primitive's mesh (blank here) with its renderer and collider.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer));
			go.AddComponent(type == PrimitiveType.Cube ? typeof(BoxCollider) : type == PrimitiveType.Sphere ? typeof(SphereCollider)
				: type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder ? typeof(CapsuleCollider) : typeof(MeshCollider));
			return go;
		}
	}
}
