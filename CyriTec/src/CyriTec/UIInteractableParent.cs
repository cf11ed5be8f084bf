/*
 * Pushes an interactable flag down the transform tree to UI components, passing itself as sender
 * so that each child records it as a blocker while the flag is false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CyriTec
{
  public abstract class UIInteractableParent : GARRETRAMonoBehaviour, IUIInteractable
  {
    protected bool _interactable = true;
    private HashSet<IUIInteractable> blockingElements = new HashSet<IUIInteractable>();

    public void setInteractable(bool interactable) => this.setInteractable(interactable, (IUIInteractable) this);

    public void setInteractable(bool interactable, IUIInteractable sender)
    {
      // Its own flag changes when set to false, but when set to true only if the blocking set is
      // empty.
      if (this._interactable != interactable && (!interactable || this.blockingElements.Count <= 0))
        this._interactable = interactable;
      this.changeInteractability(this.transform, interactable, sender);
    }

    private void changeInteractability(Transform trans, bool interactable, IUIInteractable sender)
    {
      foreach (Transform tran in trans)
      {
        UIBase[] components = tran.GetComponents<UIBase>();
        foreach (UIBase uiBase in components)
        {
          if (uiBase is IUIInteractable)
            ((IUIInteractable) uiBase).setInteractable(interactable, sender);
        }
        // Descent stops at any child that carries a UIBase; only children without one are searched
        // deeper.
        if (components.Length <= 0)
          this.changeInteractability(tran, interactable, sender);
      }
    }
  }
}
