/*
 * Holds one menu state for a state machine. The state is a BasicMenuState found on this object or
 * below it or, failing that, an instance of the prefab created under it on awake. It forwards
 * activation to that state and reports the state's type, using the prefab's type when no instance
 * exists.
 */
using CyriTec;
using UnityEngine;

namespace CyriTec
{
    public class StateContainer : GARRETRAMonoBehaviour
    {
        [Tooltip("Will only be used if no child state can be found.")]
        [SerializeField]
        private BasicMenuState statePrefab;
        
        BasicMenuState state = null;
        /// <summary>
        /// Searches depth-first from this transform, including its own components, on each read
        /// until a state is found. Once instantiationFailed is set, the search stops.
        /// </summary>
        public BasicMenuState State
        {
            get
            {
                if(state == null && !instantiationFailed)
                {
                    state = MenuStateSearchUtility.findFirstState(transform as RectTransform);
                }
                return state;
            }
        }

        bool instantiationFailed = false;

        [ContextMenu("Instantiate Manually")]
        void instantiateManually()
        {
            getStateInstance(true);
        }

        /// <summary>
        /// A new instance is parented without keeping world position, reset to unit scale and
        /// deactivated, so it stays hidden until the machine enters it. An instance with no
        /// BasicMenuState sets instantiationFailed, which stops later searches and instantiations.
        /// </summary>
        public BasicMenuState getStateInstance(bool asPrefab = false)
        {
            if(State == null)
            {
                if(statePrefab != null && !instantiationFailed)
                {
                    GameObject go = GameObject.Instantiate(statePrefab.gameObject);
                    go.transform.SetParent(transform, false);
                    go.transform.localScale = Vector.One;
                    state = go.GetComponent<BasicMenuState>();
                    if(state == null)
                    {
                        instantiationFailed = true;
                    }
                    go.SetActive(false);
                }
                else
                {
                    Debug.LogError("There is neither a state instance nor a state prefab available for this StateContainer! Please fix!", gameObject);
                }
            }
            return state;
        }

        /// <summary>
        /// Falls back to the prefab's type, so a machine can match this container by type before
        /// any instance exists.
        /// </summary>
        public System.Type getStateType()
        {
            if (State != null)
            {
                return State.GetType();
            }        
            else if (statePrefab != null)
            {
                return statePrefab.GetType();
            }
            Debug.LogError("StateContainer: Doesn't have a state child nor a state prefab, this state container is corrupted!! Please fix!", gameObject);
            return null;
        }

        protected override void onAwake()
        {
            getStateInstance();
        }

        /// <summary>
        /// Reads the field and not State, so a container without a created state does nothing.
        /// </summary>
        public void setActiveness(bool activate)
        {
            if(state != null)
            {
                state.setActiveness(activate);
            }
        }
    }
}
