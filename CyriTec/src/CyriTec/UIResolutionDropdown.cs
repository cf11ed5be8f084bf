/*
 * Supplies the screen-resolution data for the base dropdown. The base calls getElementCount to
 * learn how many copies of the prefab from getPrefab to create, then afterElementsCreated gives
 * the i-th created element the i-th resolution. Both methods read the cached Resolutions list, so
 * the count and the values come from the same data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyriTec;
using UnityEngine;


namespace CyriTec
{
    /// <summary>
    /// Lists screen resolutions within optional width and height limits, smallest first.
    /// </summary>
    public class UIResolutionDropdown : UIBasicDropdown<UIResolutionDropdownElement, Resolution>
    {
        [Header("Resolution restriction")]
        [SerializeField]
        private int minWidth = -1;

        [SerializeField]
        private int maxWidth = -1;

        [SerializeField]
        private int minHeight = -1;

        [SerializeField]
        private int maxHeight = -1;

        [SerializeField, Header("Element Settings")]
        private UIResolutionDropdownElement elementPrefab;

        private bool resolutionsInit = false;
        private List<Resolution> resolutions = new List<Resolution>();

        private ReadOnlyCollection<Resolution> Resolutions
        {
            get
            {
                // Built once on first access; later changes to the limits or to Screen.resolutions
                // are not picked up.
                if (!this.resolutionsInit)
                {
                    Resolution[] resolutions = Screen.resolutions;
                    // Sorted by width, then height; for example, 1280x1024, then 1920x1080, then
                    // 1920x1200.
                    Array.Sort(resolutions, this.compareResolutions);

                    // Negative limits mean no limit and are replaced in place with 0 or
                    // int.MaxValue. For example, maxWidth -1 becomes int.MaxValue, so the
                    // serialized fields hold the open bounds from then on.
                    this.minWidth = this.minWidth >= 0 ? this.minWidth : 0;
                    this.maxWidth = this.maxWidth >= 0 ? this.maxWidth : int.MaxValue;
                    this.minHeight = this.minHeight >= 0 ? this.minHeight : 0;
                    this.maxHeight = this.maxHeight >= 0 ? this.maxHeight : int.MaxValue;

                    // The duplicate check compares each candidate only with the last kept entry.
                    // This works because the array is already sorted, so entries with the same
                    // width and height sit next to each other and only the first of them is kept.
                    for (int i = 0; i < resolutions.Length; i++)
                    {
                        // All four limits are inclusive.
                        if (resolutions[i].width >= this.minWidth &&
                            resolutions[i].width <= this.maxWidth &&
                            resolutions[i].height >= this.minHeight &&
                            resolutions[i].height <= this.maxHeight &&
                            (this.resolutions.Count == 0 ||
                             this.compareResolutions(this.resolutions[this.resolutions.Count - 1], resolutions[i]) != 0))
                        {
                            this.resolutions.Add(resolutions[i]);
                        }
                    }
                    this.resolutionsInit = true;
                }

                return this.resolutions.AsReadOnly();
            }

        }

        /// <summary>
        /// Orders by width and uses height only when widths are equal.
        /// </summary>
        private int compareResolutions(Resolution resolution1, Resolution resolution2)
        {
            int result;
            // The assignment inside the condition keeps the width comparison as the result unless
            // it is 0. For 1920x1080 against 1920x1200, the widths tie, so the height comparison
            // decides and returns a negative value.
            if ((result = resolution1.width.CompareTo(resolution2.width)) == 0)
            {
                result = resolution1.height.CompareTo(resolution2.height);
            }

            return result;
        }

        #region Implement Methods

        protected override UIResolutionDropdownElement getPrefab()
        {
            return this.elementPrefab;
        }

        protected override int getElementCount()
        {
            return this.Resolutions.Count;
        }

        protected override void afterElementsCreated(ReadOnlyCollection<UIResolutionDropdownElement> createdElementsList)
        {
            // Indexing createdElementsList by the Resolutions count assumes the base created
            // exactly one element per resolution.
            for (int i = 0; i < this.Resolutions.Count; i++)
            {
                createdElementsList[i].setElement(this.Resolutions[i]);
            }
        }

        #endregion
    }
}
