using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// General helpers: vector math, random picks and searches on collections, hierarchy, files and
/// screen. Each can be called as HelperFunctions.x(a) or, where the first parameter allows, as
/// a.x(). "dispose" parameters release a pooled list (TempList) after use; other lists are kept.
/// </summary>
public static class HelperFunctions
{
	#region math

	public static readonly Vector3 Vector3One = Vector3.one;

	public static float abs(this float x) { return Mathf.Abs(x); }
	public static int abs(this int x) { return Math.Abs(x); }
	public static float squared(this float x) { return x * x; }
	public static float dot(this Vector3 a, Vector3 b) { return Vector3.Dot(a, b); }
	public static float dot(this Vector2 a, Vector2 b) { return Vector2.Dot(a, b); }
	public static Vector3 cross(this Vector3 a, Vector3 b) { return Vector3.Cross(a, b); }
	public static Vector2 xz(this Vector3 v) { return new Vector2(v.x, v.z); }
	public static Vector3 projOnXZPlane(Vector3 v) { return new Vector3(v.x, 0f, v.z); }
	public static Vector3 project(this Vector3 v, Vector3 onNormal) { return Vector3.Project(v, onNormal); }
	public static Vector3 projectOnPlane(this Vector3 v, Vector3 planeNormal) { return Vector3.ProjectOnPlane(v, planeNormal); }
	public static Vector2 scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
	public static Vector3 scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
	public static bool isWithinRange(this int x, int min, int max) { return x >= min && x <= max; }

	/// <summary>
	/// Turned by 90 degrees: clockwise (to the right) or counter-clockwise.
	/// </summary>
	public static Vector2 turn90Deg(this Vector2 v, bool clockwise) { return clockwise ? new Vector2(v.y, -v.x) : new Vector2(-v.y, v.x); }

	/// <summary>
	/// Angle in degrees from one vector to another, positive for a clockwise turn seen along axis.
	/// </summary>
	public static float signedAngle(this Vector3 from, Vector3 to, Vector3 axis)
	{
		float angle = Vector3.Angle(from, to);
		return Vector3.Dot(axis, Vector3.Cross(from, to)) < 0f ? -angle : angle;
	}

	/// <summary>
	/// The inverse rotation of a unit quaternion.
	/// </summary>
	public static Quaternion conjugateQuaternion(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

	/// <summary>
	/// The rotation from one direction towards another, by maxDegrees at most.
	/// </summary>
	public static Quaternion fromToRotationLimited(Vector3 from, Vector3 to, float maxDegrees)
	{
		return Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation(from, to), maxDegrees);
	}

	/// <summary>
	/// Random direction in the XZ plane.
	/// </summary>
	public static Vector3 RandomVector3OnUnitCircle()
	{
		float angle = Random.Range(0f, 2f * Mathf.PI);
		return new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
	}

	/// <summary>
	/// The float that a shader packed into the four channels of a colour.
	/// </summary>
	public static float DecodeFloatRGBA(Color c)
	{
		return c.r + c.g / 255f + c.b / 65025f + c.a / 16581375f;
	}

	/// <summary>
	/// One step of a first-order filter: moves current towards target by factor (0..1).
	/// </summary>
	public static float applyRecursiveFilter(float current, float target, float factor) { return current + (target - current) * factor; }
	public static Vector3 applyRecursiveFilter(Vector3 current, Vector3 target, float factor) { return current + (target - current) * factor; }
	public static Quaternion applyRecursiveFilter(Quaternion current, Quaternion target, float factor) { return Quaternion.Slerp(current, target, factor); }

	/// <summary>
	/// Volume 0..1 as mixer attenuation in dB (20 log10), clamped to -80 dB.
	/// </summary>
	public static float getClampedDecibelAttenuation(float volume)
	{
		return volume <= 0.0001f ? -80f : Mathf.Max(-80f, 20f * (float)Math.Log10(volume));
	}

	public static Color withAlpha(Color c, float alpha)
	{
		c.a = alpha;
		return c;
	}

	#endregion

	#region collections

	static void release<T>(IEnumerable<T> list, bool dispose)
	{
		var disposable = list as IDisposable;
		if (dispose && disposable != null)
			disposable.Dispose();
	}

	/// <summary>
	/// A random element, or the default value for an empty list.
	/// </summary>
	public static T getRandom<T>(this IList<T> list, bool dispose = true)
	{
		T item = list.Count > 0 ? list[Random.Range(0, list.Count)] : default(T);
		release(list, dispose);
		return item;
	}

	/// <summary>
	/// A random element of those that match, or the default value if none does.
	/// </summary>
	public static T getRandomConditional<T>(IList<T> list, Predicate<T> match)
	{
		var matches = new List<T>();
		foreach (var item in list)
			if (match(item))
				matches.Add(item);
		return matches.getRandom();
	}

	/// <summary>
	/// The last element, or the default value for an empty list.
	/// </summary>
	public static T last<T>(this IList<T> list, bool dispose = true)
	{
		T item = list.Count > 0 ? list[list.Count - 1] : default(T);
		release(list, dispose);
		return item;
	}

