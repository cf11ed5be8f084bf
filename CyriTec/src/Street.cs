using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Wraps a road spline and its lane layout. Runs in edit mode too, so init happens in the editor.
/// </summary>
[ExecuteInEditMode]
public class Street : GARRETRAMonoBehaviour {
    #region public members
    public float lateralLaneOffset = 0.0f;
    public bool oneWay = false;
    #endregion 

    #region private
    private GSDSplineC _spline = null;

    /// <summary>
    /// Stays -1 and 0 if no GSDRoad is found in the parents.
    /// </summary>
    private float _width = -1.0f;
    private int _laneCount = 0;

    private int _streetID = -1;
    #endregion

    public bool forwardOneWay = true;

    #region serialized variables
    [SerializeField]
    private float speedLimit = 50.0f;

    [SerializeField]
    private bool generateParkingCarsForOneWay = true;

    [SerializeField]
    private bool accessible = true;
    #endregion

    #region getters
    /// <summary>
    /// Returns the cityID of this street or -1 if the StreetSystem did not load up already.
    /// </summary>
    public int ID {
        get {
            // Cached once non-negative; the name suffix is added only in play mode.
            if(_streetID < 0) {
                if(GARRETRASingleton<StreetSystem>.inst != null) {
                    _streetID = GARRETRASingleton<StreetSystem>.inst.getStreetID(this);
                    if(Application.isPlaying)
                        this.name += " ID " + _streetID;
                } else {
                    Debug.LogWarning("Cannot determine streetID while the StreetSystem is not initialized.", this);
                }
            }

            return _streetID;
        }
    }

    public int getClosestNode(Vector3 pos) {
        float tempDist = -1.0f;
        return getClosestNode(pos, ref tempDist);
    }

    /// <summary>
    /// Returns the id of the closest node in this street. Optionally provides the distance to that node.
    /// </summary>
    public int getClosestNode(Vector3 pos, ref float distance) {
        int node = -1;
        for(int i = 0; i < _spline.mNodes.Count; ++i) {
            float nodeDist = Vector3.Distance(pos, _spline.mNodes[i].pos);
            // distance is both input and output. A negative value means unbounded; otherwise only
            // strictly closer nodes win. Returns -1 if none do, which lets StreetSystem search
            // across streets.
            if(nodeDist < distance || distance < 0.0f) {
                distance = nodeDist;
                node = i;
            }
        }
        return node;
    }

    /// <summary>
    /// Clamps the node into the valid range.
    /// </summary>
    public int clampNode(int i) {
        return Mathf.Clamp(i, 0, _spline.mNodes.Count - 1);
    }

    public Vector3 getNode(int i) {
        return _spline.mNodes[clampNode(i)].pos;
    }

    public Vector3 getNodeTangent(int i) {
        i = clampNode(i);
        // The last node's stored tangent is not used; the spline is sampled there instead.
        if(i < _spline.mNodes.Count - 1)
            return _spline.mNodes[i].tangent.normalized;
        else
            return sampleTangent(_spline.mNodes[i].tDist);
    }

    public float getNodeDistance(int i) {
        return _spline.mNodes[clampNode(i)].tDist;
    }

    public int getNodeCount() {
        return _spline.mNodes.Count;
    }

    public Vector3 samplePosition(float distance) {
        // Sampled 0.001 before the distance and clamped to the spline ends.
        return _spline.GetSplineValue(getNormalizedCoord(distance, -0.001f));
    }

    public Vector3 sampleLanePosition(float distance, int lane, out Vector3 tangent) {
        Vector3 pos = samplePosition(distance);
        tangent = sampleTangent(distance);
        return pos + getLaneOffset(lane) * calcBitangent(tangent);
    }

    public float getSidewalkHeight() {
        return GetComponent<GSDRoad>().opt_sideWalkHeight;
    }

    public float getSpeedLimitKMH() {
        return speedLimit;
    }

    /// <summary>
    /// converts speedLimit from kmh into m\sec and adds a tolerance of 5 km/h 
    /// </summary>
    public float getSpeedLimitPlusTolerance() {
        // For example, 50 km/h gives 55 / 3.6 ≈ 15.28 m/s.
        return (speedLimit + 5) / 3.6f;
    }

