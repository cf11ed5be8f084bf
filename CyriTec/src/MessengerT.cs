using System;
using System.Collections.Generic;

/// <summary>
/// One-argument sibling of Messenger. Listeners are grouped by origin and then by event name
/// (enum or string keys, compared by ToString). Invoke reaches the listeners of that sender,
/// InvokeAnonymously the anonymous listeners; both also reach the global listeners (any sender)
/// and the omni listeners (any event).
/// </summary>
public static class Messenger<T> {

	private static Dictionary<object, Dictionary<string, Delegate>> eventTable = new Dictionary<object, Dictionary<string, Delegate>>(64);

	/// <summary>
	/// Stand-in origins for anonymous and global listeners.
	/// </summary>
	private static readonly object anonymousOrigin = new object();
	private static readonly object globalOrigin = new object();

	private static Action<string, T> omniListeners = null;

	private static object _currSender = null;

	public static object getCurrentSender() {
		return _currSender;
	}

	public static void AddListener<E>(E eventType, object eventOrigin, Action<T> handler) {
		lock (eventTable) {
			Dictionary<string, Delegate> originTable;
			if (!eventTable.TryGetValue(eventOrigin, out originTable))
				eventTable[eventOrigin] = originTable = new Dictionary<string, Delegate>(8);

			// Adding the same handler twice makes it run twice per event.
			Delegate d;
			originTable.TryGetValue(eventType.ToString(), out d);
			originTable[eventType.ToString()] = Delegate.Combine(d, handler);
		}
	}

	public static void RemoveListener<E>(E eventType, object eventOrigin, Action<T> handler) {
		lock (eventTable) {
			Dictionary<string, Delegate> originTable;
			Delegate d;
			if (!eventTable.TryGetValue(eventOrigin, out originTable) || !originTable.TryGetValue(eventType.ToString(), out d))
				return;

			// Empty event entries and empty origin tables are dropped, so the table stops
			// referencing the origin.
			d = Delegate.Remove(d, handler);
			if (d == null)
				originTable.Remove(eventType.ToString());
			else
				originTable[eventType.ToString()] = d;
			if (originTable.Count <= 0)
				eventTable.Remove(eventOrigin);
		}
	}

	public static void AddAnonymousListener<E>(E eventType, Action<T> handler) {
		AddListener(eventType, anonymousOrigin, handler);
	}

	public static void RemoveAnonymousListener<E>(E eventType, Action<T> handler) {
		RemoveListener(eventType, anonymousOrigin, handler);
	}

	public static void AddGlobalListener<E>(E eventType, Action<T> handler) {
		AddListener(eventType, globalOrigin, handler);
	}

	public static void RemoveGlobalListener<E>(E eventType, Action<T> handler) {
		RemoveListener(eventType, globalOrigin, handler);
	}

	public static void AddOmniListener(Action<string, T> handler) {
		omniListeners += handler;
	}

	public static void RemoveOmniListener(Action<string, T> handler) {
		omniListeners -= handler;
	}

	public static void Invoke<E>(E eventType, object sender, T arg = default(T)) {
		dispatch(eventType.ToString(), sender, sender, arg);
	}

	public static void InvokeAnonymously<E>(E eventType, T arg = default(T)) {
		dispatch(eventType.ToString(), anonymousOrigin, null, arg);
	}

	/// <summary>
	/// Each delegate list is a snapshot, so listeners added or removed by a callback take effect
	/// on the next event. The sender of a nested event is restored afterwards.
	/// </summary>
	private static void dispatch(string eventType, object origin, object sender, T arg) {
		object prevSender = _currSender;
		_currSender = sender;
		execute(origin, eventType, arg);
		execute(globalOrigin, eventType, arg);
		if (omniListeners != null)
			omniListeners.Execute(eventType, arg);
		_currSender = prevSender;
	}

	private static void execute(object origin, string eventType, T arg) {
		Dictionary<string, Delegate> originTable;
		Delegate d;
		// A null sender throws here, as in Messenger, because a dictionary key cannot be null.
		if (eventTable.TryGetValue(origin, out originTable) && originTable.TryGetValue(eventType, out d))
			((Action<T>)d).Execute(arg);
	}
}
