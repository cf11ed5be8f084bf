using UnityEngine;

/// Singleton class for MonoBehaviours. 
public partial class GARRETRAFriendSingleton<T> : GARRETRAMonoBehaviour where T : GARRETRAFriendSingleton<T>
{
	static T _inst;
	/// Provides access to the singleton instance. Clients must provide their type for the <paramref name="caller"/> argument.
	public static T instance<K>(K caller) where K : GARRETRAFriendSingleton<T>.Friend
	{
		return getInstance ();
	}

	/// Provides internal access to the singleton instance.
	protected static T inst { get { return getInstance(); } }

	/// Singleton accessor
	private static T getInstance()
	{
		// Instance is requested for the first time, are we already awake?
		if (_inst == null && !Application.isPlaying) {
			// Look for it in the scene, maybe it was declared in the editor (or Awake hasn't run yet)
			_inst = FindObjectOfType<T>() as T;

			// Still null? Then we can instantiate
			if (_inst == null && !Application.isPlaying) {
				GameObject inst = new GameObject(typeof(T).ToString() + "_Singleton");
				_inst = inst.AddComponent<T>() as T;
			}
		}

		// In play mode this returns only an instance that ran onAwake, or null. Scene search and
		// creation happen only outside play mode.
		return _inst;
	}

	protected override void onAwake()
	{
		// Initialize the singleton.
		if(null == _inst || _inst == this) {
			_inst = (T)this;
		}
		else {
			// Generally this is a bug. Or someone wants a stronger default instance.
			Debug.LogWarning("There is only one singleton allowed of this type! ("+typeof(T).Name+")", this);
			// Only the duplicate component is destroyed; its GameObject remains and the first
			// instance stays registered.
			Destroy(this);
		}
	}

	protected override void onDestroy()
	{
		if(_inst == this) // do not destroy if a double is destroyed & the inst was already reassigned
		{
			_inst = null; // should not be used until next awake is run
		}
	}
}
