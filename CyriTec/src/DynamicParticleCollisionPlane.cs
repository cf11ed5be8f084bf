/*
 * Every updateInterval seconds, snaps this plane onto the first collisionLayer surface within
 * maxDistance along its own negative up axis, or maxDistance down when the raycast misses.
 */
using UnityEngine;

/// <summary>
/// upper particle collision plane for dynamic raytracing
/// </summary>
public class DynamicParticleCollisionPlane : GARRETRAMonoBehaviour {
	public LayerMask	collisionLayer;
	public float		maxDistance = 30;
	public float		updateInterval = 0.1f;

	private Vector3		_startPos;
	private bool		_init;
	private Transform	_trans;

	protected override void onAwake() {
		_trans = transform;
		// Only the first awake stores the start position; later awakes restore it.
		if(!_init) {
			_init = true;
			_startPos = _trans.localPosition;
		} else {
			_trans.localPosition = _startPos;
		}
	}

	protected override void onEnable() {
		InvokeRepeating(slowUpdate, 0, updateInterval);
	}

	private void slowUpdate() {
		// Resetting first makes each cast start from the original spot, not from the last hit
		// point.
		_trans.localPosition = _startPos;
		RaycastHit	h;

		// collision-plane wird am Zielpunkt installiert
		if(Physics.Raycast(_trans.position, -_trans.up, out h, maxDistance, collisionLayer)) {
			_trans.position = h.point;
		}
		else {
			_trans.position += -_trans.up * maxDistance;
		}
	}
}
