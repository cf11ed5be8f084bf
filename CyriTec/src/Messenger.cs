/*
 * Keeps a static registry of argument-less handlers, keyed first by the sending object and then by
 * event name, and runs them when that sender raises that event. AddListener builds both table
 * levels as needed and combines handlers into one multicast delegate, and RemoveListener takes
 * them out and drops entries that become empty. Invoke looks up the sender's table, hands the
 * matching delegate to GARRETRADelegateExecutor.Execute, and exposes the sender through
 * getCurrentSender while the handlers run.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Messenger {
	
	/// <summary>
	/// Each value is one multicast Action holding every handler added for that sender and event
	/// name.
	/// </summary>
	private static Dictionary<object, Dictionary<string, System.Delegate>> eventTable = new Dictionary<object, Dictionary<string, System.Delegate>>(64);
	
	/// <summary>
	/// Handlers take no arguments, so this is how they learn which object raised the event.
	/// </summary>
	private static object _currSender = null;

	public static object getCurrentSender(){
		return _currSender;
	}

	public static void AddListener(string eventType, object eventOrigin, System.Action handler){
		lock (eventTable) {
			if(!eventTable.ContainsKey(eventOrigin))
				eventTable[eventOrigin] = new Dictionary<string, System.Delegate>(8);

			if(!eventTable[eventOrigin].ContainsKey(eventType))
				eventTable[eventOrigin].Add(eventType, null);
			
				// Combining with the null placeholder added just above yields the handler alone.
				eventTable[eventOrigin][eventType] = (System.Action)System.Delegate.Combine((System.Action)eventTable[eventOrigin][eventType], handler);
		}
	}
	
	public static void RemoveListener(string eventType, object eventOrigin, System.Action handler) {		
		lock (eventTable) {
			if (!eventTable.ContainsKey (eventOrigin))
				return;

			Dictionary<string, System.Delegate> originTable = eventTable [eventOrigin];
			if (originTable.ContainsKey (eventType)) {
				originTable [eventType] = (System.Action)System.Delegate.Remove ((System.Action)originTable [eventType], handler);
				// Removing the last handler leaves null, so the event entry and then an empty
				// sender table are dropped.
				if (originTable [eventType] == null)
					originTable.Remove (eventType); 
				if (originTable.Count <= 0)
					eventTable.Remove (eventOrigin);
			}
		}
	}

	public static void Invoke(string eventType, object sender) {
		// Set before the lookup so handlers can read it, and cleared once the handler chain has
		// run.
		_currSender = sender;
		System.Delegate d;
		Dictionary<string, System.Delegate> originTable;
		if(!eventTable.TryGetValue(sender, out originTable))
			return;
		if(originTable.TryGetValue(eventType, out d)){
			System.Action d2 = (System.Action)d;
			if(d2 != null)
				GARRETRADelegateExecutor.Execute(d2, false, false);
			_currSender = null;
				
		}
	}


}
