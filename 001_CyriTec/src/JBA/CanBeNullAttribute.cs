namespace JBA
{
	/// <summary>
	/// Code annotation: The value may be null.
	/// </summary>
	public sealed class CanBeNullAttribute : System.Attribute
	{
	}
}
