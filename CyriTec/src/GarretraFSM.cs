/*
 * Generic finite-state machine that keeps a current and a previous state. switchState calls onExit
 * on the old state and onEntry on the new one, logging any exception but always completing the
 * switch. update forwards to the current state.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

public class GarretraFSM<T> where T: IGarretraFSMState
{
	protected T _prevState    = default(T); /// Init valid default states.
	
	protected T _currentState = default(T); /// Init valid default states.


	public virtual T getCurrentState()
	{
		return _currentState;
	}

	public virtual T getPrevState()
	{
		return _prevState;
	}

	
	public void switchState(T newState)
	{
		_prevState = _currentState;
		try {
			if(null != _prevState) _prevState.onExit();
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
		_currentState = newState;
		try {
			if(null != _currentState) _currentState.onEntry(_prevState);
		}
		catch(Exception e)
		{
			Debug.LogException(e);
		}
	}
	
	public virtual void update () {
		if (null != _currentState) _currentState.onUpdate();	
	}
	
	public virtual void switchToPrevState()
	{
		// Swaps current and previous: after switching from A to B, calling this returns to A and
		// leaves B as previous.
		switchState(_prevState);
	}
}
