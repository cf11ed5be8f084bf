// this.instance<Self>() for classes that are the Friend of exactly one of these singletons.
public static class GARRETRAFriendExtensions
{
	public static ModManager instance<K>(this GARRETRAFriendSingleton<ModManager>.Friend caller) { return GARRETRAFriendSingleton<ModManager>.instance(caller); }
	public static UISoundController instance<K>(this GARRETRAFriendSingleton<UISoundController>.Friend caller) { return GARRETRAFriendSingleton<UISoundController>.instance(caller); }
	public static NetworkManager instance<K>(this GARRETRAFriendSingleton<NetworkManager>.Friend caller) { return GARRETRAFriendSingleton<NetworkManager>.instance(caller); }
}
