/*
 * Shows a single serialized menu state without a state machine, activating it on enable and
 * deactivating it on disable.
 */
using UnityEngine;
using CyriTec;

namespace CyriTec
{
    public class SingleStateHandler : GARRETRAMonoBehaviour {

        [SerializeField]
        private BasicMenuState state;
        protected override void onEnable()
        {
            state.setActiveness(true);
        }

        protected override void onDisable()
        {
            state.setActiveness(false);
        }
    }
}
