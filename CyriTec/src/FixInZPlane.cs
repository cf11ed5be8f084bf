/*
 * Restricts the Rigidbody to the XY plane by freezing Z movement and X/Y rotation, replacing any
 * other constraints.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class FixInZPlane : GARRETRAMonoBehaviour
{
	protected override void onAwake()
	{
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
	}
}
