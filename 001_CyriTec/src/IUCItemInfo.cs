/// Marker for the items of a UC sequence.
public interface IUCItemInfo
{
}
