/*
 * Toggles kneeling on the target bus for its current driver and plays the cockpit button sound;
 * the action text offers to deactivate while the bus kneels and to activate otherwise.
 */
using UnityEngine;

public class KneelingInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Bus targetBus;

	private readonly GARRETRALocaKey _turnOnActionLocaKey = BUSLocaKeys.action_kneelingActivate;
	private readonly GARRETRALocaKey _turnOffActionLocaKey = BUSLocaKeys.action_kneelingDeactivate;

	public override string getActionString(Puppet pup)
	{
		return targetBus == null
			? string.Empty
			: Language.Get(targetBus.isKneeling()
				? _turnOffActionLocaKey
				: _turnOnActionLocaKey);
	}

	public override string getHotkeyAction()
	{
		return "Kneeling";
	}

	public override int getPriority()
	{
		return (int) Priority.Kneeling;
	}

	protected override void onStart()
	{
		base.onStart();

		if (targetBus == null)
		{
			// Searches the parents for a Bus specifically, so a parent that is only a Vehicle
			// leaves this null, and isValidFor then rejects every puppet.
			targetBus = GetComponentInParent<Bus>();
		}
	}

	public override bool isValidFor(Puppet pup)
	{
		if (targetBus == null)
		{
			return false;
		}
		Driver driver = pup as Driver;
		return driver != null && targetBus.getDriver() == driver && !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}

		// Reads the current kneeling state and writes its opposite.
		targetBus.setKneelingActive(!targetBus.isKneeling());
		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed,
			targetBus.gameObject, gameObject);
		return true;
	}
}
