/*
 * Two base classes for TypeStateMachine states, one plain and one MonoBehaviour, that keep the
 * same bookkeeping. onRegister stores the owning machine and enter stores the state being left.
 * Overrides should call the base versions so _owner and _fromState stay set.
 */
namespace GARRETRA
{
    using UnityEngine;

    public class TypeStateBase : ITypeStateBase
    {
        public TypeStateBase() {}

        protected TypeStateMachine _owner { get; private set; }
        protected ITypeStateBase _fromState { get; private set; }

        public virtual void onRegister(TypeStateMachine owner) { _owner = owner; }
        public virtual void enter(ITypeStateBase from) { _fromState = from; }
        public virtual void exit(ITypeStateBase to) {}
        public virtual void onUpdate(float dt) {}

        /**
         * Do not use this from outside the owning state machine!
         */
        public void forceStateChangeNow()
        {
            // Applies the owner's pending switch at once instead of waiting for its next update.
            // It needs onRegister to have run, since _owner is null before that.
            _owner.performScheduledStateChange();
        }
    }

    public abstract class TypeStateBaseMono : GARRETRAMonoBehaviour, ITypeStateBase
    {
        public abstract void onUpdate(float dt);

        public TypeStateBaseMono() { }

        protected TypeStateMachine _owner { get; private set; }
        protected ITypeStateBase _fromState { get; private set; }

        public virtual void onRegister(TypeStateMachine owner) { _owner = owner; }
        public virtual void enter(ITypeStateBase from) { _fromState = from; }
        public virtual void exit(ITypeStateBase to) { }

        /**
         * Do not use this from outside the owning state machine!
         */
        public void forceStateChangeNow()
        {
            _owner.performScheduledStateChange();
        }
    }
}
