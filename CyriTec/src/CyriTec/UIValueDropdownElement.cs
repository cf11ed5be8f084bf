/*
 * Dropdown entry with a typed value; setElement stores the value and refreshes the label from the
 * subclass's string conversion.
 */
namespace CyriTec
{
    public abstract class UIValueDropdownElement<T> : UIBasicDropdownElement
    {
        private T elementValue;

        public T Value { get { return this.elementValue; } }

        protected abstract string elementValueToString();

        public void setElement(T element)
        {
            this.elementValue = element;

            this.setElementTextValue(this.elementValueToString());
        }
    }
}