	/// <summary>
	/// The first element, or the default value for an empty list.
	/// </summary>
	public static T first<T>(this IList<T> list, bool dispose = true)
	{
		T item = list.Count > 0 ? list[0] : default(T);
		release(list, dispose);
		return item;
	}

	public static bool isEmpty<T>(this ICollection<T> list) { return list.Count == 0; }

	/// <summary>
	/// The first element in iteration order, or the default value.
	/// </summary>
	public static T getFirst<T>(IEnumerable<T> collection)
	{
		foreach (var item in collection)
			return item;
		return default(T);
	}

	public static bool Contains<T>(this IEnumerable<T> collection, Predicate<T> match)
	{
		foreach (var item in collection)
			if (match(item))
				return true;
		return false;
	}

	public static bool containsAny<T>(this ICollection<T> collection, IEnumerable<T> items)
	{
		foreach (var item in items)
			if (collection.Contains(item))
				return true;
		return false;
	}

	/// <summary>
	/// The first match, or the default value.
	/// </summary>
	public static T FindItem<T>(this IEnumerable<T> collection, Predicate<T> match)
	{
		foreach (var item in collection)
			if (match(item))
				return item;
		return default(T);
	}

	/// <summary>
	/// Index of the first equal element, or -1.
	/// </summary>
	public static int FindIndexOf<T>(this IList<T> list, T item)
	{
		for (int i = 0; i < list.Count; i++)
			if (EqualityComparer<T>.Default.Equals(list[i], item))
				return i;
		return -1;
	}

	/// <summary>
	/// Index of the first match, or -1.
	/// </summary>
	public static int FindIndexOf<T>(this IList<T> list, Predicate<T> match)
	{
		for (int i = 0; i < list.Count; i++)
			if (match(list[i]))
				return i;
		return -1;
	}

	/// <summary>
	/// Key of the first matching entry, or notFound.
	/// </summary>
	public static K FindKey<K, V>(Dictionary<K, V> dict, Predicate<KeyValuePair<K, V>> match, K notFound)
	{
		foreach (var pair in dict)
			if (match(pair))
				return pair.Key;
		return notFound;
	}

	/// <summary>
	/// Adds the items that are not null.
	/// </summary>
	public static void addRange<T>(ICollection<T> collection, IEnumerable<T> items)
	{
		foreach (var item in items)
			if (item != null)
				collection.Add(item);
	}

	/// <summary>
	/// Removes and returns the first element.
	/// </summary>
	public static T Dequeue<T>(LinkedList<T> list)
	{
		T item = list.First.Value;
		list.RemoveFirst();
		return item;
	}

	/// <summary>
	/// True if the reference itself is null (unlike ==, which also holds for destroyed objects).
	/// </summary>
	public static bool refNull(object o) { return ReferenceEquals(o, null); }

	#endregion

	#region hierarchy and components

	/// <summary>
	/// The first direct child whose name starts with prefix, or null.
	/// </summary>
	public static Transform findChildWithPrefix(string prefix, Transform parent)
	{
		foreach (Transform child in parent)
			if (child.name.StartsWith(prefix))
				return child;
		return null;
	}

	/// <summary>
	/// The first direct child whose name ends with suffix, or null.
	/// </summary>
	public static Transform findChildWithSuffix(string suffix, Transform parent)
	{
		foreach (Transform child in parent)
			if (child.name.EndsWith(suffix))
				return child;
		return null;
	}

