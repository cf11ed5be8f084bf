/// <summary>
/// Marker for the items of a UC sequence.
/// </summary>
public interface IUCItemInfo
{
}
