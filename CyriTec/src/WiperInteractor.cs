/*
 * Interaction that steps a vehicle's windscreen wiper through three states. It is usable only by
 * the vehicle's own driver outside cashier mode, and each step sends a cockpit lever sound
 * message.
 */
using UnityEngine;

public class WiperInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Vehicle targetVehicle;

	private readonly GARRETRALocaKey _actionLocaKey = BUSLocaKeys.action_windscreenWiper;
	
	public override string getActionString(Puppet pup)
	{
		if (targetVehicle == null)
		{
			return string.Empty;
		}
		return Language.Get(_actionLocaKey);
	}
	
	public override string getHotkeyAction()
	{
		// Returns no hotkey action name for this interaction.
		return string.Empty;
	}
	
	public override int getPriority()
	{
		return 23000;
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
		// Requires the puppet to be the driver returned by targetVehicle.getDriver(), not just any
		// driver.
		return driver != null && targetVehicle.getDriver() == driver && !driver.inCashierMode();
	}
	
	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}
		// Cycles 0 → 1 → 2 → 0; for example state 2 gives 3 % 3 = 0.
		int currentState = (targetVehicle.getWindscreenWiperState() + 1) % 3;
		targetVehicle.setWindscreenWiperState(currentState);
		Messenger<GameObject>.Invoke(SoundEvent.onCockpitLeverTriggered, targetVehicle.gameObject, base.gameObject);
		return true;
	}
}
