/// An object placed on a street, at a distance along it.
public interface IOnStreetObject
{
	Street getOnStreet();
	float getOnStreetDistance();
}
