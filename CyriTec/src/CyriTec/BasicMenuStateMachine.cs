/*
 * Switches among menu states found as StateContainers under its RectTransform and remembers the
 * current and previous container. Containers are collected once, on awake or at the first lookup,
 * whichever comes first. A switch asks the current state for permission, deactivates every
 * container, activates the new one and then notifies registered callbacks. Enabling switches to
 * the serialized start state and disabling switches to no state. Nested machines found during the
 * search are stored but never switched here.
 */
using System.Collections.Generic;
using UnityEngine;


namespace CyriTec
{
    public abstract class BasicMenuStateMachine : UIInteractableParent
    {
        [Tooltip("Determines which type of state is shown at start")]
        [SerializeField]
        BasicMenuState.Type startState;
        /// <summary>
        /// Filled by MenuStateSearchUtility, which clears the list first. Containers below a nested
        /// state machine are not included.
        /// </summary>
        List<StateContainer> stateContainers = new List<StateContainer>();
        List<BasicMenuStateMachine> subMachines = new List<BasicMenuStateMachine>();
        StateContainer currentStateContainer = null;
        StateContainer previousStateContainer = null;
        public delegate void StateSwitchCallback(StateContainer newStateContainer);
        StateSwitchCallback onStateSwitch;
        /// <summary>
        /// Lets a lookup that comes before awake trigger the one-time search itself.
        /// </summary>
        bool initialized = false;


        /// <summary>
        /// Will return null if no state of type U is contained
        /// </summary>
        public U getStateInstance<U>() where U : BasicMenuState
        {
            var container = getStateContainer<U>();
            return container != null ? container.getStateInstance() as U : null;
        }


        /// <summary>
        /// Will return null if no state of type U is contained
        /// </summary>
        public StateContainer getStateContainer<U>() where U : BasicMenuState
        {
            return getStateContainer(typeof(U));
        }

        /// <summary>
        /// Compares types by equality, so a subclass of stateType does not match. Logs an error and
        /// returns null when no container matches.
        /// </summary>
        StateContainer getStateContainer(System.Type stateType)
        {
            if(stateType == null)
            {
                return null;
            }

            if (!initialized)
            {
                initializeStateMachine();
            }

            var ret =  stateContainers.Find(x => x.getStateType() == stateType);
            if(ret == null)
            {
                Debug.LogError("BasicMenuStateMachine: There is no state container that contains a " + stateType.ToString() + "!");
            }
            return ret;
        }

        public BasicMenuState getCurrentState()
        {
            return (currentStateContainer != null) ? currentStateContainer.State : null;
        }

        public BasicMenuState getPreviousState()
        {
            return (previousStateContainer != null) ? previousStateContainer.State : null;
        }

        public StateContainer getCurrentStateContainer()
        {
            return currentStateContainer;
        }

        public StateContainer getPreviousStateContainer()
        {
            return previousStateContainer;
        }

        protected override void onAwake()
        {
            if (!initialized)
            {
                initializeStateMachine();
            }
        }

        void initializeStateMachine()
        {
            initialized = true;
            MenuStateSearchUtility.findAllStateContainersAndMachines(transform as RectTransform, stateContainers, subMachines);
        }

        protected override void onEnable()
        {
            // If startState does not resolve, Value is null, getStateContainer returns null and
            // this switches to no state.
            switchToState(startState.Value);
        }

        protected override void onDisable()
        {
            // Passing null skips the permission check and leaves every container deactivated.
            switchToState((StateContainer)null);
        }

        

        public void switchToState(StateContainer newStateContainer = null)
        {
            // Only a switch between two non-null containers can be refused. A refusal leaves the
            // current and previous containers unchanged.
            if (currentStateContainer != null && newStateContainer != null && !currentStateContainer.getStateInstance().allowTransitionTo(newStateContainer.getStateInstance()))
            {
                return;
            }

            previousStateContainer = currentStateContainer;
            currentStateContainer = newStateContainer;

            // The container about to be activated is deactivated too, so each switch runs onLeave
            // on every created state, including the current one, before onEnter on the new one.
            foreach (StateContainer container in stateContainers)
            {
                if (container != null)
                {
                    container.setActiveness(false);
                }
            }

            if (currentStateContainer != null)
            {
                currentStateContainer.setActiveness(true);
            }

            // Callbacks receive the new container, which is null after a switch to no state.
            if(onStateSwitch != null)
            {
                onStateSwitch(getCurrentStateContainer());
            }
        }

        public void switchToState<U>() where U : BasicMenuState
        {
            switchToState(typeof(U));
        }

        public void switchToState(System.Type stateType)
        {
            switchToState(getStateContainer(stateType));
        }

        public void switchToState(BasicMenuState state)
        {
            // Matches by instance identity. getStateInstance may instantiate a prefab for a
            // container that has no state yet.
            StateContainer container = stateContainers.Find(x => x.getStateInstance() == state);
            if(container == null)
            {
                Debug.LogError("BasicMenuStateMachine: Could not find any state container for the given state: " + state.ToString(), gameObject);
                return;
            }
            switchToState(container);
        }

        public void registerOnStateSwitch(StateSwitchCallback del)
        {
            onStateSwitch += del;
        }

        public void unregisterOnStateSwitch(StateSwitchCallback del)
        {
            onStateSwitch -= del;
        }
    }
}
