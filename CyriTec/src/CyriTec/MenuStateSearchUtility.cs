using System.Collections.Generic;
using UnityEngine;

namespace CyriTec
{
    /// <summary>
    /// Provides search functionalities at editor code and runtime
    /// </summary>
    public static class MenuStateSearchUtility
    {
        /// <summary>
        /// Searches the tree downwards (towards the leaves) until one is found.
        /// </summary>
        public static BasicMenuState findFirstState(RectTransform rootTrans)
        {
            // The root itself is checked first, so a state on rootTrans wins over any state in its
            // children.
            BasicMenuState instance;
            if (searchInstance<BasicMenuState>(rootTrans, out instance))
            {
                return instance;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Searches the tree downwards depth-first until one is found, ignoring every other state container the search finds before!
        /// </summary>
        static bool searchInstance<T>(RectTransform trans, out T instance) where T : MonoBehaviour
        {
            // Pre-order depth-first: a node is checked before its children, and children are
            // visited in sibling order.
            instance = null;

            if (trans == null)
            {
                Debug.Log("MenuStateSearchUtility: Cannot find a state if the given rootTrans is null! THIS SHOULD NEVER HAPPEN!");
                return false;
            }

            instance = trans.GetComponent<T>();
            if(instance != null)
            {
                return true;
            }
            else
            {
                // foreach over a Transform yields its direct children. The RectTransform cast
                // requires every child to carry a RectTransform.
                foreach(RectTransform t in trans)
                {
                    if(searchInstance(t, out instance))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Searches the tree depth-first and collects all state containers 
        /// and state machines below the rootTrans. If a state machine instance
        /// is found it is only collected and the search will not continue in this subtree.
        /// State container instances that are contained in this subtree are not considered.
        /// 
        /// This function CLEARS ALL GIVEN COLLECTIONS!
        /// 
        /// </summary>
        /// <returns>Returns true if at least one container or state machine has been found.</returns>
        public static bool findAllStateContainersAndMachines(RectTransform rootTrans, List<StateContainer> instancesFound, List<BasicMenuStateMachine> subStateMachines)
        {
            // Only descendants of rootTrans are examined, never the root itself, so a machine does
            // not collect itself as a sub machine. An empty root returns false.
            bool foundContainer = false;
            bool foundSomething = false;
            instancesFound.Clear();
            subStateMachines.Clear();
            foreach (RectTransform t in rootTrans)
            {
                searchAllInstances(t, instancesFound, subStateMachines, ref foundSomething);
                // foundSomething is shared by all children, so once any subtree has a hit the
                // result stays true.
                foundContainer = foundContainer ? true : foundSomething;
            }
            return foundContainer;
        }

        static void searchAllInstances<T>(RectTransform trans, List<T> instancesFound, List<BasicMenuStateMachine> subStateMachines, ref bool foundSomething) where T : MonoBehaviour
        {
            if (trans == null)
            {
                Debug.Log("MenuStateSearchUtility: Cannot find instances of "+typeof(T).ToString()+" if the given rootTrans is null! THIS SHOULD NEVER HAPPEN!");
                return;
            }
            T t = trans.GetComponent<T>();
            BasicMenuStateMachine machine = trans.GetComponent<BasicMenuStateMachine>();

            // A container stops the descent, so containers or machines nested inside a container
            // are not collected. A container on the same object takes precedence over a machine.
            if (t != null)
            {
                instancesFound.Add(t);
                foundSomething = true;
            }
            else if (machine != null)
            {
                subStateMachines.Add(machine);
                foundSomething = true;
            }
            else
            {
                foreach (RectTransform root in trans)
                {
                    searchAllInstances(root, instancesFound, subStateMachines, ref foundSomething);
                }
            }
        }

    }
}
