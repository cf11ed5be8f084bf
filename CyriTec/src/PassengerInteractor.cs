/*
 * Offers a passenger interaction whose effect comes from callbacks added through
 * registerOnInteract; interact calls every registered callback with this game object and the
 * interacting puppet.
 */
using System;
using UnityEngine;

public class PassengerInteractor :
	Interactible
{
	[SerializeField]
	[Tooltip("The interaction loca key.")]
	private GARRETRALocaKey actionLoca;

	private Action<GameObject, Puppet> _onInteract;

	public void setActionString(GARRETRALocaKey loca)
	{
		actionLoca = loca;
	}

	public override string getActionString(Puppet pup)
	{
		return actionLoca.localized;
	}

	public override int getPriority()
	{
		return (int) Priority.Passenger;
	}

	public override string getHotkeyAction()
	{
		return string.Empty;
	}

	public override bool isValidFor(Puppet pup)
	{
		return pup is Driver;
	}

	public override bool interact(Puppet interactor)
	{
		// With no callbacks registered the interaction fails, even though any driver passes
		// isValidFor.
		if (_onInteract != null)
		{
			_onInteract(gameObject, interactor);
			return true;
		}
		return false;
	}

	public void registerOnInteract(Action<GameObject, Puppet> c)
	{
		_onInteract += c;
	}

	public void unregisterOnInteract(Action<GameObject, Puppet> c)
	{
		_onInteract -= c;
	}
}