    public int getStreetInfoFromPos(Vector3 pos, float onStreetDistance, float onStreetForwardFactor, out float lateralStreetPos, out float laneOffset) {
        Vector3 sampledTangent = this.sampleTangent(onStreetDistance);
        Vector3 sampledBiTangent = this.calcBitangent(sampledTangent);

        lateralStreetPos = Vector3.Dot(pos - this.samplePosition(onStreetDistance), sampledBiTangent);
        int currLane = getLaneFromLateralPos(lateralStreetPos);
        if(currLane < 0) {
            laneOffset = 0.0f;
        } else {
            laneOffset = lateralStreetPos - getLaneOffset(currLane);
            // Flipped so that the offset is relative to the travel direction.
            laneOffset = laneOffset * onStreetForwardFactor;
        }
        return currLane;
    }

    /// <summary>
    /// Returns a normalized tangent of the spline at distance.
    /// </summary>
    public Vector3 sampleTangent(float distance) {
        return _spline.GetSplineValue(getNormalizedCoord(distance, -0.001f), true).normalized;
    }

    public Vector3 calcBitangent(Vector3 tangent) {
        // Horizontal and to the right of the tangent, so a tangent along +z gives +x.
        return Vector3.Cross(Vector.Up, tangent).normalized;
    }

    public float getNormalizedCoord(float distance, float offset = 0.0f) {
        // Distance is capped at the spline length. For example, 50 on a 200 spline gives 0.25.
        float t = (Mathf.Min(distance, _spline.distance) + offset) / _spline.distance;
        return Mathf.Clamp01(t);
    }

    /// <summary>
    /// Projects the position onto the spline and returns the distance traveled on the spline..
    /// </summary>
    public float projOntoSpline(Vector3 pos, int closeNode) {
        // Find the other node
        int otherNode = findNextNode(pos, closeNode);

        // Early out
        if(otherNode == closeNode) {
            return _spline.mNodes[closeNode].tDist;
        }

        // Now project our position onto that line
        Vector3 v = Vector3.Normalize(getNode(otherNode) - getNode(closeNode));

        // Projects onto the straight segment between the nodes and maps it back to spline
        // distance. For example, tDist 10 and 30 with nodes 12 apart and a projection of 3 give t
        // 0.25, so 15.
        float t = Mathf.Clamp01(Vector3.Dot(v, pos - getNode(closeNode)) / Vector3.Distance(getNode(otherNode), getNode(closeNode)));
        return Mathf.Lerp(_spline.mNodes[closeNode].tDist, _spline.mNodes[otherNode].tDist, t);
    }

    /// <summary>
    /// Returns the next node of this street in travel direction (which can be negativ). The return node is clamped and therefore may be closeNode. 
    /// </summary>
    public int findNextNode(Vector3 pos, int closeNode) {
        //Normalize pos into Node-Space
        pos -= getNode(closeNode);
        int otherNode = clampNode(closeNode + 1);
        int laggingNode = clampNode(closeNode - 1);

        float oppOnL = Vector3.Dot(Vector3.Normalize(getNode(otherNode) - getNode(closeNode)), pos);
        float lagOnL = Vector3.Dot(Vector3.Normalize(getNode(laggingNode) - getNode(closeNode)), pos);
        // Picks the neighbour the position lies toward. If both or neither apply, the one with the
        // larger projection wins.
        if(oppOnL >= 0.0f && lagOnL < 0.0f) {
            return otherNode;
        }
        if(oppOnL < 0.0f && lagOnL >= 0.0f) {
            return laggingNode;
        }
        return (oppOnL > lagOnL) ? otherNode : laggingNode;
    }
    #endregion

    public float getLength() {
        // Length is the last node's tDist, so at least one node is required.
        return _spline.mNodes[_spline.mNodes.Count - 1].tDist;
    }

    public float getWidth() {
        return _width;
    }

    public float getLaneWidth() {
        return _width / getLaneCount() - 2.0f * HelperFunctions.abs(lateralLaneOffset);
    }

    /// <summary>
    /// Returns the number of lanes of this street.
    /// </summary>
    public int getLaneCount() {
        return _laneCount;
    }

    /// <summary>
    /// Retruns the offset of lane to the center of the street.
    /// </summary>
    public float getLaneOffset(int lane) {
        // For example, 2 lanes of total width 7 give lane 0 at -1.75 and lane 1 at +1.75, before
        // lateralLaneOffset.
        return (((float)lane + 0.5f) / (float)_laneCount - 0.5f) * _width + lateralLaneOffset;
    }

    /// <summary>
    /// Returns -1 if this street is not occupied anymore.
    /// </summary>
    public int getLaneFromLateralPos(float lateralStreetPos) {
        //remove lateralLaneOffset and normalize pos to [-0.5, 0.5]
        float normPos = ((lateralStreetPos - lateralLaneOffset) / _width + 0.5f) * _laneCount - 0.5f;
        //is pos still in street?
        if(normPos < -0.5f || normPos > (float)_laneCount - 0.5f)
            return -1;

        //round
        return Mathf.RoundToInt(normPos);
    }

