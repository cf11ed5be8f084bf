namespace DORNENIA
{
	/// <summary>
	/// Code annotation: the member is used by reflection or by the engine, not by name in code.
	/// </summary>
	public sealed class UsedImplicitlyAttribute : System.Attribute
	{
	}
}
