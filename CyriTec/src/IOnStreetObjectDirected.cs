/// <summary>
/// An on-street object facing along (positive) or against (negative) its street.
/// </summary>
public interface IOnStreetObjectDirected : IOnStreetObject
{
	float getOnStreetForwardFactor();
}
