/*
 * Dropdown of plain strings taken from elementList, with each created element receiving its string
 * in list order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyriTec;
using UnityEngine;

namespace CyriTec
{
    public class UIStringDropdown : UIBasicDropdown<UIStringDropdownElement, string>
    {
        [SerializeField, Header("Element Settings")]
        private UIStringDropdownElement elementPrefab;

        [SerializeField, Header("String Elements"), HeavyDutyInspector.ReorderableList(false, false)]
        private List<string> elementList = new List<string>(4);

        /// <summary>
        /// Replaces the entries and rebuilds the elements immediately; the selection is not
        /// re-applied here, so the label keeps its previous text.
        /// </summary>
        public void setElementList(List<string> newElementList)
        {
            this.elementList.Clear();
            this.elementList.AddRange(newElementList);
            this.updateElementList();
        }

        #region Implement Methods

        protected override UIStringDropdownElement getPrefab()
        {
            return this.elementPrefab;
        }

        protected override int getElementCount()
        {
            return this.elementList.Count;
        }

        protected override void afterElementsCreated(ReadOnlyCollection<UIStringDropdownElement> createdElementsList)
        {
            // Pairs elements with strings by position, so the created list must be at least as
            // long as elementList.
            for (int i = 0; i < this.elementList.Count; i++)
            {
                createdElementsList[i].setElement(this.elementList[i]);
            }
        }

        #endregion
    }
}
