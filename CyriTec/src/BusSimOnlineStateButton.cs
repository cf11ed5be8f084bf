/*
 * Lets the online menu state open straight away only when the company is already shared. An
 * unshared company first gets a yes/no dialogue: Yes marks it shared and continues the switch, and
 * No sends the tablet back to its previous state.
 */
using CyriTec;
using UnityEngine;

public class BusSimOnlineStateButton : BusSimStateButton, GARRETRAFriendSingleton<Company>.Friend
{
    [SerializeField] OnlineMenuStateMachine _onlineStateMachine = null;

    /// <summary>
    /// If the company is not shared and the requested state type differs from switchToState, the
    /// method returns without switching.
    /// </summary>
    protected override void onStateSwitch (StateContainer newStateContainer)
    {
        if (newStateContainer == null) return;

        // If already shared, continue
        if (GARRETRAFriendSingleton<Company>.instance<BusSimOnlineStateButton> (this).getCompanyData ().isShared)
        {
            base.onStateSwitch (newStateContainer);
        }
        // If not shared, show warning
        else if (switchToState.Value == newStateContainer.getStateType ())
        {
            // The switch happens later, inside this callback. Dialogue results other than Yes and
            // No leave the current state as it is.
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue (
                (DialogueResult res) =>
                {
                    if (res == DialogueResult.Yes)
                    {
                        // The shared flag is set before the online state machine moves to the
                        // shareholder state and before the base switch runs.
                        GARRETRAFriendSingleton<Company>.instance<BusSimOnlineStateButton> (this).setSharedState (true);
                        _onlineStateMachine.switchToState<OnlineMenuShareholderState> ();
                        base.onStateSwitch (newStateContainer);
                    }
                    // Go to the previous screen
                    else if(res == DialogueResult.No)
                    {
                        SingletonMenuStateMachine<TabletMenuStateMachine>.inst.switchToState (SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getPreviousState());
                    }
                },
                GeneralDialogue.DialogueMode.YesNo,
                BUSLocaKeys.dlg_setCompanyOnline_title,
                BUSLocaKeys.dlg_setCompanyOnline_content);
        }
    }
}
