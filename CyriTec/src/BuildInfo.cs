/// <summary>
/// Version of this build.
/// </summary>
public static class BuildInfo
{
	public const string version = "1.0";

	/// <summary>
	/// Ends in "v" + version + ")", which UIVersionNumber cuts the version out of.
	/// </summary>
	public static string getBuildLevelInfo()
	{
		return "(build v" + version + ")";
	}
}
