using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A slider for a sensitivity multiplier: positive positions increase it, negative positions use the reciprocal.
/// </summary>
public class UISensitivitySlider : CyriTec.UISlider {

    [Range(2, 20)]
    [SerializeField]
    private float adjustmentRange = 5f;

    /// <summary>
    /// With adjustmentRange 5, the slider spans -4..4, which maps to x0.2..x5.
    /// </summary>
    protected override void onAwake() {
        base.onAwake();

        //Force slider range:
        float absValue = this.adjustmentRange - 1f;
        this.Element.minValue = -absValue;
        this.Element.maxValue = absValue;
    }

    protected override void onValueChange(float value) {
        //Compute raw value:
        float absValue = Mathf.Abs(value) + 1f;
        // Slider 3 gives 4, and slider -3 gives 1/4.
        float realValue = value >= 0 ? absValue : 1f / (absValue);
        
        this.updateText(realValue);

        this.notifyListeners(realValue);
    }
    
    /// <summary>
    /// Inverse of onValueChange. 0.25 gives raw 3, so the slider is set to -3.
    /// </summary>
    public override void setValue(float actualValue) {
        float raw = actualValue >= 1 ? actualValue - 1f : 1f / actualValue - 1f;

        this.Element.value = (actualValue >= 1) ? raw : -raw;

        this.updateText(actualValue);
    }

    protected override void updateText(float value) {
        this.valueText.text = "x" + value.ToString(this.valueTextFormat);
    }
}
