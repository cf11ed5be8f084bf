/*
 * Provides an emergency lever for the bus door group nearest to it, which a driver on foot can
 * switch on and off. At start it finds the closest door and keeps that door's type. The prompt
 * switches between unlock and relock wording based on the lever state. It is offered only while
 * the lever is on or those doors are jammed, and interact flips the lever.
 */
using UnityEngine;

public class BusDoorJamUnlocker : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Bus targetBus = null;

	Bus.DoorType _affectedDoors;

	readonly GARRETRALocaKey _actionOnLocaKey = BUSLocaKeys.action_doorUnlock;
    readonly GARRETRALocaKey _actionOffLocaKey = BUSLocaKeys.action_doorRelock;
	
	public override string getActionString(Puppet pup)
	{
		if (targetBus == null)
			return string.Empty;

		return targetBus.isDoorEmergencyLeverOn(_affectedDoors) ? _actionOffLocaKey.localized : _actionOnLocaKey.localized;
	}

	public override string getHotkeyAction()
	{
		return string.Empty;
	}

	public Bus.DoorType getAffectedDoors()
	{
		return _affectedDoors;
	}

	public override int getPriority()
	{
		return 22000;
	}

	protected override void onStart()
	{
		base.onStart();

		if (targetBus == null)
			targetBus = GetComponentInParent<Bus>();

		// The lever's world position picks the door. A negative index means no door was found, and
		// _affectedDoors then keeps its default value.
		int closestDoor = targetBus.getClosestDoor(transform.position);

		if (closestDoor < 0)
		{
			Debug.LogError("No door found for the bus door emergency lever!");
			return;
		}

		_affectedDoors = targetBus.getDoorType(closestDoor);
	}

	public override bool isValidFor(Puppet pup)
	{
		if (targetBus == null)
			return false;

		if (_affectedDoors == Bus.DoorType.None)
			return false;

		// With the lever off and the doors not jammed there is nothing to do, so no prompt is
		// offered.
		if (!targetBus.isDoorEmergencyLeverOn(_affectedDoors) && !targetBus.areDoorsJammed(_affectedDoors))
			return false;
			
		Driver driver = pup as Driver;

		if (!driver)
			return false;

		// A driver who is driving or in cashier mode cannot use the lever.
		return !driver.isDriving() && !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
			return false;

		targetBus.setDoorEmergencyLeverOn(!targetBus.isDoorEmergencyLeverOn(_affectedDoors), _affectedDoors);

		return true;
	}
}
