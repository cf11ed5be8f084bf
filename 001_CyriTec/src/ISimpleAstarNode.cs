using System.Collections.Generic;

/// A node that SimpleAstar can search.
public interface ISimpleAstarNode
{
	IList<ISimpleAstarNode> getNeighbors();
	float getDistanceToNeighbor(ISimpleAstarNode other);
}
