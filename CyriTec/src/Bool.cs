/// <summary>
/// Wraps a bool in a reference type that converts implicitly back to bool.
/// </summary>
public class Bool
{
	public bool value;
	public static implicit operator bool(Bool b) { return b.value; }
}
