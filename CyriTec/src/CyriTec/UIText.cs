/*
 * Gives a Text element a localized tooltip. When a substitute parameter has been set, the key is
 * localized with that parameter instead of a plain Language.Get lookup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyriTec
{
  public class UIText : UIBasicElement<Text>, IUIMouseEventProxy, IUITooltipElement
  {
    [SerializeField]
    private GARRETRALocaKey tooltipLocaKey;
    private object _substituteParam;

    public void setTooltip(GARRETRALocaKey tooltipKey) => this.tooltipLocaKey = tooltipKey;

    public string getTooltip()
    {
      return this._substituteParam != null ? this.tooltipLocaKey.localize(this._substituteParam) : Language.Get(this.tooltipLocaKey);
    }

    public bool shouldShowTooltip()
    {
      return this.tooltipLocaKey != GARRETRALocaKey.Consts.NotSet && this.tooltipLocaKey != GARRETRALocaKey.Consts.None;
    }

    public void setSubstituteParam(object o) => this._substituteParam = o;
  }
}
