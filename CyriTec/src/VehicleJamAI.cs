using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Behavior that is similar to the Parkin behavior in that it is an exclusive behavior and reduces the cars' speed
/// </summary>
public class VehicleJamAI : Behavior 
{
	private SmartTrafficJam _trafficJam;
	private float _distForSpeedReductionStart;
	private float _distForMinSpeed;

	/// <summary>
	/// Measured from the jam transform as straight-line distances, not distances along the road.
	/// </summary>
	public VehicleJamAI(SmartTrafficJam jam) : base(20)
	{
		_trafficJam = jam;
		
		_distForSpeedReductionStart = (_trafficJam.transform.position - _trafficJam.speedReductionStartPoint.position).magnitude;
		//assume that the minimum speed will be reached 5 meters before the actual obstacle location
		_distForMinSpeed = (_trafficJam.transform.position - _trafficJam.firstObstaclePoint.position).magnitude + 5f;
	}
	
	
	public override bool executeOn(Puppet p, float dt)
	{
		base.executeOn(p, dt);

		VehicleNPC v = p as VehicleNPC;
		if (v)
		{
			//stop reacting to the jam if an emergency avoid is triggered
			if (v.hasBehavior<VehicleEmergencyAvoidAI>())
			{
				return false;
			}

			//reduce speed and change lane to an already chosen one
			float positionOnJam = (v.getPosition() - _trafficJam.getPosition()).magnitude;
			// 0 at _distForMinSpeed or closer, 1 at the reduction start or farther. E.g. start 50,
			// min 15, at 32.5 gives 0.5, halfway between maxSpeedMultiplier and 1.
			float linearFactor = Mathf.Clamp01((positionOnJam - _distForMinSpeed) / (_distForSpeedReductionStart - _distForMinSpeed));
			float speedMultiplier = Mathf.Lerp(_trafficJam.maxSpeedMultiplier, 1f, linearFactor);
			v.setCurrMaxSpeed(v.getCurrMaxSpeed() * speedMultiplier);

			//switch from a side to the center line of the street
			v.setCurrLaneCenterOffset((linearFactor - 1f) * 0.5f * (v.getOnStreet().getLaneWidth() * 0.5f - v.getSizeExtentRight()), false);
		}
		
		return false;
	}

#if DEVELOPMENT_BUILD || UNITY_EDITOR
	public override void drawMonitorInfo(Puppet p)
	{
	}
#endif
}
