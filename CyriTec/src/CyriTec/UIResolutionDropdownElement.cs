/*
 * Dropdown entry that holds a screen resolution, labelled as width, separator and height, for
 * example 1920x1080 with the default separator.
 */
using UnityEngine;

namespace CyriTec
{
    public class UIResolutionDropdownElement : UIValueDropdownElement<Resolution>
    {
        [SerializeField]
        private string separator = "x";

        protected override string elementValueToString()
        {
            return this.Value.width.ToString() + this.separator + this.Value.height.ToString();
        }

        #region Implemented UIDropdownElement

        /// <summary>
        /// Compares width and height only; other fields of Resolution are ignored.
        /// </summary>
        public override bool isSame(UIBasicDropdownElement other)
        {
            UIResolutionDropdownElement CS_other = other as UIResolutionDropdownElement;
            if (CS_other == null)
            {
                return false;
            }

            if (CS_other.Value.width != this.Value.width || CS_other.Value.height != this.Value.height)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts a Resolution, compared by width and height, or a string compared with this
        /// entry's label, so "1280x720" matches when the separator is "x".
        /// </summary>
        public override bool represents(object value)
        {
            if(value is Resolution)
            {
                return this.Value.width == ((Resolution)value).width && this.Value.height == ((Resolution)value).height;    
            }
            string CS_value = value as string;
            return CS_value != null && CS_value.Equals(this.elementValueToString());
        }
        #endregion
    }
}
