// Stand-in for Rewired (input): enums, actions and input behaviours.
using System.Globalization;
using System.Xml.Linq;

namespace Rewired {
	public enum ControllerType { Keyboard, Mouse, Joystick }
	public enum ControllerElementType { Axis, Button }
	public enum InputActionType { Axis, Button }
	public enum AxisRange { Full, Positive, Negative }
	public enum AxisType { None, Normal, Split }
	public enum Pole { Positive, Negative }
	public enum ModifierKeyFlags { None }

	public class InputAction {
		public int id;
		public string name;
		public InputActionType type;
		public int behaviorId;
		public string positiveDescriptiveName;
		public string negativeDescriptiveName;
	}

	public class InputBehavior {
		public int id;
		public float joystickAxisSensitivity = 1f;
		public float mouseXYAxisSensitivity = 1f;

		public string ToXmlString() {
			return new XElement("InputBehavior", new XAttribute("id", id),
				new XAttribute("joystickAxisSensitivity", joystickAxisSensitivity.ToString("R", CultureInfo.InvariantCulture)),
				new XAttribute("mouseXYAxisSensitivity", mouseXYAxisSensitivity.ToString("R", CultureInfo.InvariantCulture))).ToString();
		}

		public bool ImportXmlString(string xml) {
			XElement e = XElement.Parse(xml);
			joystickAxisSensitivity = float.Parse((string)e.Attribute("joystickAxisSensitivity"), CultureInfo.InvariantCulture);
			mouseXYAxisSensitivity = float.Parse((string)e.Attribute("mouseXYAxisSensitivity"), CultureInfo.InvariantCulture);
			return true;
		}
	}
}
