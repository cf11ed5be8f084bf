using System;
using UnityEngine;

/// <summary>
/// Passes this object's trigger enter and exit events on to the registered callbacks.
/// </summary>
public class TriggerDelegate : GARRETRAMonoBehaviour
{
	Action<Collider> _onEnter;
	Action<Collider> _onExit;

	public void registerOnTriggerEnter(Action<Collider> callback) { _onEnter += callback; }
	/// <summary>
	/// A callback without the collider; it can't be unregistered.
	/// </summary>
	public void registerOnTriggerEnter(Action callback) { _onEnter += c => callback(); }
	public void unregisterOnTriggerEnter(Action<Collider> callback) { _onEnter -= callback; }
	public void registerOnTriggerExit(Action<Collider> callback) { _onExit += callback; }
	public void unregisterOnTriggerExit(Action<Collider> callback) { _onExit -= callback; }

	void OnTriggerEnter(Collider other)
	{
		if (_onEnter != null)
			_onEnter(other);
	}

	void OnTriggerExit(Collider other)
	{
		if (_onExit != null)
			_onExit(other);
	}
}
