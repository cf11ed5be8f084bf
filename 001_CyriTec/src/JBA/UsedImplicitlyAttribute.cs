namespace JBA
{
	/// Code annotation: The member is used by reflection or by the engine, not by name in code.
	public sealed class UsedImplicitlyAttribute : System.Attribute
	{
	}
}
