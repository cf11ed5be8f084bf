/// An on-street object facing along (positive) or against (negative) its street.
public interface IOnStreetObjectDirected : IOnStreetObject
{
	float getOnStreetForwardFactor();
}
