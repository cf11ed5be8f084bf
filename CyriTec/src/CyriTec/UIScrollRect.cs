/*
 * Wraps a ScrollRect and gives each assigned scrollbar a UIScrollbar component, adding one where
 * it is missing. When autoHideScrollbars is set, it turns on auto-hiding for those scrollbars. All
 * of this runs once in onAwake, so changing the flag later has no effect here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyriTec
{
    [RequireComponent(typeof(ScrollRect))]
    public class UIScrollRect : UIBasicElement<ScrollRect>
    {
        private UIScrollbar horizontalUiScrollbar;
        private UIScrollbar verticalUiScrollbar;

        [Tooltip("If set true, then the scrollbars will be hidden as long as there is nothing to scroll.")]
        public bool autoHideScrollbars = true;

        protected override void onAwake()
        {
            horizontalUiScrollbar = getUIScrollbar(Element.horizontalScrollbar);
            if (horizontalUiScrollbar != null && autoHideScrollbars)
            {
                horizontalUiScrollbar.setAutoHide(autoHideScrollbars);
            }
            verticalUiScrollbar = getUIScrollbar(Element.verticalScrollbar);
            if (verticalUiScrollbar != null && autoHideScrollbars)
            {
                verticalUiScrollbar.setAutoHide(autoHideScrollbars);
            }
        }

        /// <summary>
        /// Returns null for an unassigned scrollbar. Otherwise returns the existing UIScrollbar or
        /// a newly added one.
        /// </summary>
        private UIScrollbar getUIScrollbar(Scrollbar scrollbar)
        {
            if(scrollbar != null)
            {
                UIScrollbar hScrollbar = scrollbar.GetComponent<UIScrollbar>();
                if (hScrollbar == null)
                {
                    hScrollbar = scrollbar.gameObject.AddComponent<UIScrollbar>();
                }
                return hScrollbar;
            }
            return null;
        }
    }
}
