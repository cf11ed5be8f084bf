/*
 * Common base for LOD systems. It holds the distance thresholds, the camera and extra transforms
 * used as distance sources, and the abstract register and update calls. On awake the inspector
 * thresholds are sorted and copied into a working list. scaleLodDistances rescales that list so
 * its largest entry equals a given maximum, then calls onLodLevelDistancesChanged for subclasses.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class GARRETRALodSystemBase : GARRETRAFriendSingleton<GARRETRALodSystemBase>
{
	public bool	pause = false;

	[UnityEngine.Serialization.FormerlySerializedAs("lodLevelDistances")]
	[SerializeField] private List<float>	defaultLodLevelDistances = new List<float>();
	protected List<float>					_currLodLevelDistances;

	public bool							useMainCamAsLODSource = true;
	public List<Transform>				additionalLODSources  = new List<Transform>();
	public abstract void				registerObject(ISASLodObject obj);
	public abstract void				unregisterObject(ISASLodObject obj);
	public abstract void				forceCompleteUpdate();
	public abstract void				forceLodLevelOnAllObjects(int lodLevel);

	/// <summary>
	/// Returns the highest index whose threshold is below dst. Thresholds {10,50,100} give 1 for
	/// dst 60, 2 for dst 150 and 0 for dst 5.
	/// </summary>
	public int getLODLevelFromRadialDist(float dst)
	{
		for (int i = _currLodLevelDistances.Count - 1; i >= 0; i--)
		{
			if (_currLodLevelDistances[i] < dst)
				return i;
		}
		return 0;
	}

	public void scaleLodDistances(float maxLodDistance)
	{
		maxLodDistance = Mathf.Max(0, maxLodDistance);
		// Returns early when the largest working threshold already equals the requested maximum,
		// which avoids a rebuild in subclasses.
		if (HelperFunctions.abs(HelperFunctions.last(_currLodLevelDistances) - maxLodDistance)  < float.Epsilon)
			return;
		// Defaults {10,50,100} with maximum 200 give factor 2, so the working list becomes
		// {20,100,200}.
		var factor = maxLodDistance / HelperFunctions.last(defaultLodLevelDistances);
		for (int i = 0; i < _currLodLevelDistances.Count; i++)
		{
			_currLodLevelDistances[i] = defaultLodLevelDistances[i] * factor;
		}
		onLodLevelDistancesChanged();
	}

    protected override void onAwake()
    {
        base.onAwake();
		defaultLodLevelDistances.Sort();
		_currLodLevelDistances = new List<float>(defaultLodLevelDistances);
    }

	public virtual void onLodLevelDistancesChanged()
	{
	}
}
