/// <summary>
/// Holds the integer code 2 for the low vehicle light state.
/// </summary>
public static class VehicleLightState
{
	public const int Low = 2;
}
