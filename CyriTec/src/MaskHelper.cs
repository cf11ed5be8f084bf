/// <summary>
/// Bit masks over layer or area indices. A negative index (unknown name) is the empty mask.
/// </summary>
public static class MaskHelper
{
	public static int getMaskFromIndex(int index)
	{
		return index < 0 ? 0 : 1 << index;
	}

	public static int maskUnion(int a, int b)
	{
		return a | b;
	}

	public static int maskDifference(int mask, int remove)
	{
		return mask & ~remove;
	}

	public static bool maskContainsIndex(int mask, int index)
	{
		return (mask & getMaskFromIndex(index)) != 0;
	}
}
