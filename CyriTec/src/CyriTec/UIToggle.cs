/*
 * Wraps a Unity Toggle and forwards its value changes to the input listeners unless a process-wide
 * flag suppresses them. It also offers group assignment and a subset of pointer listeners.
 * setSelected can force a notification when the state did not change, and setStateWithoutCallbacks
 * changes the state silently.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyriTec
{
  [RequireComponent(typeof (Toggle))]
  public class UIToggle : UIBasicTooltipInputElement<Toggle, bool>
  {
    /// <summary>
    /// Static, so while setStateWithoutCallbacks runs, every toggle's notification is silenced,
    /// including group members the Toggle switches off during the change.
    /// </summary>
    private static bool _notifyListeners = true;

    public void setToggleGroup(ToggleGroup group)
    {
      if (!(bool) (UnityEngine.Object) this.Element)
        return;
      this.Element.group = group;
    }

    public static bool shouldNotifyListeners() => UIToggle._notifyListeners;

    protected override void onAwake()
    {
      base.onAwake();
      this.Element.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<bool>(this.onValueChanged));
    }

    public void setSelected(bool state = true, bool alwaysNotifyListeners = true)
    {
      // stateChanged is true when the state actually changes.
      bool stateChanged = this.Element.isOn != state;
      this.Element.isOn = state;
      // Example: unchanged state with alwaysNotifyListeners true gives one manual notification,
      // and with false gives none. A change on an element that is not active and enabled is
      // notified here; otherwise the Toggle's own event is relied on.
      if (alwaysNotifyListeners && !stateChanged)
      {
        this.onValueChanged(state);
      }
      else
      {
        if (!(stateChanged & !this.Element.isActiveAndEnabled))
          return;
        this.onValueChanged(state);
      }
    }

    public void setStateWithoutCallbacks(bool state)
    {
      try
      {
        UIToggle._notifyListeners = false;
        this.Element.isOn = state;
      }
      finally
      {
        // The finally block restores notifications even if setting isOn throws.
        UIToggle._notifyListeners = true;
      }
    }

    protected virtual void onValueChanged(bool value)
    {
      // A subclass override that skips this check would notify during setStateWithoutCallbacks.
      if (!UIToggle._notifyListeners)
        return;
      this.notifyListeners(value);
    }

    protected override bool isElementInteractable(out bool successful)
    {
      successful = (bool) (UnityEngine.Object) this.Element;
      return successful && this.Element.interactable;
    }

    protected override void _setInteractable(bool interactable)
    {
      if (!(bool) (UnityEngine.Object) this.Element)
        return;
      this.Element.interactable = interactable;
    }

    public void registerOnDrag(Action<PointerEventData> del)
    {
      this.registerPointerEventListener(EventTriggerType.Drag, del);
    }

    public void unregisterOnDrag(Action<PointerEventData> del)
    {
      this.unregisterPointerEventListener(EventTriggerType.Drag, del);
    }

    public void registerOnPointerDown(Action<PointerEventData> del)
    {
      this.registerPointerEventListener(EventTriggerType.PointerDown, del);
    }

    public void unregisterOnPointerDown(Action<PointerEventData> del)
    {
      this.unregisterPointerEventListener(EventTriggerType.PointerDown, del);
    }

    public void registerOnPointerUp(Action<PointerEventData> del)
    {
      this.registerPointerEventListener(EventTriggerType.PointerUp, del);
    }

    public void unregisterOnPointerUp(Action<PointerEventData> del)
    {
      this.unregisterPointerEventListener(EventTriggerType.PointerUp, del);
    }

    public void registerOnPointerClick(Action<PointerEventData> del)
    {
      this.registerPointerEventListener(EventTriggerType.PointerClick, del);
    }

    public void unregisterOnPointerClick(Action<PointerEventData> del)
    {
      this.unregisterPointerEventListener(EventTriggerType.PointerClick, del);
    }
  }
}
