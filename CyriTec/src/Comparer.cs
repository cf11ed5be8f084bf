/*
 * Comparers for IComparable values: IsGreaterThan swaps the operands so sorts run descending,
 * while IsLessThan keeps ascending order.
 */
using System.Collections.Generic;

public class IsGreaterThan<T> : IComparer<T> where T : System.IComparable
{
    public int Compare(T lhs, T rhs)
    {
        return rhs.CompareTo(lhs);
    }
}

public class IsLessThan<T> : IComparer<T> where T : System.IComparable
{
    public int Compare(T lhs, T rhs)
    {
        return lhs.CompareTo(rhs);
    }
}
