/*
 * Gains p, i and d live in the base class; PIDController tracks scalar error and
 * OrientationController tracks rotation error as a vector. Each apply call returns p times the
 * error, plus i times the error accumulated over dt, plus d times the change in error divided by
 * dt. Because the integral and last error persist between calls, reset should be called before
 * reusing a controller for a new target.
 */
using UnityEngine;

[System.Serializable]
public class BasePIDController
{

	public float p = 0f;
	public float i = 0f;
	public float d = 0f;

	public BasePIDController(float pp, float ii, float dd)
	{
		this.p = pp;
		this.i = ii;
		this.d = dd;
	}

	public void setPIDFactors(float pp, float ii, float dd)
	{
		this.p = pp;
		this.i = ii;
		this.d = dd;
	}


	public void setPIDFactors(BasePIDController other)
	{
		setPIDFactors(other.p, other.i, other.d);
	}
}

[System.Serializable]
/// <summary> A generic PID controller </summary>
public class PIDController : BasePIDController
{
	// internal values
	private float _lastError = 0f;
	private float _integral = 0f;

	private float _maxIntegralLength = 5f;

	/// <summary>
	/// Copies the running integral and last error as well as the gains.
	/// </summary>
	public PIDController(PIDController copy) : base(copy.p, copy.i, copy.d)
	{
		this._lastError = copy._lastError;
		this._integral = copy._integral;
		this._maxIntegralLength = copy._maxIntegralLength;
	}

	public PIDController(float pp, float ii, float dd) : base(pp, ii, dd)
	{
	}

	public PIDController(float pp, float ii, float dd, float maxIntegral) : base(pp, ii, dd)
	{
		_maxIntegralLength = maxIntegral;
	}

	public void reset()
	{
		_lastError = 0;
		_integral = 0;
	}

	public float apply(float curr, float should, float dt)
	{
		float error = should - curr;
		return apply(error, dt);
	}

	public float apply(float error, float dt)
	{
		_integral += dt * error;
		// Capped only from above; with cap 5, an integral of 4.8 plus 0.1 s times error 3 gives
		// 5.1 and is held at 5.
		_integral = Mathf.Min(_integral, _maxIntegralLength);
		float deriv = (error - _lastError) / dt;
		_lastError = error;

		return this.p * error + _integral * this.i + deriv * this.d;
	}
}

[System.Serializable]
public class OrientationController : BasePIDController
{

	private Vector3 _lastError = new Vector3(0, 0, 0);
	private Vector3 _integral = new Vector3(0, 0, 0);


	public OrientationController(float pp, float ii, float dd) : base(pp, ii, dd)
	{
		
	}
	public void reset()
	{
		_lastError = new Vector3(0, 0, 0);
		_integral = new Vector3(0, 0, 0);
	}

	public Vector3 apply(Quaternion currRot, Quaternion shouldRot, float dt)
	{
		// Rotation still needed to turn the current orientation into the target one.
		Quaternion q = shouldRot * HelperFunctions.conjugateQuaternion(currRot);

		float angle = 0;
		Vector3 axi = Vector.Zero;

		q.ToAngleAxis(out angle, out axi);
		angle = Mathf.Deg2Rad * angle;
		// Wraps the angle into the range up to ±π so correction takes the shorter way; 270 degrees
		// becomes 4.71 rad, then −1.57.
		angle = Mathf.Repeat(angle, 2f * Mathf.PI);
		if (angle > Mathf.PI) {
			angle = angle - 2f * Mathf.PI;
		} else if (angle < -1f * Mathf.PI) {
			angle = angle + 2f * Mathf.PI;
		}

		// Error is an angular velocity: the axis scaled by the angle still to turn, divided by the
		// timestep.
		Vector3 error = axi * angle / dt;
		// With no rotation the axis carries no meaning, so the error is forced to zero.
		if (angle == 0f) {
			error = Vector.Zero;
		}

		_integral += dt * error;
		Vector3 deriv = (error - _lastError) / dt;
		_lastError = error;

		return this.p * error + _integral * this.i + deriv * this.d;
	}

}
