using UnityEngine;

/// <summary>
/// Slows a vehicle and makes it yield. Several instances are allowed, so one vehicle can yield to
/// several crosswalks.
/// </summary>
public class CrosswalkVehicleAI : Behavior
{
	private SmartCrosswalk _crossWalk;

	public CrosswalkVehicleAI(SmartCrosswalk crossWalk) : base(20)
	{
		_crossWalk = crossWalk;
	}

	public override bool isInputBehavior()
	{
		return false;
	}

	public override bool allowMultipleInstancesOnPuppet()
	{
		return true;
	}

	public override bool executeOn(Puppet pup, float dt)
	{
		base.executeOn(pup, dt);
			
		VehicleNPC v = pup as VehicleNPC;

		if (v == null)
		{
			return false;
		}

		// When nobody is crossing in front, the vehicle only reacts if crossing is allowed and
		// someone is waiting.
		if (!_crossWalk.areTherePeopleCrossing(v))
		{
			if (!_crossWalk.isCrossingAllowed())
			{
				return false;
			}
			else if (!_crossWalk.areTherePeopleWaiting())
			{
				return false;
			}
		}
			
		float distance;
		float slack;
		float projSpeed;

		_crossWalk.getDistanceSlack(v, out distance, out slack, out projSpeed);

		// The crosswalk is already behind the vehicle centre, or too close to stop for.
		if (distance < 0f || slack <= SmartCrosswalk.minVehicleSlackToStop)
		{
			return false;
		}

		float originalDistanceSqrd = (_crossWalk.getPosition() - v.getFrontCenterBottom()).sqrMagnitude;

		if (originalDistanceSqrd < HelperFunctions.squared(v.getMinDistToStop() + SmartCrosswalk.minVehicleSlackToStop))
		{
			return false;
		}

		float originalDistance = Mathf.Sqrt(originalDistanceSqrd);
		// With street width W, a distance of 0.75W or less uses the slack and 2.25W or more uses
		// the straight distance. Example: W = 8 gives 6 and 18, blending halfway at 12.
		float distanceMult = Mathf.Lerp(slack, originalDistance, (originalDistance-0.75f*_crossWalk.getStreetWidth()) / (1.5f*_crossWalk.getStreetWidth()));

		v.setCurrMaxSpeed(_crossWalk.getMaxSpeed(distanceMult, v.getCurrMaxSpeed()));
		v.setYieldState(VehicleNPC.YieldState.Yield);

		return false;
	}

	public override void removedFromPuppet(Puppet pup)
	{
		VehicleNPC v = pup as VehicleNPC;

		if (v)
		{
			// Yielding ends as soon as this behaviour is removed.
			v.setYieldState(VehicleNPC.YieldState.Drive);
		}

		base.removedFromPuppet(pup);
	}

#if DEVELOPMENT_BUILD || UNITY_EDITOR
	public override void drawMonitorInfo(Puppet p)
	{
		base.drawMonitorInfo(p);
	}
#endif
}
