/*
 * Toggles one light group of the driven bus; the action text uses the loca key made of
 * actionLocaKeyPrefix plus the group's enum name.
 */
using UnityEngine;

public class LightToggleInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Bus targetBus;
	public Bus.LightGroup affectedLightGroup;

	public string actionLocaKeyPrefix = "action_lightToggle_";

	public override string getActionString(Puppet pup)
	{
		return targetBus == null
			? string.Empty
			: Language.Get(actionLocaKeyPrefix + affectedLightGroup);
	}

	public override string getHotkeyAction()
	{
		return string.Empty;
	}

	public override int getPriority()
	{
		return (int) Priority.LightToggle;
	}

	protected override void onStart()
	{
		base.onStart();

		if (targetBus == null)
		{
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
		// Requires the driver to be driving this bus; being its assigned driver without driving is
		// not enough.
		return driver != null && driver.getDrivenVehicle() == targetBus &&
		       !driver.inCashierMode();
	}

	/// <summary>
	/// Static, so every LightToggleInteractor shares it: at most one light toggle succeeds per
	/// frame across all of them, even when several receive the same interaction.
	/// </summary>
	private static int _lastToggleActivationFrame = -1;
	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}
		if (affectedLightGroup == Bus.LightGroup.Any)
		{
			return false;
		}

		if (_lastToggleActivationFrame == Time.frameCount)
		{
			// Light was already toggled this frame.
			return false;
		}
		_lastToggleActivationFrame = Time.frameCount;

		// Inverts the current state of this one group only.
		targetBus.turnLightsOn(affectedLightGroup, !targetBus.areLightsOn(affectedLightGroup));
		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed, targetBus.gameObject, gameObject);
		return true;
	}
}