	/// <summary>
	/// Depth-first search of all descendants for the name, or null.
	/// </summary>
	public static Transform FindChildRecursive(Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
				return child;
			var found = FindChildRecursive(child, name);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// All descendants with the name, depth first.
	/// </summary>
	public static List<Transform> GetAllChildrenByName(this Transform parent, string name)
	{
		var found = new List<Transform>();
		foreach (Transform child in parent)
		{
			if (child.name == name)
				found.Add(child);
			found.AddRange(child.GetAllChildrenByName(name));
		}
		return found;
	}

	public static void setLocalZ(this Transform t, float z)
	{
		Vector3 p = t.localPosition;
		p.z = z;
		t.localPosition = p;
	}

	public static float getEmissionRate(this ParticleSystem system) { return system.emissionRate; }

	public static void destroyChildren(this Transform parent)
	{
		foreach (Transform child in parent)
			Object.Destroy(child.gameObject);
	}

	public static Component[] getComponentsImplementingInterface(GameObject go, Type interfaceType)
	{
		return Array.FindAll(go.GetComponents<Component>(), c => interfaceType.IsInstanceOfType(c));
	}

	/// <summary>
	/// Copies the fields of original into a component of its type on destination: the one already
	/// there if useExisting, else a new one. Read-only fields and those of Component and its base
	/// classes are left out.
	/// </summary>
	public static Component copyComponent(Component original, GameObject destination, bool useExisting)
	{
		Type type = original.GetType();
		Component copy = useExisting ? destination.GetComponent(type) : null;
		if (copy == null)
			copy = destination.AddComponent(type);
		for (Type t = type; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (var field in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				if (!field.IsInitOnly)
					field.SetValue(copy, field.GetValue(original));
		return copy;
	}

	/// <summary>
	/// Bounds around the colliders of go and its children on the layers of layerMask (-1: all),
	/// triggers only if includeTriggers. count gets the number of colliders used.
	/// </summary>
	public static Bounds calcCombinedColliderBounds(GameObject go, out int count, int layerMask, bool includeTriggers)
	{
		Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
		count = 0;
		foreach (var c in go.GetComponentsInChildren<Collider>())
		{
			if ((c.isTrigger && !includeTriggers) || !MaskHelper.maskContainsIndex(layerMask, c.gameObject.layer))
				continue;
			if (count++ == 0)
				bounds = c.bounds;
			else
				bounds.Encapsulate(c.bounds);
		}
		return bounds;
	}

	/// <summary>
	/// Mask of the layers that objects on layer collide with, from the physics settings.
	/// </summary>
	public static int extractCollisionLayerMask(int layer)
	{
		int mask = 0;
		for (int i = 0; i < 32; i++)
			if (!Physics.GetIgnoreLayerCollision(layer, i))
				mask |= 1 << i;
		return mask;
	}

	#endregion

	#region coroutines, files, screen, text

	/// <summary>
	/// Runs a coroutine to its end at once, nested coroutines included; what it yields is ignored.
	/// </summary>
	public static void startCoroutineIgnoreYields(IEnumerator coroutine)
	{
		while (coroutine.MoveNext())
		{
			var nested = coroutine.Current as IEnumerator;
			if (nested != null)
				startCoroutineIgnoreYields(nested);
		}
	}

	/// <summary>
	/// The file's text, or an empty string if it does not exist. A relative path starts in the game's folder (the one above
	/// Application.dataPath, where the player's settings, saves and mods are kept too).
	/// </summary>
	public static string readFile(string path)
	{
		path = Path.Combine(Application.dataPath + "/..", path);
		return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
	}

	public static bool fileExists(string path) { return File.Exists(path); }
	public static byte[] readFileBinary(string path) { return File.ReadAllBytes(path); }
	public static void writeFileBinary(string path, byte[] data) { File.WriteAllBytes(path, data); }

	/// <summary>
	/// Saves a screenshot as prefix_date_time.png, superSize times the screen resolution.
	/// </summary>
	public static void takeScreenshot(string prefix, int superSize)
	{
		Application.CaptureScreenshot(prefix + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png", superSize);
	}

	/// <summary>
	/// How far the rect sticks out of the screen on each side, in screen pixels: xMin left, xMax
	/// right, yMin bottom, yMax top (0 where it is inside).
	/// </summary>
	public static Rect calculateScreenOverlap(RectTransform trans)
	{
		var corners = new Vector3[4];
		trans.GetWorldCorners(corners);
		Rect overlap = new Rect();
		overlap.xMin = Mathf.Max(0f, -corners[0].x);
		overlap.yMin = Mathf.Max(0f, -corners[0].y);
		overlap.xMax = Mathf.Max(0f, corners[2].x - Screen.width);
		overlap.yMax = Mathf.Max(0f, corners[2].y - Screen.height);
		return overlap;
	}

	/// <summary>
	/// Breaks lines at the last space before maxCharactersPerLine; longer words stay whole.
	/// </summary>
	public static string insertAutomaticNewLines(string text, int maxCharactersPerLine)
	{
		var result = new StringBuilder(text.Length + 8);
		int lineLength = 0;
		foreach (var word in text.Split(' '))
		{
			if (lineLength > 0 && lineLength + 1 + word.Length > maxCharactersPerLine)
			{
				result.Append('\n');
				lineLength = 0;
			}
			else if (result.Length > 0)
			{
				result.Append(' ');
				lineLength++;
			}
			result.Append(word);
			int lastBreak = word.LastIndexOf('\n');
			lineLength = lastBreak >= 0 ? word.Length - lastBreak - 1 : lineLength + word.Length;
		}
		return result.ToString();
	}

	/// <summary>
	/// Free camera: look turns it (degrees), forward/lateral/vertical move it along its axes at
	/// speed units per real second (negative: 10), fast moves 5 times as fast, scroll changes the
	/// field of view.
	/// </summary>
	public static void ghostCamControls(Camera cam, Vector2 look, float scroll, float forward, float lateral, float vertical, bool fast, float speed)
	{
		Transform t = cam.transform;
		Vector3 euler = t.eulerAngles;
		t.rotation = Quaternion.Euler(euler.x - look.y, euler.y + look.x, 0f);
		if (speed < 0f)
			speed = 10f;
		t.position += (t.forward * forward + t.right * lateral + Vector3.up * vertical) * speed * (fast ? 5f : 1f) * Time.unscaledDeltaTime;
		cam.fieldOfView = Mathf.Clamp(cam.fieldOfView - scroll, 5f, 120f);
	}

	#endregion
}
