/*
 * Each frame, when a parent Bus exists, moves the lever by mapping level/max from -1..1 onto 0..1;
 * for example, level 0 gives 0.5.
 */
using UnityEngine;

public class AirConditionLeverObserver : ObserverLever
{
	private Bus _veh;

	protected override void onStart()
	{
		base.onStart();
		_veh = GetComponentInParent<Bus>();
	}

	private void Update()
	{
		if (!(_veh == null))
		{
			float animationValue = Mathf.Clamp01(((float)_veh.getAirConditioningLevel() / (float)_veh.getMaxAirConditionLevel() + 1f) * 0.5f);
			updateLever(animationValue, 0.3f);
		}
	}
}
