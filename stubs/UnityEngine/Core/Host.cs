// NOT UNITY API. Host of the engine stand-in: lets the example and the tests build a scene and step frames
// (message methods, coroutines, Invokes, Destroys, level loads), set paths and input, and deliver trigger contacts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static Action<string, bool> onLoadLevel;
		public static bool quitRequested;
		public static int frame;
		public static float frameTime = 1f / 60f;
		public static readonly List<string> levelNames = new List<string>();

		public static string dataPath { get { return Application.s_dataPath; } set { Application.s_dataPath = value; } }
		public static string persistentDataPath { get { return Application.s_persistentDataPath; } set { Application.s_persistentDataPath = value; PlayerPrefs.reload(); } }
		static string s_resourcesPath;
		public static string resourcesPath
		{
			get
			{
				if (s_resourcesPath != null) return s_resourcesPath;
				for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
				{
					string p = Path.Combine(d.FullName, "CyriTec", "Resources");
					if (Directory.Exists(p)) return s_resourcesPath = p;
				}
				return s_resourcesPath = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
			}
			set { s_resourcesPath = value; }
		}

		public static Vector3 mousePosition { get { return Input.s_mousePosition; } set { Input.s_mousePosition = value; } }
		public static void setKey(KeyCode key, bool down) { Input.setKey(key, down); }
		public static void setMouseButton(int button, bool down) { setKey(KeyCode.Mouse0 + button, down); }
		public static void setAxis(string axis, float value) { Input.s_axes[axis] = value; }

		// --- IMGUI: the OnGUI pass of each frame ---
		/// <summary>The text of every IMGUI control drawn in the last OnGUI pass, in draw order.</summary>
		public static IList<string> guiText { get { return GUI.s_drawn.AsReadOnly(); } }
		/// <summary>Presses the IMGUI button with this text in the next OnGUI pass that draws it.</summary>
		public static void pressGUI(string text) { GUI.s_press = text; }
		/// <summary>Types text into the n-th text field or area (0-based, in draw order) of the next OnGUI pass.</summary>
		public static void typeGUI(int field, string text) { GUI.s_typed[field] = text; }

		// --- contacts: what the physics step would report ---
		/// <summary>A trigger contact: OnTriggerEnter (or OnTriggerExit) on the scripts of both colliders' objects, each given the other collider.</summary>
		public static void trigger(Collider trigger, Collider other, bool enter = true)
		{
			string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
			foreach (MonoBehaviour mb in trigger.GetComponents<MonoBehaviour>()) sendMessage(mb, message, other);
			foreach (MonoBehaviour mb in other.GetComponents<MonoBehaviour>()) sendMessage(mb, message, trigger);
		}

		// --- frames ---
		public static void step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				frame++;
				Time.beginFrame(frameTime);
				foreach (MonoBehaviour mb in live(false)) if (!mb._started && mb._onEnabled && mb) { mb._started = true; sendMessage(mb, "Start"); }
				while (Time.fixedDeltaTime > 0f && Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time)
				{
					Time.s_fixedTime += Time.fixedDeltaTime;
					Time.s_inFixed = true;
					moveBodies();
					callAll("FixedUpdate");
					runCoroutines(1);
					Time.s_inFixed = false;
				}
				callAll("Update");
				runCoroutines(0);
				runInvokes();
				callAll("LateUpdate");
				GUI.beginPass();
				callAll("OnGUI");
				runCoroutines(2);
				Object.performPendingDestroys();
				performLoads();
				Input.endFrame();
			}
		}

		static MonoBehaviour[] live(bool started)
		{
			return Object.s_all.Values.OfType<MonoBehaviour>().Where(mb => mb._onEnabled && (!started || mb._started)).ToArray();
		}
		static void callAll(string message)
		{
			foreach (MonoBehaviour mb in live(true))
				if (mb._onEnabled && mb && findMethod(mb.GetType(), message, false) != null) sendMessage(mb, message);
		}

		public static void reset()
		{
			Object.resetAll();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_loads.Clear();
			s_motions.Clear();
			frame = 0;
			quitRequested = false;
			Time.reset();
			Input.reset();
			GUI.beginPass();
			GUI.s_press = null;
			GUI.s_typed.Clear();
			Application.s_loadedLevelName = "";
			PlayerPrefs.reload();
		}

		// Destroys every root object not marked DontDestroyOnLoad, as a single (non-additive) level load does.
		public static void unloadScene()
		{
			foreach (GameObject go in Object.findAll<GameObject>())
				if (go && go.transform.parent == null && !go._dontDestroyOnLoad) go.destroyNow();
		}

		// --- what physics would deliver: a body moved, a collision, a trigger entered ---
		/// <summary>Puts the body at from (facing its velocity, if any) and moves it at that velocity, kept as its velocity, for the given seconds, a frame at a time.</summary>
		public static void moveBody(Rigidbody body, Vector3 from, Vector3 velocity, float seconds)
		{
			body.position = from;
			if (velocity != Vector3.zero) body.rotation = Quaternion.LookRotation(velocity);
			body.velocity = velocity;
			for (float t = 0f; t < seconds; t += frameTime)
			{
				step();
				body.position += velocity * frameTime;
			}
		}

		/// <summary>A collision of own with other at that relative velocity: OnCollisionEnter to each side's body (or collider) object.</summary>
		public static void contact(Collider own, Collider other, Vector3 relativeVelocity)
		{
			Vector3 point = other.bounds.ClosestPoint(own.bounds.center), normal = own.bounds.center - point;
			normal.y = 0f;
			touch(own, "OnCollisionEnter", new Collision { collider = other, relativeVelocity = relativeVelocity, contacts = new[] { new ContactPoint { point = point, normal = normal.normalized, thisCollider = own, otherCollider = other } } });
			touch(other, "OnCollisionEnter", new Collision { collider = own, relativeVelocity = -relativeVelocity, contacts = new[] { new ContactPoint { point = point, normal = -normal.normalized, thisCollider = other, otherCollider = own } } });
		}

		static void touch(Collider c, string message, object arg)
		{
			GameObject go = c.attachedRigidbody != null ? c.attachedRigidbody.gameObject : c.gameObject;
			foreach (GameObject target in go == c.gameObject ? new[] { go } : new[] { c.gameObject, go })
				foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>()) sendMessage(mb, message, arg);
		}

		// --- level loads (performed at the end of the frame) ---
		static readonly List<(string name, bool additive, AsyncOperation op)> s_loads = new List<(string, bool, AsyncOperation)>();
		internal static AsyncOperation requestLoad(string name, bool additive)
		{
			var op = new AsyncOperation();
			s_loads.Add((name, additive, op));
			return op;
		}
		static void performLoads()
		{
			foreach (var load in s_loads.ToArray())
			{
				if (!load.op.allowSceneActivation) { load.op.progress = 0.9f; continue; }
				s_loads.Remove(load);
				if (!load.additive) { unloadScene(); Application.s_loadedLevelName = load.name; }
				if (!levelNames.Contains(load.name)) levelNames.Add(load.name);
				try { onLoadLevel?.Invoke(load.name, load.additive); }
				catch (Exception e) { Debug.LogException(e); }
				load.op.progress = 1f;
				load.op.isDone = true;
			}
		}

		internal static void quit()
		{
			if (quitRequested) return;
			quitRequested = true;
			foreach (MonoBehaviour mb in Object.s_all.Values.OfType<MonoBehaviour>().Where(m => m._awoken).ToArray())
				if (mb) sendMessage(mb, "OnApplicationQuit");
		}

		// --- motions: what the physics and navigation engines would move (they are not simulated), on request ---
		class Motion { public Rigidbody body; public Vector3 from, to; public Quaternion turnFrom, turnTo; public double start; public float seconds; }
		static readonly List<Motion> s_motions = new List<Motion>();
		/// <summary>Moves the body to the position over the given seconds of physics steps (turning it to face forward, if given),
		/// its velocity that of the motion, as the physics engine moves a body its forces drive; at the end it rests there.</summary>
		public static void move(Rigidbody body, Vector3 to, float seconds, Vector3? forward = null)
		{
			s_motions.RemoveAll(m => m.body == body);
			Quaternion turn = body.transform.rotation;
			s_motions.Add(new Motion { body = body, from = body.position, to = to, turnFrom = turn, turnTo = forward.HasValue ? Quaternion.LookRotation(forward.Value) : turn,
				start = Time.s_fixedTime, seconds = seconds });
		}
		/// <summary>The agent walks to the end of its path, as the navigation engine moves it there (not while it is disabled).</summary>
		public static void arrive(NavMeshAgent agent)
		{
			if (agent.hasPath && agent.isActiveAndEnabled) agent.transform.position = agent.path.corners[agent.path.corners.Length - 1];
		}
		static void moveBodies()
		{
			foreach (Motion m in s_motions.ToArray())
			{
				if (!m.body) { s_motions.Remove(m); continue; }
				float t = Mathf.Clamp01((float)(Time.s_fixedTime - m.start) / m.seconds);
				m.body.position = Vector3.Lerp(m.from, m.to, t);
				m.body.transform.rotation = Quaternion.Slerp(m.turnFrom, m.turnTo, t);
				m.body.velocity = t < 1f ? (m.to - m.from) / m.seconds : Vector3.zero;
				if (t >= 1f) s_motions.Remove(m);
			}
		}

		// --- message methods by name ---
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static MethodInfo findMethod(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			MethodInfo m;
			if (s_methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsAbstract && !x.ContainsGenericParameters && x.GetParameters().Length <= 1).ToList();
				m = ms.FirstOrDefault(x => x.GetParameters().Length == (withArg ? 1 : 0)) ?? ms.FirstOrDefault();
			}
			return s_methods[key] = m;
		}
		internal static object callMethod(Object target, string name, object arg, bool logMissing)
		{
			MethodInfo m = findMethod(target.GetType(), name, arg != null);
			if (m == null)
			{
				if (logMissing) Debug.LogError("Trying to call method: " + target.GetType().Name + "." + name + " couldn't be called.", target);
				return null;
			}
			var ps = m.GetParameters();
			try { return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); }
			catch (ArgumentException e) { Debug.LogException(e, target); }
			return null;
		}
		internal static bool sendMessage(Object target, string name, object arg = null)
		{
			if (findMethod(target.GetType(), name, arg != null) == null) return false;
			object r = callMethod(target, name, arg, false);
			if (r is IEnumerator e && target is MonoBehaviour mb && mb) startCoroutine(mb, e, name);
			return true;
		}

		// --- coroutines ---
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!", owner);
				return null;
			}
			var c = new Coroutine { owner = owner, root = routine, methodName = name };
			c.stack.Push(routine);
			s_coroutines.Add(c);
			advance(c);
			return c;
		}
		static void finish(Coroutine c)
		{
			c.done = true;
			s_coroutines.Remove(c);
			foreach (Coroutine w in s_coroutines.Where(w => w.wait == c).ToArray())
				if (!w.done && w.owner && w.owner.gameObject.activeInHierarchy) advance(w);
		}
		internal static void stopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in s_coroutines.Where(c => c.owner == (object)owner && (match == null || match(c))).ToArray()) finish(c);
		}
		static void advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, c.owner); finish(c); return; }
				if (c.done) return;
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { finish(c); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				// As Unity: a coroutine that has already finished is waited for without a frame's delay.
				if (y is Coroutine finished && finished.done) continue;
				c.wait = y;
				c.yieldFrame = frame;
				if (y is WaitForSeconds w) c.resumeAt = Time.s_time + w.seconds;
				return;
			}
		}
		// phase: 0 = after Update, 1 = after FixedUpdate, 2 = end of frame
		static void runCoroutines(int phase)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.done) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) { finish(c); continue; }
				object w = c.wait;
				bool ready;
				if (w is WaitForFixedUpdate) ready = phase == 1;
				else if (w is WaitForEndOfFrame) ready = phase == 2;
				else if (phase != 0) ready = false;
				else if (w is Coroutine other) ready = other.done;
				else if (w is AsyncOperation op) ready = op.isDone;
				else ready = c.yieldFrame < frame && (!(w is WaitForSeconds) || Time.s_time >= c.resumeAt - 1e-6);
				if (ready) advance(c);
			}
		}

		// --- Invoke / InvokeRepeating ---
		class Invocation { public MonoBehaviour target; public string method; public double time; public float repeat; }
		static readonly List<Invocation> s_invokes = new List<Invocation>();
		internal static void addInvoke(MonoBehaviour target, string method, float time, float repeat)
		{
			if (findMethod(target.GetType(), method, false) == null)
			{
				Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called.", target);
				return;
			}
			s_invokes.Add(new Invocation { target = target, method = method, time = Time.s_time + time, repeat = repeat });
		}
		internal static void cancelInvokes(MonoBehaviour target, string method)
		{
			s_invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}
		internal static bool isInvoking(MonoBehaviour target, string method)
		{
			return s_invokes.Any(i => i.target == (object)target && (method == null || i.method == method));
		}
		static void runInvokes()
		{
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(i)) continue;
				if (!i.target) { s_invokes.Remove(i); continue; }
				if (Time.s_time < i.time - 1e-6) continue;
				if (i.repeat > 0f) i.time += i.repeat;
				else s_invokes.Remove(i);
				callMethod(i.target, i.method, null, true);
			}
		}
	}
}
