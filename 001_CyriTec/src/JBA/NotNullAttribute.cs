namespace JBA
{
	/// <summary>
	/// Code annotation: The value is never null.
	/// </summary>
	public sealed class NotNullAttribute : System.Attribute
	{
	}
}
