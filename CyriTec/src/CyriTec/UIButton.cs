/*
 * Wraps a Unity Button: each click from its onClick event goes to the input listeners. Pairs of
 * register and unregister methods put drag, press, release, click and scroll listeners into the
 * pointer-event table under the matching event type. Interactability is read from and written to
 * the Button's own interactable flag.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyriTec
{
  [RequireComponent(typeof (Button))]
  public class UIButton : UIBasicTooltipInputElement<Button, byte>
  {
    protected override void onAwake()
    {
      base.onAwake();
      // The listener is added only in the awake hook, so clicks before that hook has run are not
      // forwarded.
      Element.onClick.AddListener(new UnityEngine.Events.UnityAction(this.onClick));
    }

    /// <summary>
    /// The button has no value to report, so every input listener gets the byte 0.
    /// </summary>
    private void onClick() => this.notifyListeners((byte) 0);

    protected override bool isElementInteractable(out bool successful)
    {
      // Unity's bool conversion is false for a missing or destroyed Button, which leaves the
      // retrieval flag unset and makes the result false.
      successful = (bool) (UnityEngine.Object) this.Element;
      return successful && this.Element.interactable;
    }

    protected override void _setInteractable(bool interactable)
    {
      // Without a Button the request is dropped, though the combined state is still kept in the
      // base class.
      if (!(bool) (UnityEngine.Object) this.Element)
        return;
      this.Element.interactable = interactable;
    }

    public void registerOnBeginDrag(Action<PointerEventData> del)
    {
      this.registerPointerEventListener(EventTriggerType.BeginDrag, del);
    }

    public void unregisterOnBeginDrag(Action<PointerEventData> del)
    {
      this.unregisterPointerEventListener(EventTriggerType.BeginDrag, del);
    }

    public void registerOnDrag(Action<PointerEventData> del)
    {
      this.registerPointerEventListener(EventTriggerType.Drag, del);
    }

    public void unregisterOnDrag(Action<PointerEventData> del)
    {
      this.unregisterPointerEventListener(EventTriggerType.Drag, del);
    }

    public void registerOnEndDrag(Action<PointerEventData> del)
    {
      this.registerPointerEventListener(EventTriggerType.EndDrag, del);
    }

    public void unregisterOnEndDrag(Action<PointerEventData> del)
    {
      this.unregisterPointerEventListener(EventTriggerType.EndDrag, del);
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

    /// <summary>
    /// Runs from the OnPointerClick handler in UIEventElement, separate from the onClick path that
    /// feeds registerOnInput listeners.
    /// </summary>
    public void registerOnPointerClick(Action<PointerEventData> del)
    {
      this.registerPointerEventListener(EventTriggerType.PointerClick, del);
    }

    public void unregisterOnPointerClick(Action<PointerEventData> del)
    {
      this.unregisterPointerEventListener(EventTriggerType.PointerClick, del);
    }

    public void registerOnScroll(Action<PointerEventData> del)
    {
      this.registerPointerEventListener(EventTriggerType.Scroll, del);
    }

    public void unregisterOnScroll(Action<PointerEventData> del)
    {
      this.unregisterPointerEventListener(EventTriggerType.Scroll, del);
    }
  }
}
