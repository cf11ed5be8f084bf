/*
 * Wraps a Unity InputField and reports its text in two ways: input listeners get the final text
 * when editing ends, while value-change callbacks get every intermediate change. Submit listeners
 * go to the base-event table and run from OnSubmit.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyriTec
{
  [RequireComponent(typeof (InputField))]
  public class UIInputField : UIBasicInputElement<InputField, string>
  {
    private Action<string> _onValueChange;

    public void registerOnSubmit(Action<BaseEventData> del)
    {
      this.registerBaseEventListener(EventTriggerType.Submit, del);
    }

    public void unregisterOnSubmit(Action<BaseEventData> del)
    {
      this.unregisterBaseEventListener(EventTriggerType.Submit, del);
    }

    /// <summary>
    /// Called on every text change, whereas registerOnInput callbacks fire only when editing ends.
    /// </summary>
    public void registerOnValueChange(Action<string> callback) => this._onValueChange += callback;

    public void unregisterOnValueChange(Action<string> callback)
    {
      this._onValueChange -= callback;
    }

    protected override void onAwake()
    {
      base.onAwake();
      this.Element.onEndEdit.AddListener(new UnityEngine.Events.UnityAction<string>(this.onEndEdit));
      this.Element.onValueChange.AddListener(new UnityEngine.Events.UnityAction<string>(this.onValueChange));
    }

    protected override void onDestroy()
    {
      // Removes every listener on these two events, including any added by other code, not only
      // the two added in the awake hook.
      this.Element.onEndEdit.RemoveAllListeners();
      this.Element.onValueChange.RemoveAllListeners();
      base.onDestroy();
    }

    private void onValueChange(string value)
    {
      if (this._onValueChange == null)
        return;
      this._onValueChange(value);
    }

    private void onEndEdit(string msg) => this.notifyListeners(msg);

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
  }
}
