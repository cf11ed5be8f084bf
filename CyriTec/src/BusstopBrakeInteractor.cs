/*
 * Lets the driver who is currently driving this bus switch its bus-stop brake on or off. The
 * prompt shows the action opposite to the brake's current state. interact flips the brake and
 * raises the cockpit button sound event.
 */
using UnityEngine;

public class BusstopBrakeInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Bus targetBus = null;

	readonly GARRETRALocaKey _turnOnActionLocaKey = BUSLocaKeys.action_busstopBrakeOn;
	readonly GARRETRALocaKey _turnOffActionLocaKey = BUSLocaKeys.action_busstopBrakeOff;

	public override string getActionString(Puppet pup)
	{
		if (targetBus == null)
			return string.Empty;

		return Language.Get(targetBus.getBusstopBrake() ? _turnOffActionLocaKey : _turnOnActionLocaKey);
	}

	public override string getHotkeyAction()
	{
		return "Busstop Brake";
	}

	public override int getPriority()
	{
		return 3000;
	}

	protected override void onStart()
	{
		base.onStart();

		if (targetBus == null)
			targetBus = GetComponentInParent<Bus>();
	}

	public override bool isValidFor(Puppet pup)
	{
		if (targetBus == null)
			return false;

		Driver driver = pup as Driver;

		if (driver == null)
			return false;

		// All three conditions must hold: the driver is driving, the vehicle being driven is this
		// bus, and the driver is not in cashier mode. A driver standing in the bus, or driving
		// another vehicle, is refused.
		return driver.isDriving() && driver.getDrivenVehicle() == targetBus && !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
			return false;

		targetBus.setBusstopBrake(!targetBus.getBusstopBrake());

		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed, targetBus.gameObject, gameObject);

		return true;
	}
}
