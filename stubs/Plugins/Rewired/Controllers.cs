// Stand-in for Rewired (input): the controllers. There are a keyboard and a mouse, read from the
// engine stand-in's Input; no joystick is ever connected.
using System;
using UnityEngine;

namespace Rewired {
	public class Controller {
		public int id { get; internal set; }
		public ControllerType type { get; internal set; }
		public string name { get; internal set; }
		public bool isConnected { get; internal set; }
		public string hardwareName { get; internal set; }
		public string hardwareIdentifier { get; internal set; }

		public override string ToString() { return name; }

		internal virtual string elementName(int elementIdentifierId) { return "Element " + elementIdentifierId; }
	}

	public class ControllerWithAxes : Controller {
		public virtual ControllerPollingInfo PollForFirstElementDown() { return new ControllerPollingInfo(); }
	}

	public class Joystick : ControllerWithAxes {
		public Guid hardwareTypeGuid { get; internal set; }
		public bool supportsVibration { get; internal set; }

		public void SetVibration(float leftMotorLevel, float rightMotorLevel) { }
	}

	public class Keyboard : Controller {
		internal Keyboard() { type = ControllerType.Keyboard; name = hardwareName = "Keyboard"; hardwareIdentifier = ""; isConnected = true; }

		internal override string elementName(int elementIdentifierId) { return ((KeyCode)elementIdentifierId).ToString(); }

		static readonly KeyCode[] keys = Array.FindAll((KeyCode[])Enum.GetValues(typeof(KeyCode)), k => k != KeyCode.None && k < KeyCode.Mouse0);

		internal static bool anyKey() { return Array.Exists(keys, Input.GetKey); }

		public ControllerPollingInfo PollForFirstKeyDown() {
			foreach (KeyCode key in keys) {
				if (Input.GetKeyDown(key)) {
					return new ControllerPollingInfo(this, ControllerElementType.Button, (int)key, elementName((int)key), Pole.Positive, key);
				}
			}
			return new ControllerPollingInfo();
		}
	}

	// Elements 0-2 are the axes "Mouse X", "Mouse Y" and "Mouse ScrollWheel"; 3 and up are the buttons from Mouse0.
	public class Mouse : ControllerWithAxes {
		internal static readonly string[] axes = { "Mouse X", "Mouse Y", "Mouse ScrollWheel" };
		static readonly string[] names = { "Mouse Horizontal", "Mouse Vertical", "Mouse Wheel", "Left Mouse Button", "Right Mouse Button", "Mouse Button 3", "Mouse Button 4", "Mouse Button 5" };
		internal const int buttonCount = 5;

		internal Mouse() { type = ControllerType.Mouse; name = hardwareName = "Mouse"; hardwareIdentifier = ""; isConnected = true; }

		internal override string elementName(int elementIdentifierId) {
			return elementIdentifierId >= 0 && elementIdentifierId < names.Length ? names[elementIdentifierId] : base.elementName(elementIdentifierId);
		}

		internal static KeyCode button(int elementIdentifierId) { return KeyCode.Mouse0 + (elementIdentifierId - axes.Length); }

		internal static bool active() {
			for (int i = 0; i < axes.Length; i++) if (Input.GetAxisRaw(axes[i]) != 0f) return true;
			for (int i = 0; i < buttonCount; i++) if (Input.GetKey(KeyCode.Mouse0 + i)) return true;
			return false;
		}

		public override ControllerPollingInfo PollForFirstElementDown() {
			for (int i = 0; i < buttonCount; i++) {
				int element = axes.Length + i;
				if (Input.GetKeyDown(button(element))) return new ControllerPollingInfo(this, ControllerElementType.Button, element, elementName(element), Pole.Positive, KeyCode.None);
			}
			for (int i = 0; i < axes.Length; i++) {
				float value = Input.GetAxisRaw(axes[i]);
				if (Mathf.Abs(value) >= 0.5f) return new ControllerPollingInfo(this, ControllerElementType.Axis, i, elementName(i), value > 0f ? Pole.Positive : Pole.Negative, KeyCode.None);
			}
			return new ControllerPollingInfo();
		}
	}

	public struct ControllerPollingInfo {
		public bool success;
		public ControllerType controllerType;
		public int controllerId;
		public ControllerElementType elementType;
		public int elementIdentifierId;
		public string elementIdentifierName;
		public Pole axisPole;
		public KeyCode keyboardKey;

		internal ControllerPollingInfo(Controller controller, ControllerElementType elementType, int elementIdentifierId, string elementIdentifierName, Pole axisPole, KeyCode keyboardKey) {
			success = true;
			controllerType = controller.type;
			controllerId = controller.id;
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			this.elementIdentifierName = elementIdentifierName;
			this.axisPole = axisPole;
			this.keyboardKey = keyboardKey;
		}
	}

	public class ControllerStatusChangedEventArgs : EventArgs {
		public string name { get; internal set; }
		public int controllerId { get; internal set; }
		public ControllerType controllerType { get; internal set; }
	}
}
