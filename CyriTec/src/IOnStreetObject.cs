/// <summary>
/// An object placed on a street, at a distance along it.
/// </summary>
public interface IOnStreetObject
{
	Street getOnStreet();
	float getOnStreetDistance();
}
