/// <summary>
/// Indicator setting; only the zero value, NoIndicator, is defined.
/// </summary>
public enum Indicator
{
	NoIndicator = 0
}
