using UnityEngine;

/// Singleton class for MonoBehaviors, that are present from the start.
public class GARRETRASingleInstance<T> : GARRETRAMonoBehaviour where T : GARRETRASingleInstance<T>
{

	[Tooltip("If this is true, the whole GameObject is destroyed if this is a duplicate instance.")]
	[SerializeField]
	private bool destroyGameObjectWhenDuplicate;

	protected static T _singleInstance;
	
	protected override void onAwake()
	{
		// A destroyed earlier instance compares equal to null here, so a new one can replace it.
		if(_singleInstance != null && _singleInstance != this)
		{
			// The previous one already present in the scene is not gonna be dangling.
			Debug.Log("PersistentGameObject was removed from this scene because the one from the previous scene still exists.");
			// Later instances remove themselves, or their whole GameObject when the flag is set.
			if (destroyGameObjectWhenDuplicate)
			{
				Destroy (gameObject);
			}
			else
			{
				Destroy(this);
			}
			return;
		}
		_singleInstance = (T)this;
	} /// Awake
	
	
} /// SingleInstance
