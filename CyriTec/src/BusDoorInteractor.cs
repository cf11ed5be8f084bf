/*
 * Lets a driver toggle one group of bus doors open or closed. The prompt comes from a loca key
 * built from a prefix and the door type name, and the hotkey label is chosen per door type.
 * interact flips the current open state of that door group. A static frame stamp shared by every
 * instance allows only one toggle per frame across all door interactors.
 */
using UnityEngine;

public class BusDoorInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Bus targetBus = null;
	public Bus.DoorType affectedDoors;

	public string actionLocaKeyPrefix = "action_door_";
	
	// Prevent the same from interacting twice, since it is a 3d button on the bus
	static int _lastToggleActivationFrame = -1;

	public override string getActionString(Puppet pup)
	{
		if (targetBus == null)
			return string.Empty;

		// The key is the prefix joined with the enum name, so "action_door_" with Front gives
		// "action_door_Front".
		return Language.Get(actionLocaKeyPrefix + affectedDoors);
		
	}

	public override string getHotkeyAction()
	{
        // A negative index from getFirstDoorOfType is taken to mean the bus has no middle doors.
        bool hasMiddleDoors = targetBus.getFirstDoorOfType(Bus.DoorType.Mid) >= 0;

        switch (affectedDoors)
        {
            case Bus.DoorType.Front:
                return "Open Front Doors";
            case Bus.DoorType.Mid:
                return "Open Middle Doors";
            case Bus.DoorType.Rear:
                // On a bus without middle doors the rear group gets the middle-door label.
                return hasMiddleDoors ? "Open Rear Doors" : "Open Middle Doors";
        }

		return string.Empty;
	}

	public override int getPriority()
	{
		return 1000;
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

		// While the tutorial keeps the doors locked, no driver can use them.
		if (Registry.Tutorial.doingTutorial && Registry.Tutorial.busDoorsLocked)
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

		// Prevent same-frame double activation
		if (_lastToggleActivationFrame == Time.frameCount)
			return false;

		// The stamp is stored only after the check passes, so a second call in the same frame,
		// from this or any other door interactor, is refused.
		_lastToggleActivationFrame = Time.frameCount;

		bool areDoorsOpen = targetBus.areDoorsOpen(affectedDoors);
		targetBus.setDoorsOpen(!areDoorsOpen, affectedDoors);
		Messenger<GameObject>.Invoke(SoundEvent.onCockpitButtonPressed, targetBus.gameObject, gameObject);

		return true;
	}
}
