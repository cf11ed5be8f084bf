/*
 * Holds one state instance per type and switches between them in two steps. scheduleSwitchToState
 * only records the target. performScheduledStateChange, called at the start of updateStateMachine
 * or directly, exits the current state and enters the new one. Subclasses register states and
 * drive updateStateMachine themselves.
 */
namespace GARRETRA
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /**
     * State machine with states that can have their own, unique script type.
     */
    public class TypeStateMachine : GARRETRAMonoBehaviour
    {
        public T getCurrentState<T>() where T : class, ITypeStateBase
        {
            return _currState as T;
        }

        public ITypeStateBase getCurrentState()
        {
            return _currState;
        }

        public void enableLogging(bool enable)
        {
            _logging = enable;
        }

        protected void createState<T>() where T : ITypeStateBase, new()
        {
            // Registering a type twice replaces the earlier instance, which can then no longer be
            // reached by type.
            _states[typeof(T)] = new T();
            _states[typeof(T)].onRegister(this);
        }

        protected virtual void registerState<T>(T stateInstance) where T : ITypeStateBase
        {
            if (stateInstance == null) { return; }
            _states[typeof(T)] = stateInstance;
            stateInstance.onRegister(this);
        }

        protected void updateStateMachine(float dt)
        {
            // Pending switches are applied first, so a newly entered state gets its first onUpdate
            // in the same call.
            performScheduledStateChange();
            if(_currState == null) { return; }
            _currState.onUpdate(dt);
        }

        public void performScheduledStateChange()
        {
            if (_switchTo != null)
            {
                ITypeStateBase nextState = _switchTo;
                // Cleared before exit and enter run, so a switch those calls schedule stays
                // pending for the next call instead of being erased.
                _switchTo = null;

                if (_logging)
                {
                    Debug.Log(string.Format("Switch to state {0} (from {1})", nextState.GetType().ToString(), _currState == null ? "NONE" : _currState.GetType().ToString()));
                }

                // Exit current state.
                if (_currState != null) { _currState.exit(nextState); }

                // Switch to next state and notify it.
                var prev = _currState;
                _currState = nextState;
                // exit sees the next state and enter sees the previous one, which is null on the
                // first switch. Switching to the current state exits and re-enters the same
                // instance.
                nextState.enter(prev);
            }
        }

        public T scheduleSwitchToState<T>() where T : ITypeStateBase
        {
            return (T)scheduleSwitchToState(typeof(T));
        }
        public T scheduleSwitchToState<T>(T stateInstance) where T : ITypeStateBase
        {
            return (T)scheduleSwitchToState(stateInstance.GetType());
        }
        public ITypeStateBase scheduleSwitchToState(Type t)
        {
            ITypeStateBase targetState;
            if (!_states.TryGetValue(t, out targetState) || targetState == null)
            {
                throw new UnityException(string.Format("The target state {0} could not be found!", t.Name));
            }
            // Only one switch can be pending; a second schedule before it is applied replaces the
            // first and logs a warning.
            if (_switchTo != null)
            {
                Debug.LogWarning(string.Format("Overwriting another state transition ({0} overwrites {1})", targetState.GetType(), _switchTo.GetType()));
            }
            _switchTo = targetState;
            return targetState;
        }

        private ITypeStateBase _currState;
        private ITypeStateBase _switchTo;
        private Dictionary<Type, ITypeStateBase> _states = new Dictionary<Type,ITypeStateBase>();
        private bool _logging = false;
    }
}
