/*
 * Makes an NPC run with a wait-for-me animation toward a free point in the stop's waiting area.
 * The NPC is handed to the stop as a late runner once near the handled bus's front door, or the
 * behavior is dropped if the bus is far away.
 */
using UnityEngine;

public class PassengerLateRunningAI : Behavior
{
	private SmartBusstop _busStop;

	public PassengerLateRunningAI(SmartBusstop busStop)
		: base(-10)
	{
		_busStop = busStop;
	}

	public override void addedToPuppet(Puppet pup)
	{
		if (pup is CharacterNPC characterNPC)
		{
			characterNPC.setRunning(run: true);
			PassengerMecanimController component = characterNPC.GetComponent<PassengerMecanimController>();
			if (component != null)
			{
				component.startWaitForMeAnimation();
			}
			characterNPC.setDoingNothing(doNothing: false);
			_busStop.getWaitingArea().getFreePoint(out var pos, out var _);
			characterNPC.createPathTo(pos);
		}
		base.addedToPuppet(pup);
	}

	public override bool executeOn(Puppet p, float dt)
	{
		CharacterNPC characterNPC = p as CharacterNPC;
		SmartBus handledBus = _busStop.getHandledBus();
		Vector3 vector = ((!(handledBus == null)) ? (handledBus.getBus().getDoorBottomPos(handledBus.getBus().getFirstDoorOfType(Bus.DoorType.Front)) - p.getPosition()) : Vector.Zero);
		// Within 7 m of the front door's bottom, or when the stop handles no bus, the passenger is
		// registered with the stop. Beyond 50 m from the bus, the behavior is removed without
		// registering.
		if (!handledBus || vector.sqrMagnitude < HelperFunctions.squared(7f))
		{
			_busStop.addLateRunningPassenger(p as Character);
			p.removeBehavior(this);
		}
		if (handledBus == null || vector.sqrMagnitude > HelperFunctions.squared(50f))
		{
			p.removeBehavior(this);
		}
		characterNPC.tempDenyDoingNothing();
		return false;
	}

	public override void removedFromPuppet(Puppet pup)
	{
		// Undoes the running state and the animation started in addedToPuppet.
		if (pup is CharacterNPC characterNPC)
		{
			characterNPC.setRunning(run: false);
			PassengerMecanimController component = characterNPC.GetComponent<PassengerMecanimController>();
			if (component != null)
			{
				component.stopWaitForMeAnimation();
			}
		}
		base.removedFromPuppet(pup);
	}
}
