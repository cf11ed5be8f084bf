/*
 * Builds a graph with one node per intersection and edges for the streets between intersections,
 * then routes from street to street with SimpleAstar over that graph. onStart runs two passes over
 * all intersections: first it creates the nodes, then it links each node to the intersections its
 * streets lead to, skipping dead ends and one-way streets in the forbidden direction. The calcPath
 * overloads deal with an unknown travel direction by trying both factors, +1 and -1, and keeping
 * the shorter result, and all of them end in the overload that takes four arguments. That overload
 * marks the start and target streets unusable on the nodes concerned, runs A*, and restores those
 * nodes with resetModifiedNeighbors before returning. The node graph and the candidate buffers are
 * shared between calls.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The NavigationGPS is used to connect streets without junctions.
/// It calculates a grath of streets in an intersection graph with A* and only uses endpoints of the
/// streets as nodes.
/// 
/// Use "calcPath" with an AgentPathfinding component.
/// 
/// Limitations:
///   No Vehicle/Pedestrian distinction is being made
///   No detail region distinction
/// 
/// Known bugs:
///   Duplicate streets may not be found
/// </summary>

public class NavigationGPS : GARRETRASingleton<NavigationGPS>
{
    /// <summary>
    /// One step of a route: a street plus the direction factor it is travelled with. The overloads
    /// here pass 1 or -1, or a factor read from an intersection.
    /// </summary>
    public class Node
    {
        public Street street;
        public float forwardFactor;

        public Node()
        {
        }

        public Node(Street s, float forward)
        {
            street = s;
            forwardFactor = forward;
        }
    }


    /// <summary>
    /// A* node for one intersection. streetToNeighbors maps each neighbour reachable from here to
    /// every street that leads to it. A neighbour is offered only while at least one of its
    /// connections is usable.
    /// </summary>
    public class IntersectionNode : ISimpleAstarNode
    {
        public class Connection
        {
            public Street street;
            /// <summary>
            /// Cleared by reduceNeighborSet for the length of a query and set again by
            /// resetModifiedNeighbors.
            /// </summary>
            public bool usable = true;
        };

        public Intersection intersection;

        public Dictionary<IntersectionNode, List<Connection>> streetToNeighbors = new Dictionary<IntersectionNode, List<Connection>>();

        /// <summary>
        /// Cached neighbour list. getNeighbors returns this same list object, not a copy.
        /// </summary>
        private List<ISimpleAstarNode> _tmpNeightborSet = new List<ISimpleAstarNode>(8);

        public IList<ISimpleAstarNode> getNeighbors()
        {
            return convert(streetToNeighbors);
        }

        private IList<ISimpleAstarNode> convert(Dictionary<IntersectionNode, List<Connection>> dic)
        {
            // The cache is rebuilt only when its size differs from the number of dictionary
            // entries, and the usability changes below empty it. While some neighbour is filtered
            // out the sizes keep differing, so the list is rebuilt on every call.
            if (dic.Count != _tmpNeightborSet.Count)
            {
                _tmpNeightborSet.Clear();

                foreach (KeyValuePair<IntersectionNode, List<Connection>> entry in dic)
                {
                    if (HelperFunctions.Contains(entry.Value, x => x.usable))
                        _tmpNeightborSet.Add(entry.Key);
                }
            }

            return _tmpNeightborSet;
        }

        public void resetModifiedNeighbors()
        {
            _tmpNeightborSet.Clear();

            foreach (KeyValuePair<IntersectionNode, List<Connection>> entry in streetToNeighbors)
            {
                for (int i = 0; i < entry.Value.Count; ++i)
                    entry.Value[i].usable = true;
            }
        }

        /// <summary>
        /// Marks every connection that uses removeStreet, towards any neighbour, as unusable, so A*
        /// cannot leave this node along that street. A null street changes nothing.
        /// </summary>
        public void reduceNeighborSet(Street removeStreet)
        {
            if (removeStreet == null)
                return;

            foreach (KeyValuePair<IntersectionNode, List<Connection>> entry in streetToNeighbors)
            {
                for (int i = 0; i < entry.Value.Count; ++i)
                {
                    if (entry.Value[i].street == removeStreet)
                        entry.Value[i].usable = false;
                }
            }
            _tmpNeightborSet.Clear();
        }

        /// <summary>
        /// A neighbour without a street costs float.MaxValue, which A* treats as effectively
        /// unreachable.
        /// </summary>
        public float getDistanceToNeighbor(ISimpleAstarNode other)
        {
            Street st = getShortestStreetToNeighbor(other);

            return (st == null) ? float.MaxValue : st.getLength();
        }

        /// <summary>
        /// Picks the shortest usable street to the neighbour, and the earliest one on equal
        /// lengths. Example: usable streets of length 40 and 30 plus an unusable one of length 25
        /// give the street of length 30.
        /// </summary>
        public Street getShortestStreetToNeighbor(ISimpleAstarNode other)
        {
            IntersectionNode o = other as IntersectionNode;

            List<Connection> streetList;

            if (streetToNeighbors.TryGetValue(o, out streetList))
            {
                int shortestIndex = -1;
                for (int i = 0; i < streetList.Count; ++i)
                {
                    if (streetList[i].usable)
                    {
                        if (shortestIndex < 0 || streetList[shortestIndex].street.getLength() > streetList[i].street.getLength())
                            shortestIndex = i;
                    }
                }
                return streetList[shortestIndex].street;
            }
            Debug.LogError("This should never happen! Queried neighbor does not exist!");
            return null;
        }

        /// <summary>
        /// ONLY CALL IN RARE CASES!!!!!!
        /// </summary>
        public float getOutgoingForwardFactor(Street street)
        {
            // Searches the intersection's connected streets linearly for this street and returns
            // the direction factor for leaving the intersection along it.
            return intersection.connectedStreets.Find(x => x.street == street).outgoingForwardFactor;
        }

        public Vector3 getPosition()
        {
            return intersection.getPosition();
        }
    };

    //dictionary mapping intersections to nodes
    Dictionary<Intersection, IntersectionNode> _intersectionNodes = new Dictionary<Intersection, IntersectionNode>();


    //buffers
    List<Node> _tmpBuffer0 = new List<Node>(128);
    /// <summary>
    /// Buffers 0 and 1 take the +1 and -1 candidate routes of the overloads that know one
    /// direction. Buffers 2 and 3 take those of the overload that knows neither, because it calls
    /// the one-direction overload and would otherwise have its candidates overwritten.
    /// </summary>
    List<Node> _tmpBuffer1 = new List<Node>(128);
    List<Node> _tmpBuffer2 = new List<Node>(128);
    List<Node> _tmpBuffer3 = new List<Node>(128);


    protected override void onEnable()
    {
        InvokeRepeating(slowUpdate, 1.0f);
    }

    /// <summary>
    /// All nodes are created before any edge is added, so the second pass can look up the node of
    /// every neighbouring intersection.
    /// </summary>
    protected override void onStart()
    {
        IList<Intersection> iIntersections = Intersection.getAllIntersections();

        foreach (Intersection intersection in iIntersections)
        {
            if (intersection == null)
                continue;

            IntersectionNode newNode = new IntersectionNode()
            {
                intersection = intersection
            };

            _intersectionNodes[intersection] = newNode;
        }

        foreach (Intersection intersection in iIntersections)
        {
            if (intersection == null)
                continue;

            IntersectionNode curNode = _intersectionNodes[intersection];
            
            foreach (Intersection.StreetInfo streetInfo in intersection.connectedStreets)
            {
                // An edge is added along a one-way street only when leaving in the street's
                // allowed forward factor.
                if (streetInfo.street.isOneWay() && streetInfo.street.getOneWayForwardFactor() != streetInfo.outgoingForwardFactor)
                {
                    //skip oneway streets for non allowed directions
                    continue;
                }

                // The intersection at the far end of the street when it is left in the outgoing
                // direction.
                Intersection newIntersection = Intersection.getAttachedIntersection(streetInfo.street, streetInfo.outgoingForwardFactor);

                if (newIntersection == null)
                {
                    //dead-end street
                    continue;
                }

                IntersectionNode newNode = _intersectionNodes[newIntersection];

                if (newNode == null)
                {
                    Debug.LogError("While creating the NavigationGPS intersection graph a node is not registered that should have been! " + newIntersection, gameObject);
                    continue;
                }
                
                List<IntersectionNode.Connection> cons = null;

                // Parallel streets between the same two intersections share one list.
                // getShortestStreetToNeighbor later chooses among them.
                if (!curNode.streetToNeighbors.TryGetValue(newNode, out cons))
                {
                    curNode.streetToNeighbors[newNode] = cons = new List<IntersectionNode.Connection>(2);
                }

                cons.Add(new IntersectionNode.Connection()
                {
                    street = streetInfo.street
                });
            }
        }
    }

    private void slowUpdate()
    {

    }

    /// <summary>
    /// Copies the shorter successful candidate into path. Ties go to the plus candidate, and a
    /// single success wins outright. If neither succeeded, path is cleared, length is 0 and the
    /// result is false. Example: plus 120, minus 90, both found, gives the minus route and 90.
    /// </summary>
    private bool returnShorterPath(bool resPlus, float lengthPlus, List<Node> pathPlus, bool resMinus, float lengthMinus, List<Node> pathMinus, out float length, List<Node> path)
    {
        if (resPlus)
        {
            if (!resMinus || lengthPlus <= lengthMinus)
            {
                length = lengthPlus;
                path.Clear();
                path.AddRange(pathPlus);
                return true;
            }
        }
        if (resMinus)
        {
            length = lengthMinus;
            path.Clear();
            path.AddRange(pathMinus);
            return true;
        }
        length = 0.0f;
        path.Clear();
        return false;
    }

    /// <summary>
    /// Both directions are unknown. A one-way target is tried only in its allowed direction.
    /// Otherwise both target directions are tried, and each of those also tries both start
    /// directions unless the start street is one-way, so up to four A* searches run.
    /// </summary>
    public bool calcPath(Street from, Street to, ref List<Node> path, out float length)
    {
        if (from == null || to == null)
        {
            Debug.LogError(string.Format("Path from {0} to {1} cannot be calculated, one or both streets was null!", from, to), gameObject);
            length = -1.0f;
            return false;
        }

        if (to.isOneWay())
        {
            return calcPath(from, to, to.getOneWayForwardFactor(), ref path, out length);
        }

        float v0, v1;
        bool f0 = calcPath(from, to, 1.0f, ref _tmpBuffer2, out v0);
        bool f1 = calcPath(from, to, -1.0f, ref _tmpBuffer3, out v1);

        return returnShorterPath(f0, v0, _tmpBuffer2, f1, v1, _tmpBuffer3, out length, path);
    }

    public bool calcPath(Street from, float fromDir, Street to, ref List<Node> path, out float length)
    {
        if (from == null || to == null)
        {
            Debug.LogError(string.Format("Path from {0} to {1} cannot be calculated, one for the streets was null!", from, to), gameObject);
            length = -1.0f;
            return false;
        }

        if (to.isOneWay())
        {
            if (fromDir == 0.0f)
                return calcPath(from, to, to.getOneWayForwardFactor(), ref path, out length);
            // The target direction is fixed by the one-way street, and the call goes straight to
            // the core overload.
            return calcPath(from, fromDir, to, to.getOneWayForwardFactor(), path, out length, true, true);
        }

        // A start direction of 0 means unknown and is handed to the overload that tries both.
        if (fromDir == 0.0f)
        {
            return calcPath(from, to, ref path, out length);
        }

        float v0, v1;
        // outputErrors is false because a failure in one of the two tried directions is expected
        // and should not log.
        bool f0 = calcPath(from, fromDir, to, 1.0f, _tmpBuffer0, out v0, false);
        bool f1 = calcPath(from, fromDir, to, -1.0f, _tmpBuffer1, out v1, false);

        return returnShorterPath(f0, v0, _tmpBuffer0, f1, v1, _tmpBuffer1, out length, path);
    }

    public bool calcPath(Street from, Street to, float toDir, ref List<Node> path, out float length)
    {
        if (from == null || to == null)
        {
            Debug.LogError(string.Format("Path from {0} to {1} cannot be calculated, one for the streets was null!", from, to), gameObject);
            length = -1.0f;
            return false;
        }

        // A one-way start fixes the start direction, so only one search is needed.
        if (from.isOneWay())
        {
            return calcPath(from, from.getOneWayForwardFactor(), to, toDir, path, out length, true, true);
        }

        float v0, v1;
        bool f0 = calcPath(from, 1.0f, to, toDir, _tmpBuffer0, out v0, false);
        bool f1 = calcPath(from, -1.0f, to, toDir, _tmpBuffer1, out v1, false);

        return returnShorterPath(f0, v0, _tmpBuffer0, f1, v1, _tmpBuffer1, out length, path);
    }

    public bool calcPath(Street from, float fromDir, Street to, float toDir, List<Node> path, out float length, bool outputErrors = true, bool allowConnectionLoopSearch = true)
    {
        if (from == null || to == null)
        {
            Debug.LogError(string.Format("Path from {0} to {1} cannot be calculated, one of the streets was null!", from, to), gameObject);
            length = -1.0f;
            return false;
        }

        length = 0.0f;
        path.Clear();

        // The route starts at the intersection reached by driving along from in fromDir.
        Intersection startIntersection = Intersection.getAttachedIntersection(from, fromDir);
        if (startIntersection == null)
        {
            if (outputErrors)
                Debug.LogError("The passed start street has no attached intersection at the end in the drive direction " + fromDir, gameObject);
            return false;
        }

        // -toDir gives the intersection where travel along to in toDir begins, which is where the
        // route must arrive.
        Intersection endIntersection = Intersection.getAttachedIntersection(to, -toDir);
        if (endIntersection == null)
        {
            if (outputErrors)
                Debug.LogError("The passed end street has no attached intersection coming from the drive direction " + toDir, gameObject);
            return false;
        }


        IntersectionNode startNode = _intersectionNodes[startIntersection];
        IntersectionNode endNode = _intersectionNodes[endIntersection];

        if (startNode == null || endNode == null)
        {
            if (outputErrors)
                Debug.LogError("Unexpected error! The provided intersections have not been registerd! This function may only be used AFTER Start().", gameObject);
            return false;
        }

        // Edges are stored per node, so these marks block specific moves. At the start node the
        // route cannot turn back onto from. At the end node it cannot leave along to. At the far
        // end of to (endRemoved) it cannot reach the end node by driving along to backwards. After
        // this point each return first restores the nodes it changed.
        startNode.reduceNeighborSet(from);
        endNode.reduceNeighborSet(to);

        Intersection endRemoved = Intersection.getAttachedIntersection(to, toDir);

        IntersectionNode endRemovedNode = null;
        if (endRemoved != null)
            _intersectionNodes.TryGetValue(endRemoved, out endRemovedNode);

        if (endRemovedNode != null)
            endRemovedNode.reduceNeighborSet(to);

        using (GARRETRA.TempList<ISimpleAstarNode> tmpNodePath = GARRETRA.TempList<ISimpleAstarNode>.acquire())
        using (GARRETRA.TempList<ISimpleAstarNode> tmpNodePath2 = GARRETRA.TempList<ISimpleAstarNode>.acquire())
        using (GARRETRA.TempList<Node> tmpPath = GARRETRA.TempList<Node>.acquire())
        {
            bool foundPath = SimpleAstar.calcPath(startNode, endNode, euclideanHeuristic, tmpNodePath, out length);

            // Start and target are the same street in opposite directions, a U-turn. Both ends
            // then map to the same node, so A* finds an empty route and the loop search below
            // forces a detour.
            bool doAdditionalPathCalc = from == to && fromDir * toDir < 0.0f;

            if (!foundPath || doAdditionalPathCalc)
            {
                if (allowConnectionLoopSearch)
                {
                    if (endRemovedNode != null)
                        endRemovedNode.resetModifiedNeighbors();
                    // With the target-side marks lifted, the search is run again so that the route
                    // to the end node may use the target street.
                    endNode.resetModifiedNeighbors();

                    foundPath = SimpleAstar.calcPath(startNode, endNode, euclideanHeuristic, tmpNodePath, out length);

                    if (!foundPath)
                    {
                        startNode.resetModifiedNeighbors();
                        return false;
                    }

                    tmpNodePath2.Clear();
                    tmpNodePath2.AddRange(tmpNodePath);

                    foundPath = false;

                    Pair<Street, float> bestNStreet = new Pair<Street, float>(null, 0.0f);
                    float subLength;

                    // Tries leaving the end node by each neighbour's shortest street, except
                    // towards the far end of the target, and routing back to the target with loop
                    // search turned off, so this cannot recurse further. The shortest candidate is
                    // kept.
                    foreach (KeyValuePair<IntersectionNode, List<IntersectionNode.Connection>> neighbor in endNode.streetToNeighbors)
                    {
                        if (neighbor.Key == endRemovedNode)
                            continue;

                        Street st = endNode.getShortestStreetToNeighbor(neighbor.Key);
                        if (st == null)
                            continue;

                        if (calcPath(st, endNode.getOutgoingForwardFactor(st), to, toDir, tmpPath, out subLength, true, false))
                        {
                            if (bestNStreet.first == null || bestNStreet.second > subLength)
                            {
                                bestNStreet.first = st;
                                bestNStreet.second = subLength;
                            }
                            foundPath = true;
                        }
                    }

                    if (foundPath)
                    {
                        // The best candidate is computed again because tmpPath holds whichever
                        // candidate ran last.
                        calcPath(bestNStreet.first, endNode.getOutgoingForwardFactor(bestNStreet.first), to, toDir, tmpPath, out subLength, true, true);
                        // Example: 200 to the end node, a street of length 50 out, and 80 back add
                        // up to 330. The street left on is added separately because the sub-route
                        // is measured from its far end.
                        length += subLength + bestNStreet.first.getLength();
                    }
                    else
                    {
                        startNode.resetModifiedNeighbors();
                        return false;
                    }
                }
                else
                {
                    if (endRemovedNode != null)
                        endRemovedNode.resetModifiedNeighbors();
                    endNode.resetModifiedNeighbors();
                    startNode.resetModifiedNeighbors();
                    return false;
                }
            }

            // After a loop search, the node path saved before that search is used.
            List<ISimpleAstarNode> pt = tmpNodePath;
            if (tmpPath.Count > 0)
            {
                pt = tmpNodePath2;
            }

            // The route lists the start street, then for each pair of consecutive nodes the
            // shortest usable street between them and the factor for leaving the first node along
            // it.
            path.Add(new Node(from, fromDir));
            for (int i = 1; i < pt.Count; ++i)
            {
                IntersectionNode unode = pt[i - 1] as IntersectionNode;
                IntersectionNode vnode = pt[i] as IntersectionNode;

                Street stmp = unode.getShortestStreetToNeighbor(vnode);

                if (stmp == null)
                {
                    if (outputErrors)
                        Debug.LogError("A connection between the two intersections (" + unode.intersection + " and " + vnode.intersection + ") could not have been found!", gameObject);
                    break;
                }

                Node tmp = new Node(stmp, unode.getOutgoingForwardFactor(stmp));

                path.Add(tmp);
            }

            // The loop-search tail already ends with the target street, so to is appended only
            // when there was no loop search.
            if (tmpPath.Count > 0)
                path.AddRange(tmpPath);
            else
                path.Add(new Node(to, toDir));

            if (endRemovedNode != null)
                endRemovedNode.resetModifiedNeighbors();
            endNode.resetModifiedNeighbors();
            startNode.resetModifiedNeighbors();
            return foundPath;
        }
    }

    /// <summary>
    /// Straight-line distance between the two intersections. A node that is not an IntersectionNode
    /// gives float.MaxValue.
    /// </summary>
    public static float euclideanHeuristic(ISimpleAstarNode a, ISimpleAstarNode b)
    {
        IntersectionNode na = a as IntersectionNode;
        IntersectionNode nb = b as IntersectionNode;

        if (na != null && nb != null)
            return Vector3.Distance(na.getPosition(), nb.getPosition());

        return float.MaxValue;
    }


    /// <summary>
    /// Routes between objects placed on streets and adds the part of each end street that is
    /// actually driven, since the core length covers only the intersection-to-intersection part.
    /// </summary>
    public bool calcPath(IOnStreetObjectDirected from, IOnStreetObjectDirected to, ref List<Node> path, out float length)
    {
        if (from == null || to == null)
        {
            Debug.LogError(string.Format("Path from {0} to {1} cannot be calculated, one for the streets was null!", from, to), gameObject);
            length = -1.0f;
            return false;
        }

        bool result = calcPath(from.getOnStreet(), from.getOnStreetForwardFactor(), to.getOnStreet(), to.getOnStreetForwardFactor(), path, out length, true, true);

        Func<IOnStreetObjectDirected, float, float> lFunc = (x, ff) =>
        {
            // With factor < 0 the part driven is the distance from the street start; otherwise it
            // is length minus distance. Example: on a street of length 100 at distance 30 with
            // factor +1, 70 is driven.
            return (ff < 0.0f) ? x.getOnStreetDistance() : x.getOnStreet().getLength() - x.getOnStreetDistance();
        };

        length += lFunc(from, from.getOnStreetForwardFactor());
        // The target's factor is negated, so the part counted is from the street end where the
        // route enters up to the target. With factor +1 at distance 40, that gives 40.
        length += lFunc(to, -to.getOnStreetForwardFactor());
        return result;
    }
}
