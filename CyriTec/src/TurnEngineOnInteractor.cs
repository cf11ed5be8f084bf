/*
 * Toggles the engine of the target vehicle for its current driver and plays the cockpit button
 * sound; the action text offers to turn it off while it runs and to turn it on otherwise.
 */
using UnityEngine;

public class TurnEngineOnInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Vehicle targetVehicle;

	private readonly GARRETRALocaKey _turnOnActionLocaKey = BUSLocaKeys.action_engineOn;
	private readonly GARRETRALocaKey _turnOffActionLocaKey = BUSLocaKeys.action_engineOff;

	public override string getActionString(Puppet pup)
	{
		return targetVehicle == null
			? string.Empty
			: Language.Get(targetVehicle.isEngineRunning()
				? _turnOffActionLocaKey
				: _turnOnActionLocaKey);
	}

	public override string getHotkeyAction()
	{
		return "Engine Toggle";
	}

	public override int getPriority()
	{
		return (int) Priority.TurnEngineOn;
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
		// Requires the vehicle's own driver to be this driver, and cashier mode blocks the toggle.
		return driver != null && targetVehicle.getDriver() == driver && !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}

		// Each interaction flips the running state, so two interactions leave the engine as it was
		// at the start.
		targetVehicle.setEngineRunning(!targetVehicle.isEngineRunning());
		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed,
			targetVehicle.gameObject, gameObject);
		return true;
	}
}
