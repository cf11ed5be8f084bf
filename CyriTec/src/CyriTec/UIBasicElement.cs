/*
 * Lazily finds and caches the sibling UI component of type E; Unity's null check makes a destroyed
 * one be fetched again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CyriTec
{
  public abstract class UIBasicElement<E> : UIEventElement where E : UIBehaviour
  {
    private E element;

    public E Element
    {
      get
      {
        if ((Object) (object) this.element == (Object) null)
          this.element = this.GetComponent<E>();
        return this.element;
      }
    }
  }
}
