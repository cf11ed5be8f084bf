/*
 * Keeps a list of observers and passes an integer event ID to each of them in registration order;
 * an observer registered twice is called twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class Observable : GARRETRAMonoBehaviour {
	private List<Observer> _observers  = new List<Observer>(8);

	public void registerObserver(Observer ob)
	{
		_observers.Add(ob);
	}
	
	public void unregisterObserver(Observer ob)
	{
		_observers.Remove(ob);
	}
	
	public void sendEvent(int eventID)
	{
		foreach(var observer in _observers)
		{
			observer.onEvent(eventID);
		}
	}
}
