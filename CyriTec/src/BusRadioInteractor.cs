/*
 * Routes a driver's button press to the BusRadio found in the parents. Depending on
 * interactorAction it toggles playback or skips the song, then raises the cockpit button sound
 * event for the bus. The prompt uses the configured loca key as is. The button is offered to any
 * driver not in cashier mode once a bus is found.
 */
using UnityEngine;

public class BusRadioInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Bus targetVehicle = null;

	public enum Action
	{
		OnOff,
		NextTrack
	}

	public Action interactorAction;

	public string actionLocaKey = "action_";

	BusRadio _busRadio;

	public override string getActionString(Puppet pup)
	{
		return Language.Get(actionLocaKey);
	}

	public override string getHotkeyAction()
	{
		return string.Empty;
	}

	public override int getPriority()
	{
		return 26000;
	}

	protected override void onStart()
	{
		base.onStart();

		if (targetVehicle == null)
			targetVehicle = GetComponentInParent<Bus>();

		// isValidFor does not check _busRadio, so interact needs a BusRadio among the parents.
		_busRadio = GetComponentInParent<BusRadio>();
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

		switch (interactorAction)
		{
		case Action.NextTrack:
			_busRadio.skipSong();
			break;
		case Action.OnOff:
			_busRadio.togglePlaying();
			break;
		}
	
		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed, targetVehicle.gameObject, gameObject);

		return true;
	}
}
