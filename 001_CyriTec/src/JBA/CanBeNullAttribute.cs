namespace JBA
{
	/// Code annotation: The value may be null.
	public sealed class CanBeNullAttribute : System.Attribute
	{
	}
}
