/// <summary>
/// Singleton class for MonoBehaviours: the friend singleton with public access to its instance.
/// </summary>
public class GARRETRASingleton<T> : GARRETRAFriendSingleton<T> where T : GARRETRASingleton<T>
{
	/// <summary>
	/// Provides access to the singleton instance.
	/// </summary>
	public static new T inst { get { return GARRETRAFriendSingleton<T>.inst; } }
}
