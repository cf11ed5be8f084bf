/// <summary>
/// The part of the friend singleton that names its friends.
/// </summary>
public partial class GARRETRAFriendSingleton<T>
{
	// Marker: a class that implements it may reach the singleton through instance<K>(this).
	public interface Friend
	{
	}
}
