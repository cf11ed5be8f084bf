/// <summary>
/// Kinds of city district, numbered from zero in declared order.
/// </summary>
public enum District
{
	Suburban,
	Residential,
	Modern,
	Industry,
	InnerCity
}
