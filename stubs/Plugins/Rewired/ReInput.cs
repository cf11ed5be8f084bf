// Stand-in for Rewired (input): ReInput holds the actions the game uses, one input behaviour, a
// keyboard, a mouse (no joysticks) and player 0 with a default keyboard and mouse map. The state
// belongs to a hidden "Rewired Input Manager" object and starts afresh once that object is
// destroyed (e.g. by Host.reset).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired {
	public static class ReInput {
		// Axis actions: name, positive and negative descriptive names.
		static readonly string[][] axisActions = {
			new[] { "LookX", "Look Right", "Look Left" }, new[] { "LookY", "Look Up", "Look Down" }, new[] { "Scroll", "Scroll Up", "Scroll Down" },
			new[] { "Forward Axis", "Forward", "Backward" }, new[] { "Lateral Axis", "Right", "Left" },
			new[] { "Steering Wheel Axis", "Steer Right", "Steer Left" }, new[] { "Gear", "Gear Up", "Gear Down" }
		};
		static readonly string[] buttonActions = {
			"Interact", "Lock Screen", "Change Camera-Mode", "Menu", "Sprint", "Map", "Confirm", "Cashier", "Mirror View", "Toggle QuickMenu",
			"Hand brake", "Cruise Control", "Exit Vehicle", "Engine Toggle", "Turn Ignition Left", "Turn Ignition Right", "Cycle Ignition",
			"Left Indicator", "Right Indicator", "Warning Light", "Light Switch", "Kneeling", "Open Front Doors", "Open Middle Doors",
			"Open Rear Doors", "Open All Doors", "Automated Ramp", "Busstop Brake", "Parking Brake", "Sound Horn", "Action Cam",
			"Look At Left Mirror", "Look At Right Mirror"
		};
		// Default bindings: action=element,element,... ("-" for the negative pole); keyboard elements are KeyCode names,
		// mouse elements are 0-2 for the X, Y and wheel axes and 3 and up for the buttons.
		const string keyboardDefaults = "Forward Axis=W,UpArrow,-S,-DownArrow|Lateral Axis=D,RightArrow,-A,-LeftArrow|Gear=R,-F|Change Camera-Mode=C|Menu=Escape" +
			"|Sprint=LeftShift|Map=M|Confirm=Return|Cashier=T|Mirror View=V|Toggle QuickMenu=Tab|Hand brake=Space|Cruise Control=Z|Exit Vehicle=X" +
			"|Engine Toggle=I|Turn Ignition Left=PageDown|Turn Ignition Right=PageUp|Cycle Ignition=U|Left Indicator=Comma|Right Indicator=Period" +
			"|Warning Light=J|Light Switch=L|Kneeling=B|Open Front Doors=Alpha1|Open Middle Doors=Alpha2|Open Rear Doors=Alpha3|Open All Doors=Alpha4" +
			"|Automated Ramp=Alpha5|Busstop Brake=P|Parking Brake=G|Sound Horn=H|Action Cam=Y|Look At Left Mirror=LeftBracket|Look At Right Mirror=RightBracket";
		const string mouseDefaults = "LookX=0|LookY=1|Scroll=2|Interact=3|Lock Screen=4";

		static GameObject _manager;
		static PlayerHelper _players;
		static ControllerHelper _controllers;
		static MappingHelper _mapping;

		public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		public static PlayerHelper players { get { ensure(); return _players; } }
		public static ControllerHelper controllers { get { ensure(); return _controllers; } }
		public static MappingHelper mapping { get { ensure(); return _mapping; } }

		static void ensure() {
			if (_manager != null) return;
			_manager = new GameObject("Rewired Input Manager");
			UnityEngine.Object.DontDestroyOnLoad(_manager);
			_controllers = new ControllerHelper();
			_mapping = new MappingHelper();
			var player = new Player(0);
			_players = new PlayerHelper(player);
			player.controllers.maps.add(defaultMap(ControllerType.Keyboard, keyboardDefaults));
			player.controllers.maps.add(defaultMap(ControllerType.Mouse, mouseDefaults));
		}

		static ControllerMap defaultMap(ControllerType type, string bindings) {
			var map = new ControllerMap(type, 0, 0, 0);
			foreach (string binding in bindings.Split('|')) {
				string[] parts = binding.Split('=');
				InputAction action = _mapping.GetAction(parts[0]);
				foreach (string element in parts[1].Split(',')) {
					Pole pole = element.StartsWith("-") ? Pole.Negative : Pole.Positive;
					string e = element.TrimStart('-');
					ElementAssignment assignment;
					if (type == ControllerType.Keyboard) assignment = ElementAssignment.KeyboardKeyAssignment((KeyCode)Enum.Parse(typeof(KeyCode), e), ModifierKeyFlags.None, action.id, pole);
					else if (int.Parse(e) >= Mouse.axes.Length) assignment = ElementAssignment.ButtonAssignment(int.Parse(e), action.id, pole);
					else assignment = new ElementAssignment { elementMapId = -1, actionId = action.id, elementType = ControllerElementType.Axis, elementIdentifierId = int.Parse(e), axisType = AxisType.Normal, axisContribution = pole };
					map.ReplaceOrCreateElementMap(assignment);
				}
			}
			return map;
		}

		public class PlayerHelper {
			readonly List<Player> _all;

			internal PlayerHelper(Player player) { _all = new List<Player> { player }; }

			public Player GetPlayer(int playerId) { return playerId >= 0 && playerId < _all.Count ? _all[playerId] : null; }
		}

		public class ControllerHelper {
			public Keyboard Keyboard { get; private set; }
			public Mouse Mouse { get; private set; }
			public IList<Controller> Controllers { get; private set; }

			internal ControllerHelper() {
				Keyboard = new Keyboard();
				Mouse = new Mouse();
				Controllers = new List<Controller> { Keyboard, Mouse }.AsReadOnly();
			}

			internal Controller controller(ControllerType type, int controllerId) {
				return Controllers.FirstOrDefault(c => c.type == type && c.id == controllerId);
			}

			internal string elementName(ControllerType type, int controllerId, int elementIdentifierId) {
				Controller c = controller(type, controllerId);
				return c != null ? c.elementName(elementIdentifierId) : "Element " + elementIdentifierId;
			}
		}

		public class MappingHelper {
			readonly List<InputAction> _actions = new List<InputAction>();
			readonly List<InputBehavior> _behaviors = new List<InputBehavior> { new InputBehavior { id = 0 } };

			internal MappingHelper() {
				foreach (string[] a in axisActions) {
					_actions.Add(new InputAction { id = _actions.Count, name = a[0], type = InputActionType.Axis, positiveDescriptiveName = a[1], negativeDescriptiveName = a[2] });
				}
				foreach (string a in buttonActions) {
					_actions.Add(new InputAction { id = _actions.Count, name = a, type = InputActionType.Button, positiveDescriptiveName = a, negativeDescriptiveName = "" });
				}
			}

			public InputAction GetAction(string actionName) { return _actions.FirstOrDefault(a => a.name == actionName); }
			public IList<InputBehavior> GetInputBehaviors(int playerId) { return _behaviors.AsReadOnly(); }
			public InputBehavior GetInputBehavior(int playerId, int behaviorId) { return _behaviors.FirstOrDefault(b => b.id == behaviorId); }
		}
	}
}
