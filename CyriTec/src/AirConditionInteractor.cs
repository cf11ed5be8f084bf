/*
 * Lets the driver of a bus step its air-conditioning level up or down by one through an
 * interaction prompt. The bus comes from the inspector or, if that is empty, from the parents at
 * start. With no bus the prompt is blank and isValidFor refuses. interact rechecks isValidFor
 * before changing the level and raising the cockpit button sound event.
 */
using UnityEngine;

public class AirConditionInteractor : Interactible
{
	[Header("If left empty, bus is searched in parents.")]
	public Bus targetVehicle = null;
	public bool incrementsLevel = true;

	public override string getActionString(Puppet pup)
	{
		if (targetVehicle == null)
			return string.Empty;

		return Language.Get(incrementsLevel ? BUSLocaKeys.action_airConditionIncrement : BUSLocaKeys.action_airConditionDecrement);
	}

	public override string getHotkeyAction()
	{
		return string.Empty;
	}

	public override int getPriority()
	{
		return 27000;
	}

	protected override void onStart()
	{
		base.onStart();

		if (targetVehicle == null)
			targetVehicle = GetComponentInParent<Bus>();
	}

	public override bool isValidFor(Puppet pup)
	{
		if (targetVehicle == null)
			return false;

		Driver driver = pup as Driver;

		if (driver == null)
			return false;

		// Can only interact while driver is inside same vehicle
		if (targetVehicle.getDriver() != driver)
			return false;

		return !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
			return false;

		int currentLevel = targetVehicle.getAirConditioningLevel();
		// No range check is made here: the bus gets the current level plus one, or minus one when
		// incrementsLevel is false.
		targetVehicle.setAirConditioningLevel(currentLevel + (incrementsLevel ? 1 : -1));

		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed, targetVehicle.gameObject, gameObject);

		return true;
	}
}
