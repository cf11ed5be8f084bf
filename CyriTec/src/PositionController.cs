using UnityEngine;

/// <summary> PID controller on positions, the Vector3 sibling of PIDController. </summary>
[System.Serializable]
public class PositionController : BasePIDController
{
	private Vector3 _lastError = Vector3.zero;
	private Vector3 _integral = Vector3.zero;

	public PositionController(float pp, float ii, float dd) : base(pp, ii, dd)
	{
	}

	/// <summary>
	/// Returns p*error + i*integral + d*derivative for error = target - curr. The first call uses a
	/// previous error of 0.
	/// </summary>
	public Vector3 apply(Vector3 curr, Vector3 target, float dt)
	{
		Vector3 error = target - curr;
		_integral += dt * error;
		Vector3 deriv = (error - _lastError) / dt;
		_lastError = error;

		return this.p * error + _integral * this.i + deriv * this.d;
	}
}
