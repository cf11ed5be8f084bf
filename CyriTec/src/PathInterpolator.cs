/*
 * Interpolates along timed path points with cubic Hermite segments whose tangents are central
 * differences over time. getPosition and getForwardVector take the time elapsed since point k,
 * turn it into a 0–1 fraction of the segment to k+1, and scale the per-second tangents by the
 * segment duration before evaluating the curve. The first and last points get zero tangents.
 * Nearly coincident neighbours fall back to straight Lerp or Slerp. iterateBicubicSplineBySegment
 * samples one Hermite curve into consecutive point pairs for a callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class PathInterpolator 
{
	/// <summary>
	/// Returns a difference quotient between points a and b, per unit of time offset.
	/// </summary>
	public delegate Vector3 TangentCalculator<T>(IList<T> pathPoints, int a, int b);

	public static Vector3 getCatmullRomTangent<T>(int k, IList<T> pathPoints, TangentCalculator<T> calcTangent) where T : IPathPoint
	{
		// Endpoints have no neighbour on one side, so their tangent is zero.
		if (k > 0 && k < pathPoints.Count - 1) {
			// Central difference across k; positions (0,0,0) at 0 s and (4,0,0) at 2 s give a
			// tangent of (2,0,0) per second.
			return calcTangent(pathPoints, k+1, k-1);
		} else {
			return Vector.Zero;
		}
	}

	public static Vector3 calcPositionTangent<T>(IList<T> pathPoints, int a, int b) where T : IPathPoint {
		T pa = pathPoints[a];
		return (pa.getPosition() - pathPoints[b].getPosition()) / (pathPoints[a].getTimeOffset() - pathPoints[b].getTimeOffset());
	}

	public static Vector3 calcForwardTangent<T>(IList<T> pathPoints, int a, int b) where T : IPathPoint {
		T pa = pathPoints[a];
		return (pa.getForwardVector() - pathPoints[b].getForwardVector()) / (pathPoints[a].getTimeOffset() - pathPoints[b].getTimeOffset());
	}

	public static Vector3 cubicHermiteSpline(Vector3 p0, Vector3 m0, Vector3 p1, Vector3 m1, float t, out Vector3 tangent) {
		tangent = cubicHermiteSplineTangent(p0, m0, p1, m1, t);
		return cubicHermiteSpline(p0, m0, p1, m1, t);
	}

	public static Vector3 cubicHermiteSpline(Vector3 p0, Vector3 m0, Vector3 p1, Vector3 m1, float t) {
		float tPow2 = t * t;
		float tPow3 = tPow2 * t;
		
		// Hermite basis: t = 0 returns p0, t = 1 returns p1, and m0, m1 set the slopes at those
		// ends.
		return (2 * tPow3 - 3 * tPow2 + 1) * p0
			+ (tPow3 - 2 * tPow2 + t) * m0
				+ (-2 * tPow3 + 3 * tPow2) * p1
				+ (tPow3 - tPow2) * m1;
	}

	public static Vector3 cubicHermiteSplineTangent(Vector3 p0, Vector3 m0, Vector3 p1, Vector3 m1, float t) {
		float tPow2 = t * t;

		// Derivative of the basis above with respect to t.
		return (6 * tPow2 - 6 * t) * p0 
				+ (3 * tPow2 - 4 * t + 1) * m0 
				+ (-6 * tPow2 + 6 * t) * p1 
				+ (3 * tPow2 - 2 * t) * m1;	
	}


	public static Vector3 getForwardVector<T>(float t, int k, IList<T> pathPoints) where T : IPathPoint
	{
		// Requires k + 1 to be a valid index.
		float timeslot = pathPoints[k + 1].getTimeOffset() - pathPoints[k].getTimeOffset();

		if (timeslot <= 0f) {
			// A zero or negative duration returns the segment's end directly, avoiding the
			// division below.
			return pathPoints[k + 1].getForwardVector();
		}

		// For a segment from 2 s to 4 s, an elapsed t of 1 becomes 0.5.
		t = Mathf.Clamp01(t / timeslot);

		// Scaling by the duration converts per-second tangents into the 0–1 parameter units the
		// Hermite basis expects.
		Vector3 tangent = getCatmullRomTangent<T>(k, pathPoints, calcForwardTangent) * timeslot;
		Vector3 nextTangent = getCatmullRomTangent<T>(k + 1, pathPoints, calcForwardTangent) * timeslot;

		if (k > 0 && k < pathPoints.Count - 1) {
			// Only for interior segments: when the two positions are within squared distance
			// 0.001, the spline is skipped and the direction is Slerped.
			if ((pathPoints[k].getPosition() - pathPoints[k + 1].getPosition()).sqrMagnitude < 0.001f) {
				return Vector3.Slerp(pathPoints[k].getForwardVector(), pathPoints[k + 1].getForwardVector(), t);
			}
		}

		// A Hermite blend of unit vectors is not unit length, so the result is normalized.
		return cubicHermiteSpline(pathPoints[k].getForwardVector(), tangent, pathPoints[k + 1].getForwardVector(), nextTangent, t).normalized;
	}

	public static Vector3 getPosition<T>(float t, int k, IList<T> pathPoints) where T : IPathPoint
	{
		float timeslot = pathPoints[k + 1].getTimeOffset() - pathPoints[k].getTimeOffset();

		if (timeslot <= 0f) {
			return pathPoints[k + 1].getPosition();
		}

		t = Mathf.Clamp01(t / timeslot);

		Vector3 tangent = getCatmullRomTangent<T>(k, pathPoints, calcPositionTangent) * timeslot;
		Vector3 nextTangent = getCatmullRomTangent<T>(k + 1, pathPoints, calcPositionTangent) * timeslot;

		if (k > 0 && k < pathPoints.Count - 1) {
			if ((pathPoints[k].getPosition() - pathPoints[k + 1].getPosition()).sqrMagnitude < 0.001f) {
				return Vector3.Lerp(pathPoints[k].getPosition(), pathPoints[k + 1].getPosition(), t);
			}
		}

		return cubicHermiteSpline(pathPoints[k].getPosition(), tangent, pathPoints[k + 1].getPosition(), nextTangent, t);
	}

	public static Vector3 getPosition01<T>(float t, int k, IList<T> pathPoints) where T : IPathPoint
	{
		float timeslot = pathPoints[k + 1].getTimeOffset() - pathPoints[k].getTimeOffset();
		
		// Here t is already a segment fraction, and there is no guard for a zero duration.
		t = Mathf.Clamp01(t);

		Vector3 tangent = getCatmullRomTangent<T>(k, pathPoints, calcPositionTangent) * timeslot;
		Vector3 nextTangent = getCatmullRomTangent<T>(k + 1, pathPoints, calcPositionTangent) * timeslot;

		return cubicHermiteSpline(pathPoints[k].getPosition(), tangent, pathPoints[k + 1].getPosition(), nextTangent, t);
	}

	/// <summary>
	/// The segments per meter are always clamped to at least 3 segments, since e.g. curvature calculations will fail
	/// with too few segments.
	/// </summary>
	public static void iterateBicubicSplineBySegment(Vector3 from, Vector3 fromTangent, Vector3 to, Vector3 toTangent, System.Action<Vector3, Vector3> actionPerSegment, float segmentsPerMeter = 2f) {
		// Distance 2.3 at 2 per metre gives ceil(4.6) = 5 points; distance 0.5 gives 1, raised to
		// the minimum of 3.
		int segments = Mathf.Max(3, Mathf.CeilToInt(segmentsPerMeter * Vector3.Distance(from, to)));
		Vector3 lastPos = from;
		// Starting at 1 hands each callback the previous and current point, so 5 points yield 4
		// pieces at t = 0.25, 0.5, 0.75 and 1.
		for (int i = 1; i < segments; i++) {
			var t = Mathf.Clamp01((float) i / (segments - 1));
			Vector3 pos = cubicHermiteSpline(from, fromTangent, to, toTangent, t);
			actionPerSegment(lastPos, pos);
			lastPos = pos;
		}
	}
}
