/*
 * Draws a rope with a LineRenderer from this transform to an end point, which is a Transform when
 * set and a fixed position otherwise, bowed sideways along a half-ellipse profile. updateRope
 * writes segments+1 points and can set the material's main-texture x scale from the traced length.
 * With updateRopeAtRuntime set, onEnable schedules checkUpdate at each fixed timestep, and it
 * rebuilds only when either end has moved since the last build.
 */
using UnityEngine;

[AddComponentMenu("selrolix-studios/Utility/Rope Renderer")]
[RequireComponent(typeof(LineRenderer))]
public class RopeRenderer : GARRETRAMonoBehaviour {
	public int segments = 1;
	
	public Vector3 endPointPosition;
	public Transform endPoint;
	public float curvature;
	
	public bool autoAdjustTextureScale = true;
	public bool updateRopeAtRuntime;
	public float texScalePerMeter = 1.0f;

	LineRenderer _line;
	Transform _trans;
	Material _mat;
	
	Vector3 _lastEndPoint = Vector.Zero;
	Vector3 _lastStartPoint = Vector.Zero;
	
	public Vector3 getEndPoint(){
		return (endPoint != null) ? endPoint.position : endPointPosition;
	}

	protected override void onEnable (){
		updateRope();
		if (updateRopeAtRuntime){
			InvokeRepeating(checkUpdate, Time.fixedDeltaTime, Time.fixedDeltaTime);
		}
	}
	
	void checkUpdate(){
		if (_lastEndPoint != getEndPoint() || _lastStartPoint != _trans.position){
			updateRope();
		}
	}
	
	public void updateRope () {
		Vector3 endP = getEndPoint();
	
		if (!_line)
			_line = GetComponent<LineRenderer> ();
		if (!_mat)
			_mat = _line.sharedMaterial;

		_trans = transform;
		float distanceHalf = (_trans.position - endP).magnitude * 0.5f;

		Vector3 n = (_trans.position - endP).normalized;
		// The bow direction is this object's up vector with its component along the rope removed,
		// so the rope bends perpendicular to its own line.
		n = Vector3.Normalize(_trans.up - Vector3.Dot(_trans.up, n) * n);
		_line.SetVertexCount (segments + 1);
		Vector3 insertP = Vector.Zero;
		float textureCoverage = 0.0f;
		for (int k = 0; k <= segments; k ++) {
			float lengthScale = ((float)k / segments);

			// let length scale vary from -1 to 1 (not linear)
			Vector3 p = Vector3.Lerp(_trans.position, endP, lengthScale);
			lengthScale = 2.0f * lengthScale - 1.0f;
			
			// Height follows sqrt(1 - t²) for t from -1 to 1, which is zero at both ends and
			// curvature times half the length at the middle; for example, with 2 segments t is -1,
			// 0, 1, so only the middle point is raised.
			float height = curvature * Mathf.Sqrt (1.00f - lengthScale * lengthScale) * distanceHalf;
			p += height * n;
			_line.SetPosition(k, p);
			
			if (k > 0)
				textureCoverage += Vector3.Distance(p, insertP);
			insertP = p;
		}
		
		if (autoAdjustTextureScale){
			// Set Tex Scale
			Vector2 scale = _mat.GetTextureScale("_MainTex");
			scale.x = texScalePerMeter * textureCoverage;
			_mat.SetTextureScale("_MainTex", scale);
		}
		
		_lastEndPoint = endP;
		_lastStartPoint = _trans.position;
	}
}
