/*
 * Lets a driver clear a jam on one bus door group. It is offered only when the doors are jammed
 * and their emergency lever is on, and only to a driver who is neither driving nor in cashier
 * mode. interact clears the jam and then asks that door group to close.
 */
using UnityEngine;

public class BusDoorJammedInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Bus targetBus = null;
	public Bus.DoorType affectedDoors;
	
	readonly GARRETRALocaKey _actionLocaKey = BUSLocaKeys.action_unjam_door;

	public override string getActionString(Puppet pup)
	{
		if (targetBus == null)
			return string.Empty;

		return Language.Get(_actionLocaKey);
	}

	public override string getHotkeyAction()
	{
		return string.Empty;
	}

	public Bus.DoorType getAffectedDoors()
	{
		return affectedDoors;
	}

	public override int getPriority()
	{
		return 18000;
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
		
		if (affectedDoors == Bus.DoorType.None)
			return false;
			
		if (!targetBus.areDoorsJammed(affectedDoors))
			return false;
			
		// A jam alone is not enough: the lever must first be switched on, which BusDoorJamUnlocker
		// allows while the doors are jammed.
		if (!targetBus.isDoorEmergencyLeverOn(affectedDoors))
			return false;
			
		Driver driver = pup as Driver;

		if (!driver)
			return false;

		return !driver.isDriving() && !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
			return false;

		targetBus.setDoorUnjammed(affectedDoors);
		targetBus.setDoorsOpen(false, affectedDoors);

		return true;
	}
}
