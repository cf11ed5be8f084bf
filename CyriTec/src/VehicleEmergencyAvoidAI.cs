/*
 * Makes an ordinary vehicle yield to one given emergency vehicle on the same street, unless either
 * vehicle is jammed. If both go the same way in the same lane, it leaves the leftmost lane when
 * the right lane is free. If they go opposite ways, it reacts only while in its leftmost lane.
 * When the emergency vehicle is less than 10 ahead along its heading, the car moves to its lane
 * edge and slows or stops.
 */
using UnityEngine;

public class VehicleEmergencyAvoidAI : Behavior
{
	private VehicleNPC _emergencyVehicle;

	public VehicleEmergencyAvoidAI(VehicleNPC emergencyVehicle)
		: base(10)
	{
		_emergencyVehicle = emergencyVehicle;
	}

	public override bool executeOn(Puppet p, float dt)
	{
		base.executeOn(p, dt);
		VehicleNPC vehicleNPC = p as VehicleNPC;
		// Emergency vehicles never yield to each other, so this behavior does nothing on them.
		if (vehicleNPC == null || vehicleNPC is VehicleEmergencyNPC)
		{
			return false;
		}
		if (_emergencyVehicle == null || _emergencyVehicle.getOnStreet() != vehicleNPC.getOnStreet())
		{
			return false;
		}
		if (vehicleNPC.hasBehavior<VehicleJamAI>() || _emergencyVehicle.hasBehavior<VehicleJamAI>())
		{
			return false;
		}
		// A positive product of the two forward factors means both vehicles drive the same way
		// along the street.
		if (_emergencyVehicle.getOnStreetForwardFactor() * vehicleNPC.getOnStreetForwardFactor() > 0f)
		{
			if (_emergencyVehicle.getLaneIndex() != vehicleNPC.getLaneIndex())
			{
				return false;
			}
			// The lane change is skipped within 22.5 of the street end, so no late switch happens
			// before the next street.
			if (vehicleNPC.getRemainingStreetDistance() > 22.5f && vehicleNPC.getLaneIndex() == vehicleNPC.getLeftmostLaneIndex() && vehicleNPC.hasRightLaneFree())
			{
				vehicleNPC.setLaneIndex(vehicleNPC.getLaneIndex() + ((!(vehicleNPC.getOnStreetForwardFactor() > 0f)) ? (-1) : 1));
			}
		}
		else if (vehicleNPC.getLeftmostLaneIndex() != vehicleNPC.getLaneIndex())
		{
			return false;
		}
		// Positive when the emergency vehicle is ahead of this one along its own heading. leadOverEmergency is the
		// same distance with the sign flipped.
		float emergencyAheadDist = HelperFunctions.dot(_emergencyVehicle.getPosition() - vehicleNPC.getPosition(), _emergencyVehicle.getForwardDirection());
		float leadOverEmergency = 0f - emergencyAheadDist;
		// Lerp clamps its factor, so an emergency vehicle ahead gives 20% of max speed and one 35
		// or more behind gives full speed. For example, 17.5 behind gives Lerp(0.2, 1, 0.5) = 0.6.
		float speedCap = vehicleNPC.getCurrMaxSpeed() * Mathf.Lerp(0.2f, 1f, leadOverEmergency / 35f);
		if (emergencyAheadDist < 10f)
		{
			float laneEdgeOffset = 0.5f * vehicleNPC.getOnStreet().getLaneWidth() - vehicleNPC.getSizeExtentRight();
			// Counts as at the edge once the lateral deviation passes 90% of the target offset.
			bool atLaneEdge = vehicleNPC.getLateralLaneDev() > laneEdgeOffset * 0.9f;
			vehicleNPC.setCurrLaneCenterOffset(laneEdgeOffset, false);
			if (!vehicleNPC.isOffRoad())
			{
				bool emergencyMovingFast = _emergencyVehicle.getVelocity().sqrMagnitude > HelperFunctions.squared(0.5f * _emergencyVehicle.getCurrMaxSpeed());
				// Full stop when the emergency vehicle is above half its max speed and any of
				// these hold: this car is off its spline, the emergency vehicle is more than 4
				// ahead, or the car is at the edge and leads by less than 10.
				if (emergencyMovingFast && (!vehicleNPC.isOnRoadSpline() || emergencyAheadDist > 4f || (atLaneEdge && leadOverEmergency < 10f)))
				{
					vehicleNPC.setCurrMaxSpeed(0f);
				}
				else
				{
					vehicleNPC.setCurrMaxSpeed(speedCap);
				}
			}
		}
		return false;
	}
}
