/*
 * Builds the mod pack list on entry and holds button handlers only while the state is active. Done
 * returns to the companies menu, and Turn off deactivates every mod and rebuilds the list.
 */
using UnityEngine;
using CyriTec;
using UnityEngine.UI;

public class ModMenuState : BasicMenuState
{
    [SerializeField]
    private UIButton doneButton;
    [SerializeField]
    private UIButton turnOffButton;
    [SerializeField]
    private ModPackEntriesController entriesController;

    protected override void onEnter()
    {
        // Handlers are registered on each enter and removed in onLeave, so repeated visits don't
        // add duplicates.
        doneButton.registerOnInput(onCancelClicked);
        turnOffButton.registerOnInput(onTurnOffClicked);
        entriesController.fillModPackList();
    }

    protected override void onLeave()
    {
        doneButton.unregisterOnInput(onCancelClicked);
        turnOffButton.unregisterOnInput(onTurnOffClicked);
    }

    void onCancelClicked(byte value)
    {
        SingletonMenuStateMachine<MainMenuStateMachine>.inst.switchToState<CompaniesMenuState>();
    }

    void onTurnOffClicked(byte value)
    {
        entriesController.setActiveAll(false);
    }
}
