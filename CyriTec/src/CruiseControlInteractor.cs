/*
 * Lets the driver of any Vehicle, not only a bus, toggle its cruise control. The vehicle comes
 * from the inspector or from the nearest parent Vehicle at start. The prompt offers the opposite
 * of the current setting, and interact flips it and raises the cockpit button sound event.
 */
using UnityEngine;

public class CruiseControlInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Vehicle targetVehicle = null;

	readonly GARRETRALocaKey _turnOnActionLocaKey = BUSLocaKeys.action_cruiseControlOn;
	readonly GARRETRALocaKey _turnOffActionLocaKey = BUSLocaKeys.action_cruiseControlOff;

	public override string getActionString(Puppet pup)
	{
		if (targetVehicle == null)
			return string.Empty;

		return Language.Get(targetVehicle.cruiseControlEnabled() ? _turnOffActionLocaKey : _turnOnActionLocaKey);
	}

	public override string getHotkeyAction()
	{
		return "Cruise Control";
	}

	public override int getPriority()
	{
		return 11000;
	}

	protected override void onStart()
	{
		base.onStart();

		if (targetVehicle == null)
			targetVehicle = GetComponentInParent<Vehicle>();
	}

	public override bool isValidFor(Puppet pup)
	{
		if (targetVehicle == null)
			return false;

		Driver driver = pup as Driver;

		if (driver == null)
			return false;

		// Can only interact when this driver drives the vehicle
		if (targetVehicle.getDriver() != driver)
			return false;

		return !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
			return false;

		// The current state is read and its inverse written back in one step, so two successful
		// interactions leave cruise control as it was.
		targetVehicle.setCruiseControlEnabled(!targetVehicle.cruiseControlEnabled());

		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed, targetVehicle.gameObject, gameObject);

		return true;
	}
}
