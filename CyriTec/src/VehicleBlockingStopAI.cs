/*
 * A vehicle NPC is held at a bus stop as an obstacle. setBusStop must be called before the
 * behavior is added, or the behavior removes itself. Each frame, the vehicle gets zero throttle,
 * an off-road flag and a red-light yield state. When this stop detects a bus, a 7-second leave
 * timer starts and a horn hint beacon appears. A horn sounded within 30 units, or the timer
 * running out, removes the behavior, which unsubscribes its listeners, restores on-road driving
 * and removes the beacon.
 */
using UnityEngine;

public class VehicleBlockingStopAI : Behavior
{
	const float _autoLeaveAfter = 7f;

	Puppet _puppet;
	SmartBusstop _busstop;
	/// <summary>
	/// -1 means no timer is armed. executeOn only checks the timer once it is positive.
	/// </summary>
	float _autoLeaveAt = -1f;
	/// <summary>
	/// -1 means no beacon is shown.
	/// </summary>
	int _beaconID = -1;

	public VehicleBlockingStopAI() : base(-20) { }

	public void setBusStop(SmartBusstop stop)
	{
		_busstop = stop;
	}

	public override void addedToPuppet(Puppet pup)
	{
		var vehicle = pup as VehicleNPC;
		if (vehicle == null)
		{
			Debug.LogWarning("VehicleBlockingStopAI was not applied to a VehicleNPC!", pup);
			return;
		}

		// Ensure that VehicleBlockingStopAI puppet can't be applied to multiple puppets
        if (_puppet != null)
        {
            Debug.LogError("VehicleBlockingStopAI can't be added to multiple puppets at once!");
            return;
        }

		if(!!_busstop)
		{
			Messenger<GameObject>.AddGlobalListener(MsgEvent.onBusstopDetectingBus, onBusArrived);
		}
		else
		{
			Debug.LogError("Busstop was not set on VehicleBlockingStopAI before adding it to a puppet! That doesn't work, removing the behavior.");
			// On this branch no listener has been subscribed yet, so there is nothing to undo.
			pup.removeBehavior(this);
			return;
		}
		
		Messenger<GameObject>.AddGlobalListener(MsgEvent.onHornSounded, onHornSounded);
		base.addedToPuppet(pup);
		// _puppet is set last, so an add that returns early leaves it null.
		_puppet = pup;
	}

	public override void removedFromPuppet(Puppet pup)
	{
		base.removedFromPuppet(pup);

		var vehicle = pup as VehicleNPC;
		if(vehicle == null)
		{
			Debug.LogWarning("VehicleBlockingStopAI was not applied to a VehicleNPC!", pup);
			return;
		}

		Messenger<GameObject>.RemoveGlobalListener(MsgEvent.onBusstopDetectingBus, onBusArrived);
		Messenger<GameObject>.RemoveGlobalListener(MsgEvent.onHornSounded, onHornSounded);

		vehicle.setOffRoad(false);
		_puppet.tag = "Untagged";
		_puppet = null;

		if(!!GARRETRASingleton<HintBeaconSystem>.inst)
		{
			GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon(_beaconID);
		}
		_beaconID = -1;
	}

	public override bool executeOn(Puppet p, float dt)
	{
		var vehicle = p as VehicleNPC;
		if (vehicle == null)
		{
			return true;
		}

		vehicle.setForwardInput(0f);
		vehicle.setOffRoad(true);
		vehicle.setYieldState(VehicleNPC.YieldState.RedLight, null);

		if(_autoLeaveAt > 0 && Time.time > _autoLeaveAt)
		{
			makeVehicleGoAway();
		}

		return true;
	}

	void onBusArrived(GameObject bus)
	{
		// Any bus stop can raise this message. Comparing the sender to our stop makes arrivals at
		// other stops do nothing.
		var sender = Messenger<GameObject>.getCurrentSender() as GameObject;
		if(_busstop != null && sender == _busstop.gameObject)
		{
			_autoLeaveAt = Time.time + _autoLeaveAfter;

			// Removes the earlier beacon so repeated arrivals don't leave a second one behind.
			GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon(_beaconID);
			var hornInteractor = bus.GetComponentInChildren<SoundHornInteractor>();
			if(hornInteractor != null)
			{
				_beaconID = GARRETRASingleton<HintBeaconSystem>.inst.showBeacon(
					HintBeaconSystem.beacons.interact, hornInteractor.getTargetTransform(), null, false, -1, BUSLocaKeys.action_soundHorn, false, null, 25f);
			}
		}
	}

	void onHornSounded(GameObject bus)
	{
		if(bus == null || _puppet == null) return;
		// The distance is compared squared, against 30 units.
		if((_puppet.getPosition() - bus.transform.position).sqrMagnitude < HelperFunctions.squared(30f))
		{
			Messenger<GameObject>.Invoke(MsgEvent.onMadeCarClearBusstop, bus, bus);
			makeVehicleGoAway();
		}
	}

	void makeVehicleGoAway()
	{
		// On a Unity object, !! is false for destroyed objects as well as null.
		if (!!_puppet)
		{
			_puppet.removeBehavior(this);
		}
	}
}
