/*
 * Interaction that switches the hazard warning lights of a vehicle on or off. The vehicle is found
 * in the parents if none is assigned, and each toggle sends a cockpit button sound message. The
 * action text names the opposite of the current light state.
 */
using UnityEngine;

public class WarningLightInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Vehicle targetVehicle;

	private readonly GARRETRALocaKey _turnOnActionLocaKey = BUSLocaKeys.action_warningLightOn;
	private readonly GARRETRALocaKey _turnOffActionLocaKey = BUSLocaKeys.action_warningLightOff;

	public override string getActionString(Puppet pup)
	{
		if (targetVehicle == null)
		{
			return string.Empty;
		}
		// Shows the "turn off" text while the lights are on and the "turn on" text while they are
		// off.
		return Language.Get(targetVehicle.areWarningLightsOn() ? _turnOffActionLocaKey : _turnOnActionLocaKey);
	}
	
	public override string getHotkeyAction()
	{
		return "Warning Light";
	}
	
	public override int getPriority()
	{
		return 21000;
	}
	
	protected override void onStart()
	{
		base.onStart();
		if (targetVehicle == null)
		{
			targetVehicle = GetComponentInParent<Vehicle>();
		}
	}

	public override bool isValidFor(Puppet pup)
	{
		Driver driver = pup as Driver;
		// The puppet must be a driver who is driving and not in cashier mode; this method does not
		// compare the driven vehicle with targetVehicle.
		if (driver == null || !driver.isDriving() || driver.inCashierMode())
		{
			return false;
		}
		if (targetVehicle == null)
		{
			return false;
		}
		return true;
	}
	
	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}
		targetVehicle.setWarningLightsOn(!targetVehicle.areWarningLightsOn());
		// The message is sent for the vehicle's object with this interactor's object as the sound
		// source.
		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed, targetVehicle.gameObject, base.gameObject);
		return true;
	}
}
