using UnityEngine;

/// Singleton class for MonoBehaviours, public sibling of GARRETRAFriendSingleton.
public class GARRETRASingleton<T> : GARRETRAMonoBehaviour where T : GARRETRASingleton<T>
{
	static T _inst;

	/// Provides access to the singleton instance.
	public static T inst { get { return getInstance(); } }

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

		// In play mode this returns only an instance that ran onAwake, or null.
		return _inst;
	}

	protected override void onAwake()
	{
		// Initialize the singleton.
		if(null == _inst || _inst == this) {
			_inst = (T)this;
		}
		else {
			// Only the duplicate component is destroyed; the first instance stays registered.
			Debug.LogWarning("There is only one singleton allowed of this type! ("+typeof(T).Name+")", this);
			Destroy(this);
		}
	}

	protected override void onDestroy()
	{
		if(_inst == this) // do not clear if a double is destroyed
		{
			_inst = null; // should not be used until next awake is run
		}
	}
}
