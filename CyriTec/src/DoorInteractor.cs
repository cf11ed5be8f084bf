/*
 * Lets a driver open or close an animated door found in the parents. Unlike the bus controls, it
 * accepts drivers in cashier mode, but refuses while the door is still animating. interact then
 * sets the door to the inverse of isDoorOpen.
 */
using UnityEngine;

// interactor for general mechanical doors with open and close animations
public class DoorInteractor : Interactible
{
	[Header("If left empty, target is searched in parents.")]
	public AnimatedDoor target = null;

	/// <summary>
	/// These keys are public fields, so a door can use other prompt wording; the defaults are the
	/// generic open and close keys.
	/// </summary>
	public GARRETRALocaKey openActionLocaKey = BUSLocaKeys.action_doorOpen;
	public GARRETRALocaKey closeActionLocaKey = BUSLocaKeys.action_doorClose;

	public override string getActionString(Puppet pup)
	{
		if (target == null)
			return string.Empty;

		return Language.Get(target.isDoorOpen() ? closeActionLocaKey : openActionLocaKey);
	}

	public override string getHotkeyAction()
	{
		return string.Empty;
	}

	public override int getPriority()
	{
		return 12000;
	}

	protected override void onStart()
	{
		base.onStart();

		if (target == null)
			target = GetComponentInParent<AnimatedDoor>();
	}

	public override bool isValidFor(Puppet pup)
	{
		if (target == null)
			return false;

		// Can't switch the doors while they are currently animating
		if (!target.isIdle())
			return false;

		Driver driver = pup as Driver;

		if (driver == null)
			return false;

		return true;
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
			return false;

		// isValidFor has just confirmed the door is idle, so this toggle never starts while an
		// earlier open or close animation is still running.
		target.setDoorOpen(!target.isDoorOpen());

		return true;
	}
}
