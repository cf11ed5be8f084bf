/*
 * Wraps a Unity Scrollbar: value changes go to the input listeners, mouse-wheel scrolls over the
 * bar move it, and with auto-hide on the object deactivates itself while the handle covers the
 * whole track. Size changes come through a dimension-change component on the handle, which both
 * re-checks hiding and informs size-change subscribers. Visibility changes on an active object are
 * deferred to the end of the frame, with at most one pending at a time.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyriTec
{
  [RequireComponent(typeof (Scrollbar))]
  public class UIScrollbar : UIBasicInputElement<Scrollbar, float>
  {
    [SerializeField]
    private bool autoHide;
    private UIScrollbar.SizeChangeCallback onSizeChange;
    private RectTransformDimensionChangeDelegate dimChangeDelegate;
    private bool hidden;
    private bool visibilityUpdatePending;

    public void setAutoHide(bool autoHide)
    {
      if (autoHide == this.autoHide)
        return;
      this.autoHide = autoHide;
      this.updateHiddenState();
    }

    protected override void onAwake()
    {
      base.onAwake();
      this.Element.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<float>(this.onValueChange));
      // Reuses a dimension-change component already on the handle and adds one only if none is
      // there.
      this.dimChangeDelegate = this.Element.handleRect.GetComponent<RectTransformDimensionChangeDelegate>();
      if (this.dimChangeDelegate == null)
        this.dimChangeDelegate = this.Element.handleRect.gameObject.AddComponent<RectTransformDimensionChangeDelegate>();
      this.dimChangeDelegate.registerDelegate(new Action<RectTransform>(this.onHandleDimensionChange));
      this.registerPointerEventListener(EventTriggerType.Scroll, new Action<PointerEventData>(this.onScroll));
    }

    protected override void onEnable()
    {
      base.onEnable();
      // Deactivation stops any queued coroutine, so none can still be pending here.
      this.visibilityUpdatePending = false;
      this.updateHiddenState();
    }

    private void onScroll(PointerEventData data)
    {
      Scrollbar element = this.Element;
      // Moves by one bar size per wheel step: with size 0.25 and scrollDelta.y 1 the value rises
      // by 0.25. The Scrollbar clamps the result to 0..1 and fires onValueChanged.
      element.value = element.value + this.Element.size * data.scrollDelta.y;
    }

    protected override void onDestroy()
    {
      if (!(this.dimChangeDelegate != null))
        return;
      this.dimChangeDelegate.unregisterDelegate(new Action<RectTransform>(this.onHandleDimensionChange));
    }

    private void onHandleDimensionChange(RectTransform rect)
    {
      this.updateHiddenState();
      if (this.onSizeChange == null)
        return;
      this.onSizeChange(this, this.Element.size);
    }

    private void updateHiddenState()
    {
      // The bar is hidden when size is within about 0.001 of 1, meaning the handle fills the
      // track; float error near 1 still counts as full.
      if (this.autoHide)
        this.hidden = (double) this.Element.size >= 0.999000012874603 && (double) this.Element.size <= 1.0009999871253967;
      else if (this.hidden)
        this.hidden = false;
      this.updateVisibility();
    }

    private void updateVisibility()
    {
      // An inactive object cannot run coroutines, so the state is applied at once; this immediate
      // path is what lets setAutoHide bring back a deactivated bar.
      if (this.gameObject.activeInHierarchy)
      {
        // A queued coroutine reads hidden only when it runs, so later changes in the same frame
        // are still applied by it.
        if (this.visibilityUpdatePending)
          return;
        this.StartCoroutine(this.updateVisibilityCo());
      }
      else
        this.updateVisibilityNow();
    }

    private IEnumerator updateVisibilityCo()
    {
      this.visibilityUpdatePending = true;
      yield return new WaitForEndOfFrame();
      this.gameObject.SetActive(!this.hidden);
      this.visibilityUpdatePending = false;
    }

    private void updateVisibilityNow() => this.gameObject.SetActive(!this.hidden);

    private void onValueChange(float value) => this.notifyListeners(value);

    protected override bool isElementInteractable(out bool successful)
    {
      successful = (bool) (UnityEngine.Object) this.Element;
      return successful && this.Element.interactable;
    }

    protected override void _setInteractable(bool interactable)
    {
      this.Element.interactable = interactable;
    }

    public void registerOnSizeChange(UIScrollbar.SizeChangeCallback del)
    {
      this.onSizeChange += del;
    }

    public void unregisterOnSizeChange(UIScrollbar.SizeChangeCallback del)
    {
      this.onSizeChange -= del;
    }

    public delegate void SizeChangeCallback(UIScrollbar sender, float size);
  }
}
