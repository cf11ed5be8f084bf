using UnityEngine;

[AddComponentMenu("selrolix-studios/Effects/Motion around axis")]
public class MotionAroundAxis : GARRETRAMonoBehaviour {
	public Vector3	axis	= Vector.Up;
	public float	radius	= 1.0f;		// initial radius
	public float	angle	= 0.0f;		// initial angle
	public float	rotationSpeed	= 1.0f;	// in radian

	private Transform	_trans;
	private Vector3		_axisX;		// joker vector (perpendicular to axis and Z)
	private Vector3		_axisZ;
	private Vector3		_center;

	protected override void onAwake() {
		// _axisX is perpendicular to axis and Right; if axis is parallel to Right the cross
		// product is zero, so Up is used instead.
		_axisX = Vector3.Cross(axis, Vector.Right);
		if(_axisX == Vector.Zero) {
			_axisX = Vector.Up;
		}
		_axisX.Normalize();
		axis.Normalize();
		_axisZ = Vector3.Normalize(Vector3.Cross(_axisX, axis));
		_trans = transform;
		_center = transform.position;

		updatePos();
	}

	private void Update() {
		angle += Time.deltaTime * rotationSpeed;
		// Wrapping keeps angle below one full turn in magnitude.
		angle %= Mathf.PI * 2;

		updatePos();
	}

	private void updatePos() {
		_trans.position = _center + (Mathf.Cos(angle) * _axisX + Mathf.Sin(angle) * _axisZ) * radius;
	}
}
