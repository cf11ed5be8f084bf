/*
 * Moves a Transform between two stored local poses by a factor from 0 to 1, optionally smoothing
 * that factor over time. Both poses are copied when the object is built, so later changes to the
 * source Transforms are not seen. sample blends position linearly and rotation along either the
 * shorter or the longer arc. smoothSampleAndApply passes the requested factor through Smoother,
 * linear or exponential, and applies the pose it gets back.
 */
using UnityEngine;

public class TransformInterpolator
{
	/// <summary>
	/// Reads local position and rotation, so the interpolated result is meant to be applied in the
	/// same parent space.
	/// </summary>
	public TransformInterpolator (Transform min, Transform max)
	{
		_minPos = new Pair<Vector3, Quaternion> (min.localPosition, min.localRotation);
		_maxPos = new Pair<Vector3, Quaternion> (max.localPosition, max.localRotation);
	}

	public TransformInterpolator (Vector3 minPos, Quaternion minRot, Vector3 maxPos, Quaternion maxRot)
	{
		_minPos = new Pair<Vector3, Quaternion> (minPos, minRot);
		_maxPos = new Pair<Vector3, Quaternion> (maxPos, maxRot);
	}

	protected Pair<Vector3, Quaternion> _minPos;
	protected Pair<Vector3, Quaternion> _maxPos;
	/// <summary>
	/// Smoothing state for the factor. It starts at 0, the min pose.
	/// </summary>
	protected Smoother.Value<float> _interpolationValue = new Smoother.Value<float> (0);

	private bool _longWaySlerp;

	public void setLongWaySlerp (bool enable)
	{
		_longWaySlerp = enable;
	}

	public bool isLongWaySlerpEnabled ()
	{
		return _longWaySlerp;
	}

	private bool _linear = true;
	private bool _linearQuickStart;

	public void setLinearInterpolation (bool linear)
	{
		_linear = linear;
	}

	public bool usesLinearInterpolation ()
	{
		return _linear;
	}

	public void setLinearQuickStart (bool quick)
	{
		_linearQuickStart = quick;
	}

	public void sample (float interpolationFactor, out Vector3 pos, out Quaternion rot)
	{
		pos = Vector3.Lerp (_minPos.first, _maxPos.first, interpolationFactor);
		// Shorter arc by default. In the longer-arc branch the turn is flipped to the far side: a
		// relative turn of 90° becomes -270°, so at factor 0.5 the rotation is -135° about the
		// same axis.
		if (!_longWaySlerp)
			rot = Quaternion.Slerp (_minPos.second, _maxPos.second, interpolationFactor);
		else {
			float angle;
			Vector3 axis;
			(Quaternion.Inverse (_minPos.second) * _maxPos.second).ToAngleAxis (out angle, out axis);

			// Takes the rotation from the start to the end pose and turns through it the other way
			// round, going beyond 180° about the same axis.
			if (angle <= 180)
				angle -= 360;

			rot = _minPos.second * Quaternion.AngleAxis (angle * Mathf.Clamp01 (interpolationFactor), axis);
		}
	}

	public void sampleAndApply (float interpolationFactor, Transform target)
	{
		// A null target is ignored silently, and no pose is computed.
		if (target == null) {
			return;
		}

		Vector3 pos;
		Quaternion rot;
		sample (interpolationFactor, out pos, out rot);

		target.localPosition = pos;
		target.localRotation = rot;
	}

	public float smoothSampleAndApply (float targetInterpolationFactor, Transform target, float smoothDuration)
	{
		float usedInterpolationFactor = 0;
		if (_linear) {
			// In linear mode smoothDuration is the ramp time in seconds.
			usedInterpolationFactor = Smoother.linear (ref _interpolationValue, targetInterpolationFactor, smoothDuration, _linearQuickStart);
		} else {
			// In exponential mode the same argument is the fraction of the gap closed in each 1/50
			// s step, not a time.
			usedInterpolationFactor = Smoother.exponential (ref _interpolationValue, targetInterpolationFactor, smoothDuration);
		}
		sampleAndApply (usedInterpolationFactor, target);

		// Returns the smoothed factor that was actually applied, which can lag behind the
		// requested one.
		return usedInterpolationFactor;
	}
}
