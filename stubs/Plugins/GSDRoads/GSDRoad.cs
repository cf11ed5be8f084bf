// Stand-in for the GSD Road & Traffic tool (GSDRoad, GSDSplineC, GSDSplineN): road settings and
// spline nodes are kept; GetSplineValue follows the straight segments between the nodes.
using System.Collections.Generic;
using UnityEngine;

public class GSDRoad : MonoBehaviour {
	public int opt_Lanes = 2;
	public float opt_LaneWidth = 5f;
	public float opt_sideWalkHeight;
}

public class GSDSplineN : MonoBehaviour {
	public Vector3 pos;
	public Vector3 tangent;
	public float tDist;
}

public class GSDSplineC : MonoBehaviour {
	public List<GSDSplineN> mNodes = new List<GSDSplineN>();
	public float distance;

	public Vector3 GetSplineValue(float t, bool tangent = false) {
		if (mNodes.Count == 0) return Vector3.zero;
		float d = Mathf.Clamp01(t) * distance;
		int i = 0;
		while (i < mNodes.Count - 2 && mNodes[i + 1].tDist < d) i++;
		if (mNodes.Count == 1) return tangent ? mNodes[0].tangent : mNodes[0].pos;
		GSDSplineN a = mNodes[i], b = mNodes[i + 1];
		if (tangent) return b.pos - a.pos;
		float span = b.tDist - a.tDist;
		return Vector3.Lerp(a.pos, b.pos, span > 0f ? Mathf.Clamp01((d - a.tDist) / span) : 0f);
	}
}
