/*
 * Adds to a UI element a listener list for input values of type T and an interactability state
 * that combines the element's own flag with a set of outside blockers. Subclasses read and write
 * the wrapped component's interactable flag through the two abstract methods, and call
 * notifyListeners when input arrives. That call reaches both the plain callbacks and the callbacks
 * that also get the sending GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CyriTec
{
  public abstract class UIBasicInputElement<E, T> : UIBasicElement<E>, IUIInteractable where E : UIBehaviour
  {
    protected bool _isInteractable = true;
    private UIBasicInputElement<E, T>.UICallback _onInput;
    private UIBasicInputElement<E, T>.UICallbackSender _onInputSender;
    /// <summary>
    /// Holds every other sender, such as a UIInteractableParent, whose last request was false; the
    /// element is interactable only while this set is empty and _isInteractable is true.
    /// </summary>
    private HashSet<IUIInteractable> _blockingElements = new HashSet<IUIInteractable>();
    /// <summary>
    /// Stays false while isElementInteractable reports no component, so each setInteractable call
    /// retries the read.
    /// </summary>
    private bool _interactableSet;

    protected abstract bool isElementInteractable(out bool successful);

    protected abstract void _setInteractable(bool interactable);

    public void setInteractable(bool interactable)
    {
      if (!this._interactableSet)
        this.retrieveInteractability();
      if (interactable == this._isInteractable)
        return;
      this._isInteractable = interactable;
      this.setInteractable(interactable, (IUIInteractable) this);
    }

    public void setInteractable(bool interactable, IUIInteractable sender)
    {
      if (!this._interactableSet)
        this.retrieveInteractability();
      // Example: own flag true and a parent sends false, so the parent joins the set and the
      // element turns off; when that parent later sends true it leaves the set and the element
      // turns back on.
      if (sender != this)
      {
        if (!interactable)
          this._blockingElements.Add(sender);
        else
          this._blockingElements.Remove(sender);
      }
      this._setInteractable(this._isInteractable && this._blockingElements.Count <= 0);
    }

    protected override void onAwake()
    {
      base.onAwake();
      if (this._interactableSet)
        return;
      this.retrieveInteractability();
    }

    private void retrieveInteractability()
    {
      this._isInteractable = this.isElementInteractable(out this._interactableSet);
    }

    protected void notifyListeners(T value)
    {
      if (this._onInput != null)
        this._onInput(value);
      if (this._onInputSender == null)
        return;
      this._onInputSender(value, this.gameObject);
    }

    public void registerOnInput(UIBasicInputElement<E, T>.UICallback callbackMethod)
    {
      this._onInput += callbackMethod;
    }

    public void unregisterOnInput(UIBasicInputElement<E, T>.UICallback callbackMethod)
    {
      this._onInput -= callbackMethod;
    }

    public void registerOnInput(UIBasicInputElement<E, T>.UICallbackSender callbackMethod)
    {
      this._onInputSender += callbackMethod;
    }

    public void unregisterOnInput(UIBasicInputElement<E, T>.UICallbackSender callbackMethod)
    {
      this._onInputSender -= callbackMethod;
    }

    public delegate void UICallback(T value);

    public delegate void UICallbackSender(T value, GameObject sender);
  }
}
