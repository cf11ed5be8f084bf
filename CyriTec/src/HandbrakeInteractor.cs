/*
 * Toggles the vehicle's permanent handbrake input for the driver who is driving that vehicle, and
 * plays the handbrake sound.
 */
using UnityEngine;

public class HandbrakeInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Vehicle targetVehicle;

	private readonly GARRETRALocaKey _turnOnActionLocaKey = BUSLocaKeys.action_handBrakeOn;
	private readonly GARRETRALocaKey _turnOffActionLocaKey = BUSLocaKeys.action_handBrakeOff;

	public override string getActionString(Puppet pup)
	{
		// Any positive handbrake input counts as engaged, so the text then offers to release it.
		return targetVehicle == null
			? string.Empty
			: Language.Get(targetVehicle.getPermaHandbrakeInput() > 0.0f
				? _turnOffActionLocaKey
				: _turnOnActionLocaKey);
	}

	public override string getHotkeyAction()
	{
		return "Parking Brake";
	}

	public override int getPriority()
	{
		return (int) Priority.HandBrake;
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
		if (targetVehicle == null)
		{
			return false;
		}
		Driver driver = pup as Driver;
		// Checks the driver's driven vehicle rather than the vehicle's driver, so the driver must
		// be actively driving this vehicle.
		return driver != null &&
		       driver.isDriving() &&
		       driver.getDrivenVehicle() == targetVehicle &&
		       !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}

		// Writes only 0 or 1: an engaged value such as 0.4 becomes 0, and 0 becomes 1.
		targetVehicle.setPermaHandbrakeInput(targetVehicle.getPermaHandbrakeInput() > 0.0f
			? 0.0f
			: 1.0f);

		Messenger<GameObject>.Invoke(SoundEvent.onHandBrakeTriggered, targetVehicle.gameObject, gameObject);
		return true;
	}
}
