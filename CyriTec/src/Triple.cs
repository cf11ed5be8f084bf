/// <summary>
/// Mutable triple of values.
/// </summary>
[System.Serializable]
public class Triple<A, B, C>
{
	public A first;
	public B second;
	public C third;

	public Triple(A first, B second, C third)
	{
		this.first = first;
		this.second = second;
		this.third = third;
	}
}
