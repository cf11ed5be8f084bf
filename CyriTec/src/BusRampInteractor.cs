/*
 * Lets a driver toggle the bus ramp between extending and retracting. The prompt offers the
 * opposite of the ramp's current goal. interact sets the goal to the inverse of
 * getRampShouldExtend and raises the cockpit button sound event. A hotkey label is returned only
 * when isCockpitButton is set.
 */
using UnityEngine;

public class BusRampInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Bus targetVehicle = null;

	public bool isCockpitButton = false;

	readonly GARRETRALocaKey _turnOnActionLocaKey = BUSLocaKeys.action_rampExtend;
	readonly GARRETRALocaKey _turnOffActionLocaKey = BUSLocaKeys.action_rampRetreat;

	public override string getActionString(Puppet pup)
	{
		if (targetVehicle == null)
			return string.Empty;

		// The prompt names the opposite of the current goal: when the ramp should extend, the
		// retract wording is shown.
		return Language.Get(targetVehicle.getRampShouldExtend() ? _turnOffActionLocaKey : _turnOnActionLocaKey);
	}

	public override string getHotkeyAction()
	{
		return isCockpitButton
			? "Automated Ramp"
			: string.Empty;
	}

	public override int getPriority()
	{
		return 14000;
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

		return !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
			return false;

		// Only the goal state is set here. The same call reverses a goal that was set earlier, so
		// two presses cancel out.
		targetVehicle.setRampGoalState(!targetVehicle.getRampShouldExtend());
		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed, targetVehicle.gameObject, gameObject);

		return true;
	}
}
