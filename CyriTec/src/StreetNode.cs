/*
 * Refers to a node by the street's index in StreetSystem's list and the node's spline index.
 * Position and tangent are fetched from StreetSystem on every call, and -1 ids mean that no node
 * was found.
 */
using UnityEngine;

public class StreetNode {
    public int streetID;
    public int nodeID;

    public StreetNode() {
        streetID = -1;
        nodeID = -1;
    }

    public StreetNode(int s, int n) {
        streetID = s;
        nodeID = n;
    }

    public Vector3 getPosition() {
        return GARRETRASingleton<StreetSystem>.inst.getStreetNode(this);
    }

    public Vector3 getTangent() {
        return GARRETRASingleton<StreetSystem>.inst.getStreetNodeTangent(this);
    }
    
}
