/*
 * Keeps one static instance for each concrete machine type T. Awake claims the slot, and a later
 * duplicate logs a warning and destroys itself. Destroying the holder clears the slot.
 */
using UnityEngine;

namespace CyriTec
{
    /// <summary>
    /// A state machine that allows only one instance of its type.
    /// Outside of play mode accessing the inst property finds or creates an instance.
    /// </summary>
    public class SingletonMenuStateMachine<T> : BasicMenuStateMachine where T : SingletonMenuStateMachine<T>
    {
        static T _inst;

        public static T inst
        {
            get
            {
                // In play mode the getter only returns what awake registered, which can be null.
                // Outside play mode it searches the scene and creates a GameObject when it finds
                // none.
                if(!Application.isPlaying && _inst == null)
                {
                    _inst = FindObjectOfType<T>();

                    if (_inst == null)
                    {
                        GameObject go = new GameObject(typeof(T).ToString() + "_Singleton");
                        _inst = go.AddComponent<T>();
                        Debug.Log("New Singleton of type " + typeof(T).ToString() + " created.", go);
                    }
                }
                return _inst;
            }
        }

        protected override void onAwake()
        {
            base.onAwake();
            if (_inst == null || _inst == this)
            {
                _inst = this as T;
            }
            else
            {
                Debug.LogWarning("There is only one singleton allowed of this type! (" + typeof(T).Name + ")", this);
                // Destroy(this) removes only this component and leaves its GameObject. The base
                // awake has already run the container search by this point.
                Destroy(this);
            }
        }

        protected override void onDestroy()
        {
            if(_inst == this)
            {
                _inst = null;
            }
        }
    }
}
