/*
 * Records every event sent through Messenger<GameObject> in a capped list that holds the newest
 * first, and can also print each one to the console. One hidden instance is found or created on
 * demand so getEvents always has a list to return. onStart clears the list and subscribes
 * onAnyEvent as an omni listener, and onDestroy unsubscribes it and releases the cached instance.
 * Each entry keeps the time, event name, sender and the sender's name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Add this component to any GameObject to view Messenger event notices in the Monitor, and log them to the Console. The log entries will be "pinned" to the sending gameObject.
/// </summary>
public class MessengerMonitor : GARRETRAMonoBehaviour {

	//-------------------- Inner Class --------------------

	public class LoggedEvent{
		public float timeStamp;
		public string eventName;
		public GameObject argument;
		public string argumentName;
		
		public LoggedEvent(string eventName, GameObject arg){
			this.timeStamp = Time.time;
			this.eventName = eventName;
			this.argument = arg;
			// Copied here so the entry keeps the name the sender had when the event was logged.
			this.argumentName = argument.name;
		}
	}
	//-----------------------------------------------------

	private static MessengerMonitor _inst = null;

	/// <summary>
	/// When true, the sender is passed as the log context, so clicking the console entry selects
	/// that GameObject.
	/// </summary>
	public static bool verbose = false;
	
	private LinkedList<LoggedEvent> _events = new LinkedList<LoggedEvent>();
	/// <summary>
	/// With the default of 1000, the 1001st event pushes out the oldest one.
	/// </summary>
	private int maxNumberOfEvents = 1000;

	//-------------------------------------------------------------------------------
	// public interface
	//-------------------------------------------------------------------------------

	public MessengerMonitor () {
	}

	/// <summary>
	/// Uses the cached instance first, then any MessengerMonitor in the scene, and only then
	/// creates a new one.
	/// </summary>
	private static MessengerMonitor inst(){
		if(_inst == null){
			_inst = Object.FindObjectOfType<MessengerMonitor>();
			if(_inst == null){
				GameObject g = new GameObject("MessengerMonitorInstance");
				// HideAndDontSave keeps the created object out of the hierarchy and out of saved
				// scenes.
				g.hideFlags = HideFlags.HideAndDontSave;
				_inst = g.AddComponent<MessengerMonitor>();
			}


		}
		return _inst;
	}
	

	
	public static LinkedList<LoggedEvent> getEvents(){
		return inst()._events;
	}
	
	//---------------------
	// Lifecycle
	//---------------------

	protected override void onAwake () {
		if(_inst != null)
			Debug.LogWarning("Only one instance of the MessengerMonitor can exist! Deleting this one.", gameObject);
		gameObject.hideFlags = HideFlags.HideAndDontSave;
	}

	protected override void onDestroy () {
		if(_inst == this)
			_inst = null;
		// remove our generic listeners
		Messenger<GameObject>.RemoveOmniListener(onAnyEvent);
	}
	
	protected override void onStart () {
		// Starts from an empty log before the listener is added.
		_events.Clear();
		// add our generic listeners
		Messenger<GameObject>.AddOmniListener(onAnyEvent);
	}

	
	private void onAnyEvent(string eventName, GameObject sender){
		// New entries go to the head, so RemoveLast below always drops the oldest.
		_events.AddFirst(new LoggedEvent(eventName, sender));
		if(_events.Count > maxNumberOfEvents)
			_events.RemoveLast();
		if(verbose)
			Debug.Log(Time.time.ToString("F") + ":  " + eventName + "  ["+ sender.name + "]", sender);
	}
	
}
