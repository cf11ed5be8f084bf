using UnityEngine;

/// <summary>
/// Base script for all Bus simulator UI menus
/// </summary>
public abstract class BasicBusMenuState : CyriTec.BasicMenuState
{
    [SerializeField]
    private bool _showStatusBar = true; //show status bar in this menu

    protected override void onEnable()
    {
        // Each menu sets status bar visibility when enabled. This is skipped while no tablet state
        // machine exists.
        if (TabletMenuStateMachine.inst != null)
        {
            TabletMenuStateMachine.inst.showStatusBar(_showStatusBar);
        }
    }
}
