/// <summary>
/// Holds the integer code 2 for the started ignition state.
/// </summary>
public static class IgnitionState
{
	public const int Started = 2;
}
