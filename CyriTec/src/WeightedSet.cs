using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random selection from a list, each entry chosen in proportion to its weight.
/// </summary>
public class WeightedSet
{
	public interface IBaseType
	{
		float getDistributionWeight();
	}

	[System.Serializable]
	public class BaseType : IBaseType
	{
		public float weight = 1f;

		public float getDistributionWeight()
		{
			return weight;
		}
	}

	public static float getTotalWeight(List<IBaseType> set)
	{
		float sum = 0f;
		foreach (var entry in set)
			sum += Mathf.Max(0f, entry.getDistributionWeight());
		return sum;
	}

	/// <summary>
	/// Entries with a weight of zero or less are never chosen. Returns null for an empty set or a
	/// total weight of zero. A negative totalWeightSum means: compute it here.
	/// </summary>
	public static IBaseType selectRandom(List<IBaseType> set, float totalWeightSum = -1f)
	{
		if (totalWeightSum < 0f)
			totalWeightSum = getTotalWeight(set);
		if (totalWeightSum <= 0f)
			return null;

		float r = Random.Range(0f, totalWeightSum);
		IBaseType last = null;
		foreach (var entry in set)
		{
			float w = entry.getDistributionWeight();
			if (w <= 0f)
				continue;
			last = entry;
			r -= w;
			if (r < 0f)
				return entry;
		}
		// r equal to the total ends up here.
		return last;
	}
}
