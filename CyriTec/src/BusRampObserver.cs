/*
 * Animates a bus ramp as a lever and hands it to physics once it is fully out. onStart gives the
 * lever a Rigidbody, a BoxCollider if it lacks one, and the named layer. Each frame the ramp state
 * chooses between a hinge joint that holds the lever at maxPos and animated motion whose sampled
 * value goes back to the bus.
 */
using UnityEngine;

public class BusRampObserver : ObserverLever {
	private Bus _bus;

	[SerializeField]
	private float posI;

	[SerializeField]
	private float rotI;

	[Header("Physics Settings")]
	[SerializeField]
	private float rbMass=50.0f;
	[SerializeField]
	private float rbDrag=20.0f;
	[SerializeField]
	private float rbAngular=20.0f;
	[SerializeField]
	private string physicsLayer="Wheels";

	[Header("Hinge Settings")]
	[SerializeField]
	private float posP=20.0f;
	[SerializeField]
	private float posD=0.01f;
	[SerializeField]
	private float rotP=5.0f;
	[SerializeField]
	private float rotD=0.01f;

	Rigidbody leverRB;
	GARRETRA.HingeJoint garretraHinge;

	protected override void onStart() {
		base.onStart();
		_bus=GetComponentInParent<Bus>();

		leverRB=lever.GetComponent<Rigidbody>();
		if (leverRB==null) {
			leverRB=lever.gameObject.AddComponent<Rigidbody>();
		}
		leverRB.mass=rbMass;
		leverRB.angularDrag=rbDrag;
		leverRB.drag=rbAngular;
		leverRB.interpolation=RigidbodyInterpolation.Interpolate;
		leverRB.collisionDetectionMode=CollisionDetectionMode.ContinuousDynamic;

		if (lever.GetComponent<BoxCollider>()==null) {
			lever.gameObject.AddComponent<BoxCollider>();
		}
		lever.gameObject.layer=LayerMask.NameToLayer(physicsLayer);

		// The body stays kinematic until Update sees the ramp fully extended, so physics cannot
		// push the lever while it is being animated.
		leverRB.isKinematic=true;
	}
	
	private void Update() {
		if (leverRB!=null && _bus!=null) {
			leverRB.isKinematic=!_bus.isRampFullyExtended();
		}

		if (_bus==null) {
			return;
		}

		if (_bus.getRampShouldExtend() && _bus.isRampFullyExtended()) {
			// The hinge is created once and kept while the ramp stays requested and extended. It
			// is anchored at maxPos and uses the serialized position and rotation gains.
			if (garretraHinge==null) {
				garretraHinge=lever.gameObject.AddComponent<GARRETRA.HingeJoint>();
				garretraHinge.setAnchorAxisTransform(maxPos);
				garretraHinge.positionController.p=posP;
				garretraHinge.positionController.i=posI;
				garretraHinge.positionController.d=posD;
				garretraHinge.rotationController.p=rotP;
				garretraHinge.rotationController.i=rotI;
				garretraHinge.rotationController.d=rotD;
			}
		} else {
			if (garretraHinge!=null) {
				Destroy(garretraHinge);
			}

			// On each frame without the hinge, the value returned by updateLever is passed to the
			// bus as its current ramp state.
			_bus.setCurrRampState(updateLever(_bus.getRampShouldExtend()?1.0f:0.0f,2.0f));
		}
	}
}
