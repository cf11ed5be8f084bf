/*
 * Base for dropdown entries: a button with a text label, plus abstract checks against another
 * entry and against a value, which UIBasicDropdown uses for selection.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyriTec
{
    public abstract class UIBasicDropdownElement : UIButton
    {
        [SerializeField]
        private Text elementText;

        public abstract bool isSame(UIBasicDropdownElement other);

        public abstract bool represents(object value);

        protected void setElementTextValue(string value)
        {
            this.elementText.text = value;
        }

        public Text getElementText()
        {
            return this.elementText;
        }

        public string getElementString()
        {
            return this.elementText.text;
        }
    }
}
