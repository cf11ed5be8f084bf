/// Version of this build.
public static class BuildInfo
{
	public const string version = "1.0";

	/// Ends in "v" + version + ")", which UIVersionNumber cuts the version out of.
	public static string getBuildLevelInfo()
	{
		return "(build v" + version + ")";
	}
}
