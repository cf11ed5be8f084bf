/*
 * Dropdown whose entries are the localization keys in elementList, one element per key. Each
 * created element receives its key in list order and shows the localized text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyriTec;
using UnityEngine;


namespace CyriTec
{
    public class UILocalizedDropdown : UIBasicDropdown<UILocalizedDropdownElement, GARRETRALocaKey>
    {
        [SerializeField, Header("Localized Elements")]
        private List<GARRETRALocaKey> elementList;

        [SerializeField, Header("Element Settings")]
        private UILocalizedDropdownElement elementPrefab;

        #region Implement Methods

        protected override UILocalizedDropdownElement getPrefab()
        {
            return this.elementPrefab;
        }

        protected override int getElementCount()
        {
            return this.elementList.Count;
        }

        /// <summary>
        /// Pairs elements with keys by position, so the created list must be at least as long as
        /// elementList.
        /// </summary>
        protected override void afterElementsCreated(ReadOnlyCollection<UILocalizedDropdownElement> createdElementsList)
        {
            for (int i = 0; i < this.elementList.Count; i++)
            {
                createdElementsList[i].setElement(this.elementList[i]);
            }
        }

        #endregion
    }
}
