using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives the collisions that CollisionRegisterSystem reports (from start on, while enabled).
/// A collision at minImpactSpeed or faster fires every event of getEventInfoList, by index.
/// </summary>
public abstract class CollisionTriggerSystemBase : GARRETRAMonoBehaviour
{
	public float minImpactSpeed = 1f;

	protected abstract List<CollisionEventInfo> getEventInfoList();

	protected abstract void onCollisionEvent(int index, Collider thisCollider, Collision coll);

	protected override void onStart()
	{
		if (CollisionRegisterSystem.inst)
			CollisionRegisterSystem.inst.registerCollisionCallback(onCollision);
	}

	protected override void onDestroy()
	{
		if (CollisionRegisterSystem.inst)
			CollisionRegisterSystem.inst.unregisterCollisionCallback(onCollision);
	}

	void onCollision(Collider thisCollider, Collision coll)
	{
		if (!isActiveAndEnabled || coll.relativeVelocity.magnitude < minImpactSpeed)
			return;
		int count = getEventInfoList().Count;
		for (int i = 0; i < count; i++)
			onCollisionEvent(i, thisCollider, coll);
	}
}
