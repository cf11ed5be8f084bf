/*
 * Receives Unity EventSystem callbacks for pointer, drag, scroll, submit and deselect events and
 * hands each one to the delegates registered for that EventTriggerType. Pointer events and plain
 * events live in two separate dictionaries, so a listener must be registered through the method
 * that matches its data type. Every handler is virtual, and a subclass that overrides one must
 * call base to keep that handler's listeners notified.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace CyriTec
{
  /// <summary>
  /// Because it implements the drag and scroll handler interfaces, the event system delivers those
  /// events to this object instead of passing them to a handler higher in the hierarchy.
  /// </summary>
  public abstract class UIEventElement : UIBase, ISubmitHandler, IScrollHandler, IPointerDownHandler, IPointerClickHandler, IDragHandler, IInitializePotentialDragHandler, IPointerUpHandler, IDropHandler, IEndDragHandler, IDeselectHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler
  {
    /// <summary>
    /// Each value is a multicast delegate; after its last listener is removed the key stays with a
    /// null value, which the notify methods skip.
    /// </summary>
    private Dictionary<EventTriggerType, Action<PointerEventData>> _pointerEventDic = new Dictionary<EventTriggerType, Action<PointerEventData>>();
    private Dictionary<EventTriggerType, Action<BaseEventData>> _baseEventDic = new Dictionary<EventTriggerType, Action<BaseEventData>>();

    protected void notifyBaseEventListeners(EventTriggerType type, BaseEventData data)
    {
      // Checking the key first avoids the KeyNotFoundException the indexer throws for a type
      // nobody registered.
      if (!this._baseEventDic.ContainsKey(type) || this._baseEventDic[type] == null)
        return;
      this._baseEventDic[type](data);
    }

    public void OnSubmit(BaseEventData eventData)
    {
      this.notifyBaseEventListeners(EventTriggerType.Submit, eventData);
    }

    protected void registerBaseEventListener(
      EventTriggerType type,
      Action<BaseEventData> del)
    {
      // Seeding the key with null lets += work through the indexer; adding the same delegate twice
      // makes it run twice per event.
      if (!this._baseEventDic.ContainsKey(type))
        this._baseEventDic[type] = (Action<BaseEventData>) null;
      this._baseEventDic[type] += del;
    }

    protected void unregisterBaseEventListener(
      EventTriggerType type,
      Action<BaseEventData> del)
    {
      // Unregistering a type that was never registered does nothing, and removing a delegate that
      // is not in the list leaves the list unchanged.
      if (!this._baseEventDic.ContainsKey(type))
        return;
      this._baseEventDic[type] -= del;
    }

    protected override void notifyPointerEventListeners(
      EventTriggerType type,
      PointerEventData data)
    {
      if (!this._pointerEventDic.ContainsKey(type) || this._pointerEventDic[type] == null)
        return;
      this._pointerEventDic[type](data);
    }

    public override void registerPointerEventListener(
      EventTriggerType type,
      Action<PointerEventData> del)
    {
      if (!this._pointerEventDic.ContainsKey(type))
        this._pointerEventDic[type] = (Action<PointerEventData>) null;
      this._pointerEventDic[type] += del;
    }

    public override void unregisterPointerEventListener(
      EventTriggerType type,
      Action<PointerEventData> del)
    {
      if (!this._pointerEventDic.ContainsKey(type))
        return;
      this._pointerEventDic[type] -= del;
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
      this.notifyPointerEventListeners(EventTriggerType.BeginDrag, eventData);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
      this.notifyPointerEventListeners(EventTriggerType.Drag, eventData);
    }

    public virtual void OnDrop(PointerEventData eventData)
    {
      this.notifyPointerEventListeners(EventTriggerType.Drop, eventData);
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
      this.notifyPointerEventListeners(EventTriggerType.EndDrag, eventData);
    }

    public virtual void OnInitializePotentialDrag(PointerEventData eventData)
    {
      // Sent when a press begins over the object, before any drag starts.
      this.notifyPointerEventListeners(EventTriggerType.InitializePotentialDrag, eventData);
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
      this.notifyPointerEventListeners(EventTriggerType.PointerClick, eventData);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
      this.notifyPointerEventListeners(EventTriggerType.PointerDown, eventData);
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
      this.notifyPointerEventListeners(EventTriggerType.PointerEnter, eventData);
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
      this.notifyPointerEventListeners(EventTriggerType.PointerExit, eventData);
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
      this.notifyPointerEventListeners(EventTriggerType.PointerUp, eventData);
    }

    public virtual void OnScroll(PointerEventData eventData)
    {
      this.notifyPointerEventListeners(EventTriggerType.Scroll, eventData);
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
      this.notifyBaseEventListeners(EventTriggerType.Deselect, eventData);
    }
  }
}
