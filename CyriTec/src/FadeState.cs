/// <summary>
/// Direction of a fade transition, either in or out.
/// </summary>
public enum FadeState
{
	FADE_IN,
	FADE_OUT
}
