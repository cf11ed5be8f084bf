/*
 * Adds a serialized localization key to an input element; a tooltip is shown only when the key is
 * neither None nor NotSet, and its text comes from Language.Get.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CyriTec
{
  public abstract class UIBasicTooltipInputElement<E, T> : UIBasicInputElement<E, T>, IUIMouseEventProxy, IUITooltipElement where E : UIBehaviour
  {
    [SerializeField]
    private GARRETRALocaKey tooltipLoca = GARRETRALocaKey.Consts.None;

    public virtual string getTooltip() => Language.Get(this.tooltipLoca);

    public void setTooltip(GARRETRALocaKey key) => this.tooltipLoca = key;

    public virtual bool shouldShowTooltip()
    {
      return this.tooltipLoca != GARRETRALocaKey.Consts.None && this.tooltipLoca != GARRETRALocaKey.Consts.NotSet;
    }
  }
}
