/*
 * Dropdown entry that holds a string and uses it as its label. It matches other entries and values
 * by ordinal string equality; a non-string value matches only when this entry's value is null.
 */
namespace CyriTec
{
    public class UIStringDropdownElement : UIValueDropdownElement<string>
    {
        protected override string elementValueToString()
        {
            return this.Value;
        }

        #region Implemented UIDropdownElement

        public override bool isSame(UIBasicDropdownElement other)
        {
            UIStringDropdownElement CS_other = other as UIStringDropdownElement;
            if (CS_other == null || CS_other.Value != this.Value)
            {
                return false;
            }

            return true;
        }

        public override bool represents(object value)
        {
            string CS_value = value as string;
            return this.Value == CS_value;
        }
        #endregion
    }
}
