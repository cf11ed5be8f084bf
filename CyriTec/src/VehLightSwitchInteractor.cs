/*
 * Cycles the vehicle's light state through its states in order, wrapping to 0 after the last, for
 * the vehicle's current driver.
 */
using UnityEngine;

/// <summary>
/// Rotary switch to alter vehicle lighting.
/// </summary>
public class VehLightSwitchInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Vehicle targetVehicle;

	private readonly GARRETRALocaKey _turnOnActionLocaKey = BUSLocaKeys.action_lightSwitch;

	public override string getActionString(Puppet pup)
	{
		// The same action text is shown for every light state.
		return targetVehicle == null
			? string.Empty
			: Language.Get(_turnOnActionLocaKey);
	}

	public override string getHotkeyAction()
	{
		return "Light Switch";
	}

	public override int getPriority()
	{
		return (int) Priority.VehLightSwitch;
	}

	protected override void onStart()
	{
		base.onStart();

		if (targetVehicle == null)
		{
			// Falls back to a parent Vehicle; without one, isValidFor rejects every puppet and the
			// action text is empty.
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

		// Needs at least one light state. Example: with 3 states the cycle runs 0 → 1 → 2 → 0.
		int lightState = (targetVehicle.getVehicleLightState() + 1) %
		                 targetVehicle.getTotalVehLightStates();
		targetVehicle.setVehicleLightState(lightState);
		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed, targetVehicle.gameObject,
			gameObject);
		return true;
	}
}
