/*
 * Rear section of an articulated bus: every physics step it copies the owning bus's kinematic
 * state to its own body, and it can toggle a nav mesh obstacle found among its children.
 */
using UnityEngine;

public class BendyBusRear : GARRETRAMonoBehaviour {

	private Bus _bus;
	private Rigidbody _rb;
    private NavMeshObstacle _nmo;

    public void setOwningBus(Bus b) {
		_bus = b;
	}

	public Bus getOwningBus() {
		return _bus;
	}
	
    protected override void onAwake() {
        base.onAwake();
        _rb = GetComponent<Rigidbody> ();
    }

    protected override void onStart() {
        base.onStart();
        WheelCollider[] wheelColliders = GetComponentsInChildren<WheelCollider>();
        for(int i = 0; i < wheelColliders.Length; i++) {
            wheelColliders[i].motorTorque = 0.00001f;
        }
    }

	/// <summary>
	/// setOwningBus must be called before the first physics step, because this reads the owning bus
	/// without a null check.
	/// </summary>
	protected void FixedUpdate () {
		_rb.isKinematic = _bus.isKinematic();
	}

    public void activateNMO(bool activate) {
        if (_nmo == null) {
            _nmo = GetComponentInChildren<NavMeshObstacle>();
            if (_nmo == null) {
                return;
            }
        }
        _nmo.enabled = activate;
    }
}
