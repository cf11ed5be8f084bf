namespace JBA
{
	/// Code annotation: The value is never null.
	public sealed class NotNullAttribute : System.Attribute
	{
	}
}
