/*
 * A vehicle NPC drives along streets by default. Each frame it resets indicator, cruise control,
 * handbrake and yield state. A vehicle on a wrong-direction lane moves to the leftmost lane. Near
 * the street's end, the vehicle is handed to the next intersection, or stopped if there is none.
 * Away from the end, it may change lane to overtake. followStreet then drives at the chosen speed.
 */
using UnityEngine;

public class VehicleIdleAI : Behavior
{
	public VehicleIdleAI() : base(-1000) { }

	public override bool isInputBehavior()
	{
		return false;
	}

	public override void addedToPuppet(Puppet pup)
	{
		var vehicle = pup as VehicleNPC;
		if(vehicle == null)
		{
			return;
		}

	}

	public override void removedFromPuppet(Puppet pup)
	{

	}

	public override bool executeOn(Puppet pup, float dt)
	{
		base.executeOn(pup, dt);

		var vehicle = pup as VehicleNPC;
		if (vehicle == null)
		{
			return false;
		}
		vehicle.setIndicator(0);
		vehicle.setCruiseControlEnabled(false);
		vehicle.setHandbrakeInput(0f);
		vehicle.setYieldState(VehicleNPC.YieldState.Drive, null);

		if(!vehicle.isOnValidDirectionLane())
		{
			vehicle.setLaneIndex(vehicle.getLeftmostLaneIndex());
		}

		float speed = vehicle.getCurrMaxSpeed();

		if (vehicle.isOnRoadSpline())
		{
			// Mathf.Lerp clamps its factor. Normal vehicles look 20 units ahead at speed 10 or
			// below and 50 at speed 30 or above. Emergency vehicles look 250 units ahead when
			// standing and 50 at speed 20.
			float range = vehicle as VehicleEmergencyNPC != null ? Mathf.Lerp(250f, 50f, speed / 20f) : Mathf.Lerp(20f, 50f, (speed - 10f) / (30f - 10f));
			float distFromEnd = vehicle.getDistanceToEndOfStreet();
			if(distFromEnd < range)
			{
				var intersection = Intersection.getAttachedIntersection(vehicle.getOnStreet(), !vehicle.isDrivingStreetForward());
				if(intersection != null)
				{
					intersection.addVehicleNPC(vehicle);
				}
				else
				{
					// With no intersection ahead, speed 0 makes followStreet bring the vehicle to
					// a stop.
					speed = 0f;
				}
			}
			else
			{
				float currSpeed = Mathf.Min(speed, vehicle.getForwardSpeed());
				// 20/3.6 is 20 km/h in m/s, about 5.56. Overtaking is only considered above that
				// speed.
				if (currSpeed > 20f/3.6f && vehicle.isInsideLane() && (vehicle.getLeftmostLaneIndex() != vehicle.getLaneIndex()) && vehicle.hasLeftLaneFree())
				{
					var vehicleLimit = vehicle.getLimitingVehicle();
					if(!!vehicleLimit && vehicleLimit.getLaneIndex() == vehicle.getLaneIndex())
					{
						float limitSpeed = vehicleLimit.getForwardSpeed();
						var limitNPC = vehicleLimit as VehicleNPC;
						if(limitNPC != null)
						{
							// A slower NPC is judged by the larger of its current speed and its
							// allowed maximum, so one that is about to speed up is not overtaken.
							limitSpeed = Mathf.Max(limitSpeed, limitNPC.getCurrMaxSpeed());
						}
						// The vehicle overtakes only when it is more than 10 km/h (about 2.78 m/s)
						// faster than the vehicle ahead.
						if((currSpeed - limitSpeed) > 10f/3.6f)
						{
							// The lane index steps by -1 or +1 depending on the sign of the street
							// forward factor.
							vehicle.setLaneIndex(vehicle.getLaneIndex() + (vehicle.getOnStreetForwardFactor() > 0f ? -1 : 1));
						}
					}
				}
			}
		}

		vehicle.followStreet(dt, speed);
		

		return true;
	}
}
