/*
 * Frame-rate-independent smoothing of a value toward a target, with the state kept in a Value<T>
 * passed by ref. If that reference is null, the first call creates it starting from default(T).
 * exponential closes a fixed fraction of the gap in each 1/50 s step and carries forward any
 * leftover fraction of a step. linear moves at constant speed from the value held when the target
 * last changed, reaching the target after duration seconds. Each holder reads Time.time, or
 * Time.unscaledTime if it was built for that.
 */
using UnityEngine;

public static class Smoother
{
	/// <summary>
	/// Exponential smoothing advances in whole steps of 1/50 s, so the result does not depend on
	/// the frame rate.
	/// </summary>
	private const float defaultFilterFrequency = 50f;

	/// <summary>
	/// Creates the Value-Wrapper, only creates the variable if the variable == null
	/// </summary>
	private static void factoryCreation<T> (ref Value<T> variable, T currVal = default(T))
	{
		// A fresh holder starts at default(T), for example 0 or Vector3.zero, so the first
		// smoothed value moves away from there.
		if (variable == null)
			variable = new Value<T> (currVal);

	}

	public static float exponential (ref Value<float> variable, float target, float s)
	{
		s = exponentialHelper (ref variable, target, s);

		// The helper returns the share of the old value to keep. For example, with s = 0.1 and
		// 0.06 s elapsed there are 3 steps, keeping 0.9^3 = 0.729 of the old value and adding
		// 0.271 of the target.
		variable.curr = s * (float)variable + target * (1 - s);

		return variable;
	}

	public static Vector3 exponential (ref Value<Vector3> variable, Vector3 target, float s)
	{
		s = exponentialHelper (ref variable, target, s);

		variable.curr = s * (Vector3)variable + target * (1 - s);

		return variable;
	}

	public static Vector2 exponential (ref Value<Vector2> variable, Vector2 target, float s)
	{
		s = exponentialHelper (ref variable, target, s);

		variable.curr = s * (Vector2)variable + target * (1 - s);

		return variable;
	}
	
	public static Quaternion exponential (ref Value<Quaternion> variable, Quaternion target, float s)
	{
		s = exponentialHelper (ref variable, target, s);

		// The kept share becomes a Slerp factor: 1 - s is how far to turn toward the target.
		variable.curr = Quaternion.Slerp (variable, target, 1 - s);

		return variable;
	}

	private static float exponentialHelper<T> (ref Value<T> variable, T target, float s)
	{
		factoryCreation (ref variable);

		variable.lastTargetValue = target;

		// Counts the whole 1/50 s steps since the last update. For example, 0.05 s elapsed gives
		// floor(2.5) = 2 steps.
		int steps = Mathf.FloorToInt (((variable.usesUnscaledTime () ? Time.unscaledTime : Time.time) - variable.lastUpdateTime) * defaultFilterFrequency);
        

		// lastUpdateTime moves ahead only by the whole steps used, 2/50 = 0.04 s in the example
		// above. The remaining 0.01 s carries over to the next call.
		if (steps > 0) {
			s = 1 - s;
			s = Mathf.Pow (s, steps);
			variable.lastUpdateTime += steps / defaultFilterFrequency;
		} else {
			// Less than one step has elapsed, so the value is kept unchanged.
			s = 1;
		}

		return s;
	}

	public static float linear (ref Value<float> variable, float to, float duration, bool skipZeroStep = false)
	{
		factoryCreation<float> (ref variable);

		float time = (variable.usesUnscaledTime () ? Time.unscaledTime : Time.time);
		// A new target restarts the ramp. timestamp marks its start, and lastTargetValue detects
		// the next change.
		if (variable.lastTargetValue != to) {
			variable.timestamp = time;

			// Without skipZeroStep, the call that changes the target makes no progress. With it,
			// the time since the previous call already counts toward the new ramp.
			if(skipZeroStep == false)
				variable.lastUpdateTime = time;

			variable.lastTargetValue = to;
		}

		if (duration > 0) {
			var s = Mathf.Clamp01 ((variable.lastUpdateTime - variable.timestamp) / duration);
			// Progress s comes from the stored times, and the start value is recovered from curr =
			// from(1-s) + to·s. For example, ramping 0 to 10 over 2 s with curr = 5 at s = 0.5
			// gives from = (5-5)/0.5 = 0. Another 0.5 s then gives s = 0.75 and curr = 7.5.
			float from = s != 1 ? (variable.curr - s * to) / (1 - s) : variable.curr;

			// Adds the time elapsed since the previous call to the progress, capped at 1 so the
			// value stops exactly on the target.
			s = Mathf.Clamp01 (s + (time - variable.lastUpdateTime) / duration);
			variable.curr = from * (1 - s) + to * s;
		} else
			variable.curr = to;

		// Always updated, so the next call's progress is measured from this call.
		variable.lastUpdateTime = time;

		return variable;
	}

	public static Vector3 linear (ref Value<Vector3> variable, Vector3 to, float duration)
	{
		factoryCreation (ref variable);

		float time = (variable.usesUnscaledTime () ? Time.unscaledTime : Time.time);
		if (variable.lastTargetValue != to) {
			variable.timestamp = time;

			variable.lastUpdateTime = time;
			variable.lastTargetValue = to;
		}

		if (duration > 0) {
			var s = Mathf.Clamp01 ((variable.lastUpdateTime - variable.timestamp) / duration);
			var from = s != 1 ? (variable.curr - s * to) / (1 - s) : variable.curr;

			s = Mathf.Clamp01 (s + (time - variable.lastUpdateTime) / duration);
			variable.curr = from * (1 - s) + to * s;
		} else
			variable.curr = to;

		variable.lastUpdateTime = time;

		return variable;
	}

	/// <summary>
	/// Holds the smoother state. curr is the output; lastUpdateTime and timestamp are times on the
	/// clock the holder uses; lastTargetValue lets the smoother detect a target change.
	/// </summary>
	public class Value<T>
	{
		public T curr;
		public float lastUpdateTime;
		public float timestamp;
		public T lastTargetValue;
		private bool useUnscaledTime;

		public Value (T start, bool useUnscaledTime = false)
		{
			setValue (start);
			this.useUnscaledTime = useUnscaledTime;
		}

		public void setValue (T val)
		{
			curr = val;
			timestamp = lastUpdateTime = (useUnscaledTime ? Time.unscaledTime : Time.time);
		}

		public bool usesUnscaledTime ()
		{
			return useUnscaledTime;
		}

		/// <summary>
		/// Lets a holder be used directly as its value. A null holder reads as default(T).
		/// </summary>
		public static implicit operator T (Value<T> v)
		{
			return v != null ? v.curr : default(T);
		}
	}
}
