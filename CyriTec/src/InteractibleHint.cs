/// <summary>
/// Hint paired with an interactible in picking dictionaries; id defaults to -1.
/// </summary>
public class InteractibleHint
{
	public int id = -1;
}