    public int getRightMostLane(float forwardfactor) {
        return forwardfactor >= 0.0f ? getLaneCount() - 1 : 0;
    }

    public int getLeftMostLane(float forwardfactor) {
        if(isOneWay()) {
            if(getOneWayForwardFactor() >= 0.0f)
                return forwardfactor >= 0.0f ? 0 : -1;
            else
                return forwardfactor < 0.0f ? _laneCount - 1 : -1;
        } else {
            // Two-way: forward uses the upper half, from left n/2 up to n-1, and backward runs
            // from n/2-1 down to 0. For example, with 4 lanes forward is 2..3 and backward is
            // 1..0. One-way returns -1 for the closed direction.
            return forwardfactor >= 0.0f ? (_laneCount / 2) : Mathf.Max(_laneCount / 2 - 1, 0);
        }
    }

    /// <summary>
    /// Returns all lanes for the given direction. Equals null if this street is closed in this direction. 
    /// </summary>
    public List<int> getAllLanesInDir(float forwadFactor) {
        if(_laneCount == 0)
            return null;

        if(isOneWay() && (getOneWayForwardFactor() * forwadFactor) < 0.0f) {
            return null;
        }

        int left = getLeftMostLane(forwadFactor);
        if(left < 0) {
            Debug.LogWarning("Something went wrong when trying to get all lanes for this street!", gameObject);
            return null;
        }
        int right = getRightMostLane(forwadFactor);

        List<int> result = new List<int>();

        if(left != right) {
            // Steps one lane at a time toward right, in either direction.
            for(int i = left; i != right; i += Mathf.Clamp(right - left, -1, 1)) {
                result.Add(i);
            }
        }
        result.Add(right);

        return result;
    }

    public int getRandomLaneInDirection(float forwardfactor) {
        // Rounding a lerp gives the end lanes half the share of inner ones. For example, lanes
        // 0..2 come out 25%, 50% and 25%.
        return Mathf.RoundToInt(Mathf.Lerp((float)getLeftMostLane(forwardfactor), (float)getRightMostLane(forwardfactor), UnityEngine.Random.value));
    }

    /// <summary>
    /// Return the id of the min and max lane, in the given direction, by reference.
    /// </summary>
    public void getMinMaxLane(float forwardfactor, out int min, out int max) {
        int left = getLeftMostLane(forwardfactor);
        int right = getRightMostLane(forwardfactor);
        min = Mathf.Min(left, right);
        max = Mathf.Max(left, right);
    }

    /// <summary>
    /// The same as the other getMinMaxLane, but with the return value packed into a pair(first = min, second = max)
    /// </summary>
    public Pair<int, int> getMinMaxLane(float forwardfactor) {
        Pair<int, int> pair = new Pair<int, int>();
        getMinMaxLane(forwardfactor, out pair.first, out pair.second);
        return pair;
    }

    public bool isOneWay() {
        // Single-lane roads are always one-way.
        return _laneCount == 1 || oneWay;
    }

    public float getOneWayForwardFactor() {
        // Two-way streets always report +1.
        return isOneWay() ? (forwardOneWay ? 1.0f : -1.0f) : 1.0f;
    }

    private bool isSameDir(float forwardFactorA, float forwardFactorB) {
        return (forwardFactorA * forwardFactorB) >= 0;
    }

    public bool isAccessible() {
        return accessible;
    }
    #region awakeStartEnable

    protected override void onAwake() {
        init();
    }

    protected override void onStart() {
        // Roads with zero or one lane are promoted to one-way before parked cars are added.
        if(oneWay == false && _laneCount <= 1) {
            this.oneWay = true;
        }

        if(oneWay && generateParkingCarsForOneWay && Application.isPlaying) {
            this.gameObject.AddComponent<ParkingCarOneWay>();
        }
    }
    #endregion

    private void init() {
        this._spline = GetComponentInChildren<GSDSplineC>();
        GSDRoad road = GetComponentInParent<GSDRoad>();
        if(road) {
            // Width is the lane count multiplied by the lane width.
            this._width = road.opt_Lanes * road.opt_LaneWidth;
            this._laneCount = road.opt_Lanes;
        } else {
            Debug.LogError(name + ": No road component could be found in parent hierarchy!", this.gameObject);
        }
    }
}
