/*
 * Graph node for a simple A* search: neighbours are the one-way child links added by addChild, and
 * the cost of an edge is the straight-line distance between positions that subclasses supply.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class SimpleAstarNodeVector3 : ISimpleAstarNode
{
	public abstract Vector3 getPosition();
	
	private List<SimpleAstarNodeVector3> _children = new List<SimpleAstarNodeVector3>();
    
	public virtual IList<ISimpleAstarNode> getNeighbors () {
		// Each call returns a new list, so callers cannot change the child links through it.
		return _children.ConvertAll<ISimpleAstarNode>(x=>x);
	}
	
	public virtual float getDistanceToNeighbor (ISimpleAstarNode other) {
		return Vector3.Distance((other as SimpleAstarNodeVector3).getPosition(),getPosition());
	}

	public void addChild(SimpleAstarNodeVector3 c) {
		_children.Add(c);
	}
	public void removeChild(SimpleAstarNodeVector3 c) {
		_children.Remove(c);
	}
	
}
