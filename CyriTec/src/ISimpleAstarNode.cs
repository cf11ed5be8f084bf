using System.Collections.Generic;

/// <summary>
/// A node that SimpleAstar can search.
/// </summary>
public interface ISimpleAstarNode
{
	IList<ISimpleAstarNode> getNeighbors();
	float getDistanceToNeighbor(ISimpleAstarNode other);
}
