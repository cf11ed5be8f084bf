/*
 * Gives an event element with no input value a localized tooltip, read through Language.Get and
 * shown only when its key is neither None nor NotSet; the methods are virtual so subclasses can
 * override them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CyriTec
{
  public class UITooltipElement : UIEventElement, IUIMouseEventProxy, IUITooltipElement
  {
    [SerializeField]
    private GARRETRALocaKey tooltipLoca = GARRETRALocaKey.Consts.None;

    public virtual string getTooltip()
    {
      return Language.Get(this.tooltipLoca);
    }

    public void setTooltip(GARRETRALocaKey key) => this.tooltipLoca = key;

    public virtual bool shouldShowTooltip()
    {
      return this.tooltipLoca != GARRETRALocaKey.Consts.None && this.tooltipLoca != GARRETRALocaKey.Consts.NotSet;
    }
  }
}
