/*
 * Toggle that shows its state through text color and an outline. The text's original color is
 * captured once as the inactive color. On each change the toggle picks the active or inactive
 * color, enables the outline only when on, and then passes the change to the base.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyriTec {
	public class UIBusToggle : UIToggle {
		[SerializeField]
		private Text textElement;
		[SerializeField]
		private Outline outline;
		[SerializeField]
		private Color activeColor;
		private Color inactiveColor;
		private bool _colorSetFromTextElem = false;
		
		protected override void onAwake() {
			base.onAwake();
		    setInactiveColorFromTextElem();
		}
		
		protected override void onValueChanged(bool state) {
            // The flag limits the capture to whichever of awake or the first change runs first, so
            // a later active color is never stored as the inactive color.
            setInactiveColorFromTextElem();
            if (textElement) {
				textElement.color = state ? activeColor : inactiveColor;
			}
			if (outline) {
				outline.enabled = state;
			}
			base.onValueChanged(state);
		}

        private void setInactiveColorFromTextElem() {
            if (!_colorSetFromTextElem) {
                _colorSetFromTextElem = true;
                if (textElement) {
                    inactiveColor = textElement.color;
                }
            }
        }
	}
}
