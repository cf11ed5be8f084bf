using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class StreetSystem : GARRETRASingleton<StreetSystem> {
    private List<Street> _streets = new List<Street>();

    #region providing streets

    public StreetNode getClosestStreetNode(Vector3 pos, bool includeInaccessible = false) {
        StreetNode closeNode = new StreetNode();
        // minDist carries across streets, so each street only beats the running best. The result
        // stays -1/-1 if every street is skipped.
        float minDist = -1.0f;

        for(int i = 0; i < _streets.Count; ++i) {
            if(!includeInaccessible && !_streets[i].isAccessible())
                continue;

            int node = _streets[i].getClosestNode(pos, ref minDist);

            if(node != -1) {
                closeNode.nodeID = node;
                // streetID is the index in _streets, which is also what getStreetID returns.
                closeNode.streetID = i;
            }
        }
        return closeNode;
    }

    /// <summary>
    /// Calls getClosestStreetNode() and returns the streetID part of the return value.
    /// </summary>
    public Street getClosestStreet(Vector3 pos, bool includeInaccessible = false) {
        StreetNode closeStreetNode = getClosestStreetNode(pos, includeInaccessible);
        // Always true, since a node object is always returned. An ID of -1 still yields null
        // through getStreet.
        if(closeStreetNode != null)
            return getStreet(closeStreetNode.streetID);
        return null;
    }

    /// <summary>
    /// Returns street with the given ID. Returns null if invalid ID. (ID == streetID)
    /// </summary>
    public Street getStreet(int id) {
        return id < 0 || id >= _streets.Count ? null : _streets[id];
    }

    /// <summary>
    /// Returns the nodeposition for node i on the i-th street in the street-list(!).
    /// </summary>
    public Vector3 getStreetNode(int id, int i) {
        // id must be a valid list index, while node i is clamped by Street.
        return _streets[id].getNode(i);
    }

    public Vector3 getStreetNode(StreetNode node) {
        return getStreetNode(node.streetID, node.nodeID);
    }

    public Vector3 getStreetNodeTangent(int id, int i) {
        return _streets[id].getNodeTangent(i);
    }

    public Vector3 getStreetNodeTangent(StreetNode node) {
        return this.getStreetNodeTangent(node.streetID, node.nodeID);
    }

    /// <summary>
    /// computes and returns the StreetID of the given street, -1 if given street is not a street.
    /// </summary>
    public int getStreetID(Street s) {
        return _streets.IndexOf(s);
    }

    public ReadOnlyCollection<Street> getAllStreets() {
        return _streets.AsReadOnly();
    }
    #endregion
    protected override void onStart() {
        scanForRoads();
    }
    /// <summary>
    /// Scans the loaded scenes for GSDRoad components and tags them as streets. Stores all streets in a list.
    /// </summary>
    public void scanForRoads() {
        // IDs are list positions, so a rescan can renumber streets while Street keeps its cached
        // ID.
        _streets.Clear();

        GSDRoad[] roads = GameObject.FindObjectsOfType<GSDRoad>();

        foreach(var street in roads) {
            Street st = street.GetComponent<Street>();
            if(st == null) {
                // Every road becomes a street, adding the component where it is missing.
                st = street.gameObject.AddComponent<Street>();
            }
            _streets.Add(st);
        }
    }

    /// <summary>
    /// Appends to nodes without clearing it. Distances are compared squared to avoid square roots.
    /// </summary>
    public void getAllStreetNodesWithinRange(Vector3 pos, float range, ref List<SpawnNode> nodes, bool excludeFirstAndLastNodes) {
        float rangeSqr = range * range;
        for(int i = 0; i < _streets.Count; i++) {
            for(int j = 0; j < _streets[i].getNodeCount(); j++) {
                if(excludeFirstAndLastNodes && (j == 0 || j == _streets[i].getNodeCount() - 1)) {
                    continue;
                }
                if((this.getStreetNode(i, j) - pos).sqrMagnitude < rangeSqr) {
                    nodes.Add(new SpawnNode { streetID = i, nodeID = j });
                }
            }
        }
    }
}
