/*
 * Base for menu screens that a state machine shows and hides. setActiveness calls a pre-hook,
 * toggles the GameObject and then calls onEnter or onLeave. allowTransitionTo lets the current
 * state refuse a switch and logs the reason. The nested Type stores a serialized type name and
 * resolves it to a System.Type when first read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CyriTec
{
    /// <summary>
    /// A basic implementation that each MenuState has to inherit from.
    /// </summary>
    public abstract class BasicMenuState : UIInteractableParent
    {
        [Serializable]
        public class Type
        {
            static List<string> allTypeNames;
            public static List<string> AllTypeNames
            {
                get
                {
                    Debug.LogError("This property can only be accessed from the editor!!");                        
                    return null;
                }
            }
            [SerializeField]
            private string _name = "None";

            private System.Type type;

            /// <summary>
            /// Resolves _name with System.Type.GetType and caches the result. A name that does not
            /// resolve yields null and is looked up again on the next read, so _name must be a form
            /// GetType accepts, such as a namespace-qualified name.
            /// </summary>
            public System.Type Value
            {
                get
                {
                    if (type == null)
                    {
                        type = System.Type.GetType(_name);
                    }
                    return type;
                }
            }
        }


        protected abstract void onEnter();
        protected abstract void onLeave();
        /// <summary>
        /// The pre-hooks run while the GameObject still has its old active state, and onEnter or
        /// onLeave run after the change, so overrides can rely on that order.
        /// </summary>
        public void setActiveness(bool activate)
        {
            if (activate)
            {
                onPreActivate();
            }
            else
            {
                onPreDeactivate();
            }

            // Unity's object truth test skips SetActive once the GameObject has been destroyed,
            // but the hooks still run.
            if (gameObject)
            {
                gameObject.SetActive(activate);
            }

            if (activate)
            {
                onEnter();
            }
            else
            {
                onLeave();
            }
        }

        protected virtual void onPreActivate()
        {
        }

        protected virtual void onPreDeactivate()
        {
        }

        public bool allowTransitionTo(BasicMenuState targetState)
        {
            string reason = "No reason stated!";
            bool ret = _allowTransitionTo(targetState, ref reason);
            if (!ret)
            {
                Debug.Log("The state " + GetType().ToString() + " does not allow the transition to " + targetState.GetType().ToString() + "with the reasoning: " + reason, gameObject);
            }
            return ret;
        }

        /// <summary>
        /// Override this to refuse a transition and set reason to explain it. allowTransitionTo
        /// logs that reason. The default allows every target.
        /// </summary>
        public virtual bool _allowTransitionTo(BasicMenuState targetState, ref string reason)
        {
            return true;
        }
    }
}
