// Stand-in for Rewired (input): controller maps (an element of a controller bound to an action),
// their editing and conflict checks, and their XML form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired {
	public class ActionElementMap {
		static int _lastId;

		public int id { get; internal set; }
		public int actionId { get; internal set; }
		public ControllerType controllerType { get; internal set; }
		public ControllerElementType elementType { get; internal set; }
		public int elementIdentifierId { get; internal set; }
		public string elementIdentifierName { get; internal set; }
		public AxisRange axisRange { get; internal set; }
		public AxisType axisType { get; internal set; }
		public Pole axisContribution { get; internal set; }
		public KeyCode keyboardKey { get; internal set; }
		public ModifierKeyFlags modifierKeyFlags { get; internal set; }
		public bool invert { get; set; }

		internal ActionElementMap() { id = ++_lastId; }

		internal bool isMouseAxis { get { return controllerType == ControllerType.Mouse && elementType == ControllerElementType.Axis; } }

		KeyCode key { get { return controllerType == ControllerType.Keyboard ? keyboardKey : controllerType == ControllerType.Mouse ? Mouse.button(elementIdentifierId) : KeyCode.None; } }

		internal float value() {
			float v;
			if (elementType == ControllerElementType.Button) {
				v = Input.GetKey(key) ? 1f : 0f;
			}
			else {
				float raw = controllerType == ControllerType.Mouse && elementIdentifierId >= 0 && elementIdentifierId < Mouse.axes.Length ? Input.GetAxisRaw(Mouse.axes[elementIdentifierId]) : 0f;
				v = axisRange == AxisRange.Full ? raw : axisRange == AxisRange.Positive ? Mathf.Max(raw, 0f) : Mathf.Max(-raw, 0f);
			}
			if (invert) v = -v;
			return axisContribution == Pole.Negative ? -v : v;
		}

		internal bool held() { return elementType == ControllerElementType.Button ? Input.GetKey(key) : Mathf.Abs(value()) >= 0.5f; }
		internal bool down() { return elementType == ControllerElementType.Button && Input.GetKeyDown(key); }
		internal bool up() { return elementType == ControllerElementType.Button && Input.GetKeyUp(key); }

		internal bool sameElement(ControllerType type, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, KeyCode keyboardKey) {
			if (type == ControllerType.Keyboard) return this.keyboardKey == keyboardKey;
			if (this.elementIdentifierId != elementIdentifierId || this.elementType != elementType) return false;
			return elementType == ControllerElementType.Button || axisRange == AxisRange.Full || this.axisRange == AxisRange.Full || axisRange == this.axisRange;
		}

		internal XElement toXml() {
			return new XElement("ActionElementMap", new XAttribute("actionId", actionId), new XAttribute("elementType", elementType),
				new XAttribute("elementIdentifierId", elementIdentifierId), new XAttribute("axisRange", axisRange), new XAttribute("axisType", axisType),
				new XAttribute("axisContribution", axisContribution), new XAttribute("keyboardKey", keyboardKey), new XAttribute("modifierKeyFlags", modifierKeyFlags),
				new XAttribute("invert", invert));
		}
	}

	public struct ElementAssignment {
		public int elementMapId;
		public int actionId;
		public ControllerElementType elementType;
		public int elementIdentifierId;
		public AxisRange axisRange;
		public AxisType axisType;
		public Pole axisContribution;
		public KeyCode keyboardKey;
		public ModifierKeyFlags modifierKeyFlags;

		public static ElementAssignment KeyboardKeyAssignment(KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution) {
			return new ElementAssignment { elementMapId = -1, actionId = actionId, elementType = ControllerElementType.Button, elementIdentifierId = (int)keyboardKey,
				axisContribution = axisContribution, keyboardKey = keyboardKey, modifierKeyFlags = modifierKeyFlags };
		}

		public static ElementAssignment ButtonAssignment(int elementIdentifierId, int actionId, Pole axisContribution) {
			return new ElementAssignment { elementMapId = -1, actionId = actionId, elementType = ControllerElementType.Button, elementIdentifierId = elementIdentifierId, axisContribution = axisContribution };
		}

		public static ElementAssignment SplitAxisAssignment(int elementIdentifierId, AxisRange axisRange, int actionId, Pole axisContribution) {
			return new ElementAssignment { elementMapId = -1, actionId = actionId, elementType = ControllerElementType.Axis, elementIdentifierId = elementIdentifierId,
				axisRange = axisRange, axisType = AxisType.Split, axisContribution = axisContribution };
		}
	}

	public struct ElementAssignmentConflictCheck {
		public int playerId;
		public ControllerType controllerType;
		public int controllerId;
		public int controllerMapId;
		public ControllerElementType elementType;
		public int elementIdentifierId;
		public AxisRange axisRange;
		public KeyCode keyboardKey;
		public ModifierKeyFlags modifierKeyFlags;
		public int actionId;
		public Pole axisContribution;

		public ElementAssignmentConflictCheck(int playerId, ControllerType controllerType, int controllerId, int controllerMapId, KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution)
			: this(playerId, controllerType, controllerId, controllerMapId, ControllerElementType.Button, (int)keyboardKey, AxisRange.Full, actionId, axisContribution) {
			this.keyboardKey = keyboardKey;
			this.modifierKeyFlags = modifierKeyFlags;
		}

		public ElementAssignmentConflictCheck(int playerId, ControllerType controllerType, int controllerId, int controllerMapId, int elementIdentifierId, AxisRange axisRange, int actionId, Pole axisContribution)
			: this(playerId, controllerType, controllerId, controllerMapId, ControllerElementType.Axis, elementIdentifierId, axisRange, actionId, axisContribution) {
		}

		public ElementAssignmentConflictCheck(int playerId, ControllerType controllerType, int controllerId, int controllerMapId, int elementIdentifierId, int actionId, Pole axisContribution)
			: this(playerId, controllerType, controllerId, controllerMapId, ControllerElementType.Button, elementIdentifierId, AxisRange.Full, actionId, axisContribution) {
		}

		ElementAssignmentConflictCheck(int playerId, ControllerType controllerType, int controllerId, int controllerMapId, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, int actionId, Pole axisContribution) {
			this.playerId = playerId;
			this.controllerType = controllerType;
			this.controllerId = controllerId;
			this.controllerMapId = controllerMapId;
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			this.axisRange = axisRange;
			keyboardKey = KeyCode.None;
			modifierKeyFlags = ModifierKeyFlags.None;
			this.actionId = actionId;
			this.axisContribution = axisContribution;
		}
	}

	public class ControllerMap {
		static int _lastId;
		readonly List<ActionElementMap> _elements = new List<ActionElementMap>();

		public int id { get; private set; }
		public ControllerType controllerType { get; private set; }
		public int controllerId { get; private set; }
		public int categoryId { get; private set; }
		public int layoutId { get; private set; }
		public bool enabled { get; set; }

		internal IEnumerable<ActionElementMap> elements { get { return _elements; } }

		internal ControllerMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId) {
			id = ++_lastId;
			this.controllerType = controllerType;
			this.controllerId = controllerId;
			this.categoryId = categoryId;
			this.layoutId = layoutId;
			enabled = true;
		}

		public ActionElementMap[] GetElementMapsWithAction(int actionId) {
			return _elements.Where(e => e.actionId == actionId).ToArray();
		}

		public bool DeleteElementMap(int elementMapId) {
			return _elements.RemoveAll(e => e.id == elementMapId) > 0;
		}

		public bool ReplaceOrCreateElementMap(ElementAssignment assignment) {
			ActionElementMap e = _elements.FirstOrDefault(x => x.id == assignment.elementMapId);
			if (e == null) {
				e = new ActionElementMap { controllerType = controllerType };
				_elements.Add(e);
			}
			e.actionId = assignment.actionId;
			e.elementType = assignment.elementType;
			e.elementIdentifierId = assignment.elementIdentifierId;
			e.elementIdentifierName = ReInput.controllers.elementName(controllerType, controllerId, assignment.elementIdentifierId);
			e.axisRange = assignment.axisRange;
			e.axisType = assignment.axisType;
			e.axisContribution = assignment.axisContribution;
			e.keyboardKey = assignment.keyboardKey;
			e.modifierKeyFlags = assignment.modifierKeyFlags;
			return true;
		}

		IEnumerable<ActionElementMap> conflicts(ElementAssignmentConflictCheck check) {
			return _elements.Where(e => e.sameElement(controllerType, check.elementType, check.elementIdentifierId, check.axisRange, check.keyboardKey)
				&& (e.actionId != check.actionId || e.axisContribution != check.axisContribution)).ToList();
		}

		public bool DoesElementAssignmentConflict(ElementAssignmentConflictCheck check) {
			return conflicts(check).Any();
		}

		public void RemoveElementAssignmentConflicts(ElementAssignmentConflictCheck check) {
			foreach (ActionElementMap e in conflicts(check)) _elements.Remove(e);
		}

		public string ToXmlString() {
			return new XElement("ControllerMap", new XAttribute("controllerType", controllerType), new XAttribute("categoryId", categoryId),
				new XAttribute("layoutId", layoutId), _elements.Select(e => e.toXml())).ToString();
		}

		internal static ControllerMap fromXml(ControllerType controllerType, int controllerId, string xml) {
			XElement root = XElement.Parse(xml);
			var map = new ControllerMap(controllerType, controllerId, (int)root.Attribute("categoryId"), (int)root.Attribute("layoutId"));
			foreach (XElement x in root.Elements("ActionElementMap")) {
				var e = new ActionElementMap {
					controllerType = controllerType,
					actionId = (int)x.Attribute("actionId"),
					elementType = parse<ControllerElementType>(x, "elementType"),
					elementIdentifierId = (int)x.Attribute("elementIdentifierId"),
					axisRange = parse<AxisRange>(x, "axisRange"),
					axisType = parse<AxisType>(x, "axisType"),
					axisContribution = parse<Pole>(x, "axisContribution"),
					keyboardKey = parse<KeyCode>(x, "keyboardKey"),
					modifierKeyFlags = parse<ModifierKeyFlags>(x, "modifierKeyFlags"),
					invert = (bool)x.Attribute("invert")
				};
				e.elementIdentifierName = ReInput.controllers.elementName(controllerType, controllerId, e.elementIdentifierId);
				map._elements.Add(e);
			}
			return map;
		}

		static T parse<T>(XElement x, string attribute) {
			return (T)Enum.Parse(typeof(T), (string)x.Attribute(attribute));
		}
	}
}
