/*
 * Route line piece for the turn through an intersection. draw finds the StreetInfo entries of the
 * entry and exit streets among the intersection's connected streets. It builds a cubic Hermite
 * curve between their connection points and feeds sampled points to the route. Points with t below
 * startDistance are skipped. It logs an error and draws nothing if the intersection is null or
 * either street is not connected.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIIntersection : UIBasicRouteLine {
    private const float TANGET_FACTOR = 50;

	readonly Intersection intersection;
	readonly float startDistance;
	readonly Street fromStreet;
	readonly Street toStreet;

    public UIIntersection(
		UIRoute route,
		Intersection intersection,
		float startDistance,
		Street fromStreet,
		Street toStreet) : base(route) {

		this.intersection = intersection;
		this.fromStreet = fromStreet;
		this.toStreet = toStreet;
		this.startDistance = startDistance;
    }

    public override void draw(List<Vector2> curRouetPoints, ref bool curPointsAreInRange) {
		if (!isVisible()) {
			return;
		}

		Intersection.StreetInfo fromInfo = null;
		Intersection.StreetInfo toInfo = null;

		if (intersection == null) {
			Debug.LogError("Intersection is null!! This is the bug that makes all routes disappear!");
			return;
		}
		
		// If a street appears more than once in the list, the last match wins.
		foreach (Intersection.StreetInfo info in intersection.connectedStreets) {
			if (info.street == fromStreet) {
				fromInfo = info;
			}
			if (info.street == toStreet) {
				toInfo = info;
			}
		}

		if (fromInfo == null || toInfo == null) {
			Debug.LogError(string.Format("At least one of the intersection streets seems not to be in the list of connected Streets! (from {0} to {1} : {2} to {3})", fromStreet, toStreet, fromInfo, toInfo));
			return;
		}

		Vector3 start = fromInfo.connectionStartPos;
		// Both connection directions are negated and scaled by TANGET_FACTOR to serve as the curve
		// tangents.
		Vector3 entry_dir = -fromInfo.connectionStartDir;
		Vector3 end = toInfo.connectionStartPos;
		Vector3 exit_dir = -toInfo.connectionStartDir;
		
		int segmentCount = 10;
		// t runs from 0 to 1 in steps of 0.1, giving 11 samples. With a startDistance of 0.35,
		// only t from 0.4 to 1.0 are drawn, which is 7 points.
		for (int i = 0; i <= segmentCount; i++) {
			float t = i * (1.0f / segmentCount);
			if (t < startDistance) {
				continue;
			}
			Vector3 r = PathInterpolator.cubicHermiteSpline(start, entry_dir * TANGET_FACTOR, end, exit_dir * TANGET_FACTOR, t);
			// The world x and z become the map's 2D x and y, and height is dropped.
			Vector2 curPoint = new Vector2(r.x, r.z);
			route.processRouetPoint(curPoint, curRouetPoints, ref curPointsAreInRange);
		}
    }

    protected override string getLineName() {
		return intersection.name;
    }
}
