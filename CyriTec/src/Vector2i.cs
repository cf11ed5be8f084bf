/// <summary>
/// Two ints, e.g. an inclusive min/max range.
/// </summary>
[System.Serializable]
public struct Vector2i
{
	public int x;
	public int y;
}
