/*
 * Pulls a rigidbody so that a point fixed relative to its center of mass follows a target
 * transform. When the socket is set, the direction from the center of mass to the socket is stored
 * in body-local space, along with the distance. Each physics step, FixedUpdate rebuilds that point
 * from the body's current rotation and gets a force toward the socket from positionController. It
 * can subtract a damping term, then applies the result as an impulse at that point. onAwake must
 * run before anything else, because every method reads _trans.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class BallSocketJoint : GARRETRAMonoBehaviour {
	#region Variables
	[SerializeField]
	Transform socketTransform;
	/// <summary>
	/// Stored as a unit vector in local space, so the attach point turns with the body; the length
	/// lives in _socketDistance.
	/// </summary>
	Vector3 _relSocketDir;
	float _socketDistance;

	protected Transform _trans;

	Vector3 _oldSocketPos;
	protected Rigidbody _rb;
	
	[FormerlySerializedAs("controller")]
	public PositionController positionController = new PositionController(1.0f, 0.5f, 0.05f);

	Vector3 _relCOM = Vector.Zero;
	[Range(0.0f, 1.0f)]
	public float damping = 0.0f;
	#endregion

	#region BallSocketJoint Interface
	public Vector3 getCenterOfMass() {
		return _trans.position + _trans.TransformDirection(_relCOM);
	}
	
	public virtual void setSocketTransform(Transform s) {
		if(s == null)
			return;
		socketTransform = s;
		// getCenterOfMass uses _relCOM, which stays zero until onStart, so a call made earlier
		// measures from the transform's origin instead.
		_relSocketDir = _trans.InverseTransformDirection((socketTransform.position - getCenterOfMass()).normalized);
		_socketDistance = (socketTransform.position - getCenterOfMass()).magnitude;

		// Seeding the previous position makes the first damped step see zero socket velocity
		// instead of a jump from a stale position.
		_oldSocketPos = socketTransform.position;
	}

	/// <summary>
	/// Call after teleporting the socket: a 1-unit jump at a fixedDeltaTime of 0.02 would otherwise
	/// read as 50 units/s of socket velocity.
	/// </summary>
	public void resetVelocity () {
		if(socketTransform) {
			_oldSocketPos = socketTransform.position;
		}
	}
	
	public Transform getSocketTransform () { return socketTransform; }
	#endregion
	#region unity lifecycle
	protected override void onAwake() {
		base.onAwake();
		_trans = this.transform;
		_rb = this.GetComponent<Rigidbody>();
	}
	
	protected override void onStart() {
		base.onStart();
		if(_rb != null)
			_relCOM = _trans.InverseTransformDirection(_rb.worldCenterOfMass - _trans.position);
		else
			_relCOM = Vector.Zero;
		
		setSocketTransform(socketTransform);
	}
	protected virtual void FixedUpdate () {
		if(socketTransform == null) return;
		
		Vector3 centerOfMass =  getCenterOfMass();
		Vector3 socketPos = centerOfMass + _trans.TransformDirection(_relSocketDir) * _socketDistance;
		Vector3 targetPos = socketTransform.position;

		Vector3 force = positionController.apply(socketPos, targetPos, Time.fixedDeltaTime);
		
		if(damping > 0.0f) {
			// Finite-difference socket velocity; _oldSocketPos is refreshed only inside this
			// branch.
			Vector3 socketVelocity =  (targetPos - _oldSocketPos) / Time.fixedDeltaTime;
			_oldSocketPos = targetPos;
			Vector3 vDiff = _rb.velocity - socketVelocity;
			force -= damping * vDiff;
		}

		// ForceMode.Impulse applies the value as a change in momentum, not as a force scaled by
		// the step time.
		_rb.AddForceAtPosition(force, socketPos, ForceMode.Impulse);
	}
	
	#endregion
}
