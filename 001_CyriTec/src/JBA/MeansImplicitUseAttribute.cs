namespace JBA
{
	/// <summary>
	/// Code annotation: Members marked with the attributed attribute count as used.
	/// </summary>
	public sealed class MeansImplicitUseAttribute : System.Attribute
	{
	}
}
