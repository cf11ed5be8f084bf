/*
 * Wraps a Unity Slider, reporting each value change to the input listeners and, if a Text is
 * assigned, writing the value into it.
 */
using HeavyDutyInspector;
using UnityEngine;
using UnityEngine.UI;

namespace CyriTec
{
  [RequireComponent(typeof (UnityEngine.UI.Slider))]
  public class UISlider : UIBasicTooltipInputElement<UnityEngine.UI.Slider, float>
  {
    [SerializeField]
    protected UnityEngine.UI.Text valueText;
    [HideConditional("valueText")]
    [SerializeField]
    protected string valueTextFormat = "F";

    protected override void onAwake()
    {
      base.onAwake();
      this.Element.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<float>(this.onValueChange));
    }

    protected virtual void onValueChange(float value)
    {
      this.updateText(value);
      this.notifyListeners(value);
    }

    public virtual void setValue(float value)
    {
      this.updateText(value);
      // Setting the slider's value fires its onValueChanged when the value differs, which updates
      // the text again and notifies listeners.
      this.Element.value = value;
    }

    protected virtual void updateText(float value)
    {
      if (!(bool) (UnityEngine.Object) this.valueText)
        return;
      // Whole-number sliders truncate, so 3.7 shows as 3; otherwise the format string is used, and
      // an empty one falls back to the fixed-point format F.
      this.valueText.text = !this.Element.wholeNumbers ? value.ToString(!(this.valueTextFormat != string.Empty) ? "F" : this.valueTextFormat) : ((int) value).ToString();
    }

    protected override bool isElementInteractable(out bool successful)
    {
      successful = (bool) (UnityEngine.Object) this.Element;
      return successful && this.Element.interactable;
    }

    protected override void _setInteractable(bool interactable)
    {
      this.Element.interactable = interactable;
    }
  }
}
