/*
 * Base for states whose entry, update and exit can be observed through multicast callbacks. Each
 * hook invokes its subscribers, and entry passes them the previous state.
 */
using System;
using UnityEngine;

public abstract class GarretraFSMBaseState : IGarretraFSMState
{
    private Action<IGarretraFSMState> _onEntry;
    private Action _onUpdate;
    private Action _onExit;

    public void registerOnEntry(Action< IGarretraFSMState> cb) { _onEntry += cb; }
    public void unregisterOnEntry(Action<IGarretraFSMState> cb) { _onEntry -= cb; }
    public void registerOnUpdate(Action cb) { _onUpdate += cb; }
    public void unregisterOnUpdate(Action cb) { _onUpdate -= cb; }
    public void registerOnExit(Action cb) { _onExit += cb; }
    public void unregisterOnExit(Action cb) { _onExit -= cb; }

    /// <summary>
    /// Overrides should call the base method, or registered callbacks stop firing; the null check
    /// covers the case of no subscribers.
    /// </summary>
    public virtual void onEntry(IGarretraFSMState from) { if (_onEntry != null) { _onEntry(from); } }
    public virtual void onUpdate() { if (_onUpdate != null) { _onUpdate(); } }
    public virtual void onExit() { if (_onExit != null) { _onExit(); } }
    public virtual void clearCBs()
    {
        _onEntry = null;
        _onUpdate = null;
        _onExit = null;
    }
}
