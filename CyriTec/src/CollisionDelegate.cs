/*
 * Relays Unity's OnCollisionEnter to subscribers. Callers register either a handler taking the
 * Collision or a parameterless one, each kept as a multicast delegate. On each contact, Collision
 * handlers run before parameterless ones, and removing a handler that was never added does
 * nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// Passes this object's collision enter events on to the registered callbacks.
/// </summary>
public class CollisionDelegate : GARRETRAMonoBehaviour
{
	Action<Collision> _onEnter;
	Action _onEnterNoArgs;

	public void registerOnCollisionEnter(Action<Collision> callback) { _onEnter += callback; }
	public void unregisterOnCollisionEnter(Action<Collision> callback) { _onEnter -= callback; }
	public void registerOnCollisionEnter(Action callback) { _onEnterNoArgs += callback; }
	public void unregisterOnCollisionEnter(Action callback) { _onEnterNoArgs -= callback; }

	void OnCollisionEnter(Collision coll)
	{
		if (_onEnter != null)
			_onEnter(coll);
		if (_onEnterNoArgs != null)
			_onEnterNoArgs();
	}
}
