/*
 * Generic button-driven dropdown that creates one element per entry from a prefab inside
 * elementContainer, shows the selected element's text, and opens or closes a list object on click.
 * Subclasses supply the prefab and the element count, and fill values into the created elements in
 * afterElementsCreated. setSelection matches a U value through each element's represents. Elements
 * are built on awake and rebuilt every time the list opens, and onElementSelected is registered on
 * each rebuilt element. A notified selection change informs the base listeners and the
 * index-change callbacks.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CyriTec
{
    [RequireComponent(typeof(Button))]
    public abstract class UIBasicDropdown<T, U> : UIBasicInputElement<Button, T> where T : UIBasicDropdownElement
    {
        /// <summary>
        /// Clamped into range on awake, so -1 selects the first element unless
        /// allowNullStartSelection is set.
        /// </summary>
        [SerializeField]
        private int startSelection = -1;
        [SerializeField]
        private Text selectionText;
        [SerializeField, Tooltip("The object that will be activated when the dropdown is opened.")]
        private RectTransform dropDownListObject;
        [Tooltip("Used to create the elements in it, needs to be empty otherwise!")]
        [SerializeField]
        private RectTransform elementContainer;
        /// <summary>
        /// When set, the dropdown may start with no selection and then shows the text for
        /// nullSelectionLocaKey, or for the object's name if that key is NotSet.
        /// </summary>
        [SerializeField]
        [Header("Default settings")]
        private bool allowNullStartSelection;
        [SerializeField]
        private GARRETRALocaKey nullSelectionLocaKey;

        [Header("Element coloring")]
        [SerializeField]
        private Color normalColor = Color.white;
        [SerializeField]
        private Color highlightedColor = new Color(0.8f, 0.8f, 0.8f, 1f);
        [SerializeField]
        private Color pressedColor = new Color(0.75f, 0.75f, 0.75f, 1f);
        [SerializeField]
        private Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        /// <summary>
        /// Elements in creation order; selection indices refer to this list.
        /// </summary>
        private List<T> _elements = new List<T>();
        private bool _opened = false;
        private T _currentSelection = null;
        private IndexChangeCallback onIndexChange;

        public delegate void IndexChangeCallback(int newIndex);

        public T getSelection()
        {
            return this._currentSelection;
        }

        /// <summary>
        /// Returns -1 when nothing is selected or when the selection is not among the current
        /// elements.
        /// </summary>
        public int getSelectionIndex()
        {
            return this._elements.IndexOf(this._currentSelection);
        }

        /// <summary>
        /// Uses the first element whose represents accepts the value. If none matches, the current
        /// selection is passed on unchanged, so the label stays and false is returned.
        /// </summary>
        public bool setSelection(U selection, bool notify = false)
        {
            bool success = false;

            if(this._elements.Count < 1)
            {
                return success;
            }

            T selectedDropdownItem = this._currentSelection;
            foreach (T element in this._elements)
            {
                if (element.represents(selection))
                {
                    selectedDropdownItem = element;
                    success = true;
                    break;
                }
            }

            this.updateSelection(selectedDropdownItem, notify);
            return success;
        }

        public bool setSelectionIndex(int selectionIndex, bool notify = false)
        {
            if(this._elements.Count < 1)
            {
                return false;
            }

            // Out-of-range indices are clamped, not rejected: with 3 elements, -1 selects index 0
            // and 7 selects index 2.
            int index = Mathf.Clamp(selectionIndex, 0, this._elements.Count - 1);
            this.updateSelection(this._elements[index], notify);

            return true;
        }

        private string getNullSelectionText()
        {
            return Language.Get(this.nullSelectionLocaKey == GARRETRALocaKey.Consts.NotSet ? this.gameObject.name : this.nullSelectionLocaKey.getKey());
        }

        #region Implement/Override Methods

        protected abstract T getPrefab();

        protected override void onAwake()
        {
            base.onAwake();

            // The dropdown list is closed on default
            this.dropDownListObject.gameObject.SetActive(false);

            // Register to element button click
            this.Element.onClick.AddListener(this.onClick);

            // Elements must exist before the start selection below can pick one.
            this.fillElements();

            // select first element if not set
            if (this.allowNullStartSelection && this.startSelection < 0)
            {
                this._currentSelection = null;
                this.selectionText.text = this.getNullSelectionText();
            }
            else
            {
                this.setSelectionIndex(this.startSelection);
            }

            this.registerBaseEventListener(EventTriggerType.Deselect, this.onDeselect);
        }
        #endregion

        private void onClick()
        {
            // The list is rebuilt only when opening, so entry changes made by a subclass appear
            // the next time it opens.
            if (!this._opened)
            {
                this.updateElementList();
            }
            this._opened = !this._opened;
            // An empty list is never shown, although _opened still toggles.
            this.dropDownListObject.gameObject.SetActive(this._opened && this._elements.Count > 0);
        }

        private void onDeselect(BaseEventData eventData)
        {
            // If we click an element, don't close
            PointerEventData pointerEventData = eventData as PointerEventData;
            if (pointerEventData != null)
            {
                RaycastResult raycast = pointerEventData.pointerCurrentRaycast;
                if (raycast.gameObject != null)
                {
                    Transform currentTransform;
                    // Walks from the hit object up through its parents. A hit on the list or on
                    // the dropdown itself resets the event and keeps the list open.
                    for (currentTransform = pointerEventData.pointerCurrentRaycast.gameObject.transform; currentTransform != null; currentTransform = currentTransform.parent)
                    {
                        if (currentTransform == this.dropDownListObject ||
                            currentTransform == this.gameObject.transform)
                        {
                            eventData.Reset();
                            return;
                        }
                    }
                }
            }

            if (this._opened)
            {
                this._opened = false;
                this.dropDownListObject.gameObject.SetActive(this._opened);
            }
        }

        protected void updateElementList()
        {
            // Callbacks are removed from the old elements before the container's children are
            // cleared, and the new elements are registered after fillElements.
            foreach (T element in this._elements)
            {
                element.unregisterOnInput((onElementSelected));
            }

            this._elements.Clear();
            elementContainer.destroyChildren();

            this.fillElements();

            foreach (T element in this._elements)
            {
                element.registerOnInput(onElementSelected);
            }
        }

        private void onElementSelected(byte value, GameObject sender)
        {
            // The sender's own component identifies the chosen element; a sender without one is
            // ignored and the list stays open.
            T dropDownElement = sender.GetComponent<T>();
            if (dropDownElement != null)
            {
                this.updateSelection(dropDownElement, true);
                this._opened = false;
                this.dropDownListObject.gameObject.SetActive(this._opened);
            }
        }

        /// <summary>
        /// Does nothing for the current element, or for null when null selection is not allowed. If
        /// the old and new elements are equal by isSame, for example the same value after a
        /// rebuild, only the reference is swapped, with no label update or notification. Otherwise
        /// the label is updated, and with notify the listeners receive the element and the index
        /// callbacks receive its position.
        /// </summary>
        private void updateSelection(T dropDownElement, bool notify = false)
        {
            if (this._currentSelection == dropDownElement)
            {
                return;
            }

            if (!this.allowNullStartSelection && dropDownElement == null)
            {
                return;
            }

            if (!ReferenceEquals(this._currentSelection, null) && (this._currentSelection.isSame(dropDownElement) || dropDownElement.isSame(this._currentSelection)))
            {
                this._currentSelection = dropDownElement;               
                return;
            }

            this._currentSelection = dropDownElement;
            this.selectionText.text = dropDownElement != null ? dropDownElement.getElementString() : this.getNullSelectionText();
            if (notify)
            {
                this.notifyListeners(dropDownElement);
                if(this.onIndexChange != null)
                {
                    this.onIndexChange(HelperFunctions.FindIndexOf(this._elements, dropDownElement));
                }
            }
        }

        /// <summary>
        /// For each entry, instantiates the prefab under elementContainer in local space, resets
        /// its scale, and applies the configured colors to its button. Instances without a T
        /// component stay in the container but are not added to _elements.
        /// </summary>
        private void fillElements()
        {
            this.beforeElementsCreated();

            int count = this.getElementCount();
            for (int i = 0; i < count; i++)
            {
                T prefabComponent = this.getPrefab();
                GameObject element = Instantiate(prefabComponent.gameObject);
                if (element != null)
                {
                    element.transform.SetParent(this.elementContainer, false);
                    element.transform.localScale = Vector.One;

                    T dropDownItem = element.GetComponent<T>();
                    if (dropDownItem != null)
                    {
                        this._elements.Add(dropDownItem);

                        Button button = dropDownItem.Element;

                        // Custom ColorTint created to keep the default clolor highlighting
                        if (button != null)
                        {
                            // A new ColorBlock replaces the prefab's colors entirely, with
                            // multiplier 1 and a 0.1 second fade.
                            ColorBlock colorTint = new ColorBlock();
                            colorTint.normalColor = this.normalColor;
                            colorTint.highlightedColor = this.highlightedColor;
                            colorTint.pressedColor = this.pressedColor;
                            colorTint.disabledColor = this.disabledColor;
                            colorTint.colorMultiplier = 1;
                            colorTint.fadeDuration = 0.1f;

                            button.colors = colorTint;
                        }
                    }
                }
            }

            // Receives only elements that were created successfully, so it can hold fewer entries
            // than getElementCount.
            this.afterElementsCreated(this._elements.AsReadOnly());
        }

        protected virtual void beforeElementsCreated() { }
        protected abstract int getElementCount();

        protected abstract void afterElementsCreated(ReadOnlyCollection<T> createdElementsList);

        /// <summary>
        /// successful reports whether a button was there to ask; without one, the element counts as
        /// not interactable.
        /// </summary>
        protected override bool isElementInteractable(out bool successful)
        {
            if (this.Element != null)
            {
                successful = true;
                return this.Element.interactable;
            }
            successful = false;
            return false;
        }

        protected override void _setInteractable(bool interactable)
        {
            if (this.Element != null)
            {
                this.Element.interactable = interactable;
            }
        }

        /// <summary>
        /// Callbacks fire only on notified selection changes and receive the new index in
        /// _elements.
        /// </summary>
        public void registerOnIndexChange(IndexChangeCallback del)
        {
            this.onIndexChange += del;
        }


        public void unregisterOnIndexChange(IndexChangeCallback del)
        {
            this.onIndexChange -= del;
        }
    }
}
