/// Singleton class for MonoBehaviours: the friend singleton with public access to its instance.
public class GARRETRASingleton<T> : GARRETRAFriendSingleton<T> where T : GARRETRASingleton<T>
{
	/// Provides access to the singleton instance.
	public static new T inst { get { return GARRETRAFriendSingleton<T>.inst; } }
}
