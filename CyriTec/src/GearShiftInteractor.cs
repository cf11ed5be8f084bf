/*
 * Sets the target vehicle to this component's fixed gear when that vehicle's current driver
 * interacts, and plays the cockpit button sound.
 */
using UnityEngine;

public class GearShiftInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Vehicle targetVehicle;
	public Vehicle.Gears gear;

	public override string getActionString(Puppet pup)
	{
		// The action text is the gear enum's name, not a localized string.
		return targetVehicle == null
			? string.Empty
			: gear.ToString();
	}

	public override string getHotkeyAction()
	{
		return string.Empty;
	}

	public override int getPriority()
	{
		return (int) Priority.GearShift;
	}

	protected override void onStart()
	{
		base.onStart();

		if (targetVehicle == null)
		{
			// Falls back to the nearest Vehicle among the parents; if none is found, isValidFor
			// rejects every puppet.
			targetVehicle = GetComponentInParent<Vehicle>();
		}
	}

	public override bool isValidFor(Puppet pup)
	{
		if (targetVehicle == null)
		{
			return false;
		}
		Driver driver = pup as Driver;
		return driver != null && targetVehicle.getDriver() == driver && !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}

		targetVehicle.setGear(gear);
		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed, targetVehicle.gameObject, gameObject);
		return true;
	}
}
