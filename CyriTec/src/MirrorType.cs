/// <summary>
/// Mirror position; the upper-case names are aliases for the same three values.
/// </summary>
public enum MirrorType
{
	Left,
	Center,
	Right,
	LEFT = Left,
	MIDDLE = Center,
	RIGHT = Right
}
