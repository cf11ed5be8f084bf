/*
 * Game state that runs while the notepad tablet is open. On entry it remembers the state to return
 * to, hides the driven bus's notepad objects, mutes vehicle audio, slows time almost to a stop and
 * opens the tablet on the requested tab. Each frame it keeps the cursor free and closes on a fresh
 * press of the Map button. On exit it undoes these changes and records the closing time.
 */
using System.Collections;
using UnityEngine;

public class NotepadStateController : GameMainState
{

    public enum Tab
    {
        CurrentRun = 0,
        Map = 1,
        Options = 2
    }

    IEnumerator _openUpRoutine;

    private NotepadBehavior _inBusNotepad;

    private bool _wasUp;

    /// <summary>
    /// Tab opened on the next entry; the Options value falls to the default case, which turns the
    /// tablet on without a specific state.
    /// </summary>
    private Tab _initState = Tab.Options;

    private GameMainState _prevState;

    private float _lastTimeClosed = -1;

    public void setInitState(Tab show)
    {
        _initState = show;
    }

    public float getLastTimeClosed()
    {
        return _lastTimeClosed;
    }

    public override void onEntry(IGarretraFSMState from)
    {
        // Re-entering from itself or from the feedback state keeps the earlier _prevState, so
        // close still returns to the state that was active before the notepad.
        if (from is NotepadStateController || from is SendFeedbackMainState)
        {
            // do nothing
        }
        else
        {
            _prevState = (GameMainState)from;
        }

        Registry.inManagementMode = false;

        Bus currBus = Registry.player.getDrivenVehicle() as Bus;
        if (currBus != null)
        {
            _inBusNotepad = currBus.GetComponentInChildren<NotepadBehavior>();
        }

        _wasUp = false;
        _openUpRoutine = startupCo();
        StartCoroutine(_openUpRoutine);
    }


    private IEnumerator startupCo()
    {

        if (_inBusNotepad != null)
        {
            _inBusNotepad.show(false);
        }

        Registry.Session.vehicleVolumeMultiplier = 0.0f;
        yield return null;

        int iterations = 0;
        float transitionDuration = (float)iterations;        
        for (int i = 0; i < iterations; i++)
        {
            float val = Mathf.Clamp01((float)(iterations - i) / transitionDuration);
            GARRETRATime.setTimescaleModifier("NotepadState", val);
            yield return null;
        }
        // The modifier 0.001 nearly freezes game time while the notepad is open; onExit restores
        // it to 1.
        GARRETRATime.setTimescaleModifier("NotepadState", 0.001f);

        switch (_initState)
        {
            case Tab.Map:
                TabletMenuStateMachine.inst.turnOn<TabletMenuMapState>();
                break;
            case Tab.CurrentRun:
                TabletMenuStateMachine.inst.turnOn<TabletMenuBalanceState>();
                break;
            default:
                TabletMenuStateMachine.inst.turnOn();
                break;
        }
    }

    public override void onUpdate()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        // Was thumb button not it was down once => Set "wasUp"
        if (!_wasUp)
        {            
            // Map must be seen released once before a press counts, so the press that opened the
            // notepad cannot close it during the same hold.
            _wasUp = !InputSetup.GetButton("Map");
        }




        // Closing via Map is ignored while the tablet shows its online state.
        if (_wasUp && InputSetup.GetButtonDown("Map") && !(CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getCurrentState() == TabletMenuStateMachine.inst.getStateInstance<TabletMenuOnlineState>()))
        {
            close();
        }

    }

    public override void onExit()
    {
        if (_openUpRoutine != null)
        {
            StopCoroutine(_openUpRoutine);
        }
        _openUpRoutine = null;

        // The bool check on gameObject skips a bus notepad whose object has already been
        // destroyed.
        if (_inBusNotepad != null && _inBusNotepad.gameObject)
        {
            _inBusNotepad.show(true);
        }

        GARRETRATime.setTimescaleModifier("NotepadState", 1.0f);
        Registry.Session.vehicleVolumeMultiplier = 1.0f;

        _lastTimeClosed = Time.time;

        if (CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst != null)
            CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.turnOff();
    }

    public void close()
    {
        if (!GARRETRASingleton<GameSessionManager>.inst.isInNotepad()) return;

        // In the demo, a completed route leads to company management instead of the stored
        // previous state.
        if (Config.data.isDemoVersion && Registry.Session.routeCompleted)
        {
            GARRETRASingleton<GameSessionManager>.inst.switchToCompanyManagement();
        }
        else
        {
            if (_prevState != null)
            {
                GARRETRASingleton<GameSessionManager>.inst.prepareStateTransition(_prevState);
            }
            else
            {
                Debug.LogError(
                    "No prev-state was set for this menu! This should NEVER EVER happen! Switching to Ingame now.");
                GARRETRASingleton<GameSessionManager>.inst.switchToIngame();
            }
        }
    }
}
