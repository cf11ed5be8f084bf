/*
 * Dropdown entry that holds a localization key and is labelled with that key's localized text, or
 * with the text for the object's name when the key is NotSet.
 */
namespace CyriTec
{
    public class UILocalizedDropdownElement : UIValueDropdownElement<GARRETRALocaKey>
    {
        protected override string elementValueToString()
        {
            // use the gameObject name for the localization lookup if the set key is the default NotSet key
            return Language.Get(this.Value == GARRETRALocaKey.Consts.NotSet ? this.gameObject.name : this.Value.getKey());
        }

        #region Implemented UIDropdownElement

        /// <summary>
        /// Two entries are the same only when the other is also a localized entry and its key
        /// passes equals against this one.
        /// </summary>
        public override bool isSame(UIBasicDropdownElement other)
        {
            UILocalizedDropdownElement CS_other = other as UILocalizedDropdownElement;
            if (CS_other == null)
            {
                return false;
            }

            if (!CS_other.Value.equals(this.Value))
            {
                return false;
            }

            return true;
        }

        public override bool represents(object value)
        {
            // The argument is cast directly, so a value of another type throws an exception
            // instead of returning false.
            GARRETRALocaKey CS_value = (GARRETRALocaKey)value;
            return this.Value.equals(CS_value);
        }
        #endregion
    }
}
