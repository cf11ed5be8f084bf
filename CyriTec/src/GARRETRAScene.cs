using UnityEngine;
public class DeactivateHideRenderer : GARRETRASingleton<DeactivateHideRenderer>
{
    public bool deactivateHideRendererOnAwake;
}
/// <summary>
/// Schedules a quit delay seconds after every enable. Application.Quit has no effect in the editor.
/// </summary>
public class EndGameOnEnable : GARRETRAMonoBehaviour
{
    public float delay = 2f;

    protected override void onEnable()
    {
        Invoke(quit, delay);
    }

    void quit()
    {
        Application.Quit();
    }
}
public class GameObjectDeactivator : GARRETRAMonoBehaviour
{
    public float delay = 0f;

    /// <summary>
    /// A delay of zero or less deactivates immediately during Start.
    /// </summary>
    protected override void onStart()
    {
        if (delay > 0f)
            Invoke(action, delay);
        else action();
    }
    /// <summary>
    /// Virtual so subclasses can replace what happens after the delay.
    /// </summary>
    protected virtual void action()
    {
        gameObject.SetActive(false);
    }
}
[AddComponentMenu("selrolix-studios/Utility/Object Tagger")]
public class ObjectTag : GARRETRAMonoBehaviour
{
    /// <summary>
    /// Compared ordinally and case-insensitively, so "Enemy" matches "enemy".
    /// </summary>
    public string userTag = "undefined";

    /// <summary>
    /// Enum overloads compare the enum value's name.
    /// </summary>
    public static bool hasUserTag(System.Enum tag, Component comp)
    {
        return hasUserTag(tag.ToString(), comp);
    }
    public static bool hasUserTag(string tag, Component comp)
    {
        if (comp == null)
            return false;
        return hasUserTag(tag, comp.gameObject);
    }
    public static bool hasUserTag(System.Enum tag, GameObject go)
    {
        return hasUserTag(tag.ToString(), go);
    }
    public static bool hasUserTag(string tag, GameObject go)
    {
        if (go == null)
            return false;

        // A GameObject may carry several ObjectTag components. Any match counts.
        ObjectTag[] tags = go.GetComponents<ObjectTag>();
        foreach (ObjectTag t in tags)
        {
            if (t.userTag.Equals(tag, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }
    public static bool removeUserTag(string tag, Component obj)
    {
        if (obj == null)
            return false;

        // Every matching component is removed. Destroy is deferred until the end of the frame, so
        // hasUserTag still returns true until then.
        ObjectTag[] tags = obj.GetComponents<ObjectTag>();
        bool found = false;
        foreach (ObjectTag t in tags)
        {
            if (t.userTag.Equals(tag, System.StringComparison.OrdinalIgnoreCase))
            {
                Destroy(t);
                found = true;
            }
        }
        return found;
    }
}
public class PersistentGameObject : GARRETRAMonoBehaviour
{
    /// <summary>
    /// if this is true it will destroy additional instances of this class in this scene. If this variable is set to false you get the possibility to create a single instance that does not cause the destruction of additional instances in that scene.
    /// </summary>
    [SerializeField]
    [Tooltip("If this is true, only one instance of this GAMEOBJECT may exist in a scene. New instances are destroyed immediately.")]
    private bool _singleInstanceBehavior = false;
    /// <summary>
    /// only access its value via singleInstance getter!
    /// </summary>
    private static PersistentGameObject _singleInstance = null;

    /// <summary>
    /// _singleInstance is static and shared by all PersistentGameObjects. A new single-instance
    /// object is destroyed while another exists. Objects not flagged as single always persist, even
    /// alongside it.
    /// </summary>
    protected override void onAwake()
    {
        if (_singleInstanceBehavior)
        {
            if (_singleInstance != null && _singleInstance != this)
            {
                Debug.Log("PersistentGameObject was removed from this scene because the one from the previous scene still exists.");
                //destroy this instance
                DestroyImmediate(gameObject);
                return; // <- this OnAwake callback would still continue, so this return is necessary
            }
            _singleInstance = this;
        }
        else if (_singleInstance != null) Debug.LogWarning("A _singleInstance of PersistentGameObject already existed, but the one in this scene is not set up to be a single instance! The existing one will not be removed!");

        //do not destroy
        DontDestroyOnLoad(gameObject);
    }
}
