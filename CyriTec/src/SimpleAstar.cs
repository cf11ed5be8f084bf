using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Calls share these static collections, so one search must finish before another starts, whether
/// from inside a neighbor callback or from another thread.
/// </summary>
public static class SimpleAstar
{
	// These field are for the astar calculation each call. It is the same as the member fields of SimpleAstarNode but for each call only one entry is needed.
	// Hence this approach saves initialization time.
	private static HashSet<ISimpleAstarNode> _openSet  = new HashSet<ISimpleAstarNode>();
	private static HashSet<ISimpleAstarNode> _closedSet = new HashSet<ISimpleAstarNode>();
	private static Dictionary<ISimpleAstarNode,Vector2> _nodeScores = new Dictionary<ISimpleAstarNode, Vector2>();
	private static Dictionary<ISimpleAstarNode,ISimpleAstarNode> _nodeParent = new Dictionary<ISimpleAstarNode, ISimpleAstarNode>();
	
	
	/// <summary>
	/// Returns true and fills refPath from start to goal, with length set to the goal's cost from
	/// start. Returns false when refPath is null or every reachable node was searched without
	/// reaching goal. refPath is cleared first.
	/// </summary>
	public static bool calcPath(ISimpleAstarNode start, ISimpleAstarNode goal, Func<ISimpleAstarNode,ISimpleAstarNode, float> heuristicCost, List<ISimpleAstarNode> refPath, out float length)
	{
		length = 0.0f;


        // If there is no reference list then we leave.
		if (refPath == null)
			return false;


        // We clear the reference list and fields
        refPath.Clear();

        _openSet.Clear();
        _closedSet.Clear();
        _nodeScores.Clear();
        _nodeParent.Clear();


        _openSet.Add(start);

        // x is the cost from start and y is x plus the heuristic, the value the open set is ranked
        // by. For example, a cost of 3 and a heuristic of 4 give (3, 7).
        _nodeScores[start] = new Vector2(0, heuristicCost(start, goal));


        ISimpleAstarNode current = null;

        while (_openSet.Count > 0)
        {
            current = null;

            float currF = float.MaxValue;

            // The lowest y is found by a linear scan. Ties keep whichever node the set yields
            // first, because the comparison is strict.
            foreach (ISimpleAstarNode node in _openSet)
            {
                if (currF > _nodeScores[node].y)
                {
                    current = node;
                    currF = _nodeScores[node].y;
                }
            }


            if (current == goal)
            {
                // We found the path we need
                length = _nodeScores[goal].x;

                refPath.Add(current);
                // Only start has no parent entry, so the walk stops there. The list is built
                // goal-first and then reversed.
                while (_nodeParent.TryGetValue(current, out current))
                {
                    refPath.Add(current);
                }

                refPath.Reverse();

                return true;
            }


            _openSet.Remove(current);
            _closedSet.Add(current);

            float baseDist = _nodeScores[current].x;
            var neighbors = current.getNeighbors();
            for (int i = 0; i < neighbors.Count; i++)
            {
                if (neighbors[i] == null)
                    continue;

                if (_closedSet.Contains(neighbors[i]))
                    continue;


                float dist = baseDist + current.getDistanceToNeighbor(neighbors[i]);
                // An open node's score and parent are replaced only by a strictly shorter route.
                if (_openSet.Contains(neighbors[i]))
                    if (dist >= _nodeScores[neighbors[i]].x)
                        continue;


                _nodeScores[neighbors[i]] = new Vector2(dist, dist + heuristicCost(neighbors[i], goal));
                _nodeParent[neighbors[i]] = current;


                if (!_openSet.Contains(neighbors[i]))
                    _openSet.Add(neighbors[i]);

            }

        }

        return false;
    }


    /// <summary>
    /// This functions starts the astar calculation. This is the SimpleAstarNodeVector3 version (it uses the euclidean heuristic function because it assumes that the positions don't really make a grid)
    /// </summary>
    /// <param name="start">The start node.</param>
    /// <param name="goal">The end node.</param>
    /// <param name="refPath">Reference to the list where we store the nodes it completes.</param>
    /// <param name="length">The length of the path it found.</param>
    public static bool calcPath(SimpleAstarNodeVector3 start, SimpleAstarNodeVector3 goal, List<ISimpleAstarNode> refPath, out float length)
    {
        return calcPath(start, goal, euclideanHeuristic, refPath, out length);
    }
    
    //----------------------------------------

    /// <summary>
    /// This function calculates the straight distance between a and b. THIS SHOULD ONLY BE USED WITH SimpleAstarNodeVector3 OBJECTS! 
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public static float euclideanHeuristic(ISimpleAstarNode a, ISimpleAstarNode b)
    {
        SimpleAstarNodeVector3 A = a as SimpleAstarNodeVector3;
        SimpleAstarNodeVector3 B = b as SimpleAstarNodeVector3;

        if (A != null && B != null)
        {
            return Vector3.Distance(A.getPosition(), B.getPosition());
        }
        // Returning 0 makes the search rank nodes by distance from start alone.
        Debug.LogError("The euclidean Heuristic here is mean to be only used with SimpleAstarNodeVector3. Nothing else!");
        return 0;
    }

}
