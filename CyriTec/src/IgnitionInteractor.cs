/*
 * Steps the vehicle's ignition state one notch right or left, as set by turnsRight, keeping it
 * between 0 and the vehicle's maximum state. The sound event name is built by appending the new
 * state number, so each state has its own event. That sound is raised before the state is set.
 */
using UnityEngine;

public class IgnitionInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Vehicle targetVehicle;
	public bool turnsRight = true;

	private readonly GARRETRALocaKey _turnRightActionLocaKey = BUSLocaKeys.action_ignitionTurnRight;
	private readonly GARRETRALocaKey _turnLeftActionLocaKey = BUSLocaKeys.action_ignitionTurnLeft;

	public override string getActionString(Puppet pup)
	{
		return targetVehicle == null
			? string.Empty
			: Language.Get(!turnsRight
				? _turnLeftActionLocaKey
				: _turnRightActionLocaKey);
	}

	public override string getHotkeyAction()
	{
		return !turnsRight ? "Turn Ignition Left" : "Turn Ignition Right";
	}

	public override int getPriority()
	{
		return (int) Priority.Ignition;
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
		return driver != null && targetVehicle.getDriver() == driver && !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}

		int ignitionState = targetVehicle.getIgnitionState();
		// Example: with maximum 2 and state 2, turning right gives 3, which is clamped back to 2
		// and so equals the current state.
		ignitionState = Mathf.Clamp(ignitionState + (!turnsRight ? -1 : 1), 0, targetVehicle.getIgnitionMaxState());
		// A turn against an end stop changes nothing, so it returns false and plays no sound.
		if (ignitionState == targetVehicle.getIgnitionState())
		{
			return false;
		}

		Messenger<GameObject>.Invoke(SoundEvent.onIgnitionState + ignitionState.ToString(),
			targetVehicle.gameObject, gameObject);
		targetVehicle.setIgnitionState(ignitionState);
		return true;
	}
}
