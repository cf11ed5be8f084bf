public class EmergencyVehicleAI : Behavior
{
	public const float minIntersectionDistanceForOvertaking = 15f;

	private Smoother.Value<float> _laneCenterOffset;

	public EmergencyVehicleAI()
		: base(10)
	{
	}

	public override void addedToPuppet(Puppet pup)
	{
		base.addedToPuppet(pup);
		_laneCenterOffset = new Smoother.Value<float>(0f, false);
	}

	public override bool executeOn(Puppet p, float dt)
	{
		base.executeOn(p, dt);
		VehicleEmergencyNPC vehicleEmergencyNPC = p as VehicleEmergencyNPC;
		if (vehicleEmergencyNPC == null)
		{
			return false;
		}
		if (vehicleEmergencyNPC.shouldOvertakeInLane())
		{
			// Shift half a lane to the left of the lane centre. On a one-way street, or with under
			// 15 left on the street, add back the left extent so the body stays inside the lane.
			// Example: lane 3.5, extent 1 gives -0.75.
			float val = -0.5f * vehicleEmergencyNPC.getOnStreet().getLaneWidth();
			if (vehicleEmergencyNPC.getOnStreet().isOneWay() || vehicleEmergencyNPC.getRemainingStreetDistance() < 15f)
			{
				val += vehicleEmergencyNPC.getSizeExtentLeft();
			}
			vehicleEmergencyNPC.setCurrLaneCenterOffset(Smoother.linear(ref _laneCenterOffset, val, 1.5f, false), false);
		}
		if (vehicleEmergencyNPC.getLaneIndex() != vehicleEmergencyNPC.getLeftmostLaneIndex() && vehicleEmergencyNPC.hasLeftLaneFree())
		{
			// The sign of the forward factor decides whether stepping left lowers or raises the
			// lane index.
			vehicleEmergencyNPC.setLaneIndex(vehicleEmergencyNPC.getLaneIndex() - ((!(vehicleEmergencyNPC.getOnStreetForwardFactor() > 0f)) ? (-1) : 1));
		}
		return false;
	}
}
