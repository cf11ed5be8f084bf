using UnityEngine;

// --------------------------------------
/// <summary>
/// this is used / created automatically, 
/// make sure the component doesn't have side effects in case of destruction
/// </summary>
public class GARRETRALodGameObject : GARRETRALodObject,
	// needs to be here to avoid zombies
	ISASLodIgnoreParent
{
	private Transform _trans;
	private bool _parentsChecked = false;

	private void OnDrawGizmos()
	{
		if(_parentsChecked == true)
			return;

		GARRETRALodGameObject[] parentObjects = GetComponentsInParent<GARRETRALodGameObject>();

		// more than one implies having at least one parent, since we are here
		if(parentObjects != null && parentObjects.Length > 1)
			Debug.LogWarning("GARRETRALodGameObject is child of another GARRETRALodGameObject! That's usually not a good idea.", gameObject);

		_parentsChecked = true;
	}

	protected override void onAwake()
	{
		base.onAwake();

		_trans = transform;

		if(GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<GARRETRALodGameObject>(this) != null)
			GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<GARRETRALodGameObject>(this).registerObject(this);
	}

	protected override void onDestroy()
	{
		if(GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<GARRETRALodGameObject>(this) != null)
			GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<GARRETRALodGameObject>(this).unregisterObject(this);
	}

	public override void updateObject(int lodLevel)
	{
		// A negative threshold leaves activity alone. Otherwise the object stays active only below
		// it, e.g. threshold 2: levels 0 and 1 active, 2 and up inactive.
		if(deactivateOnLODLevel >= 0) 
			gameObject.SetActive(deactivateOnLODLevel > lodLevel);
	}

	public override Vector3 getPosition()
	{
		return _trans.position;
	}

	public override Bounds getAABB()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		Bounds bounds = new Bounds();

		int i = 0;
		foreach(Renderer r in renderers)
		{
			// Seeding from the first renderer keeps the default zero-size box at the origin out of
			// the result.
			if(i == 0) bounds = r.bounds;
			bounds.Encapsulate(r.bounds);
			++i;
		}

		// Without renderers, use a box at the object's position, sized by its world scale.
		if(i == 0)
		{
			bounds.center = _trans.position;
			bounds.size = _trans.lossyScale;
		}

		return bounds;
	}
}
