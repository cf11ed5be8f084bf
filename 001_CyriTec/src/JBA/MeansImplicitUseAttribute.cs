namespace JBA
{
	/// Code annotation: Members marked with the attributed attribute count as used.
	public sealed class MeansImplicitUseAttribute : System.Attribute
	{
	}
}
