namespace JBA
{
	/// <summary>
	/// Code annotation: The member is used by reflection or by the engine, not by name in code.
	/// </summary>
	public sealed class UsedImplicitlyAttribute : System.Attribute
	{
	}
}
