// Stand-in for Rewired (input): ReInput holds the game's actions, one input behaviour, a keyboard,
// a mouse (no joysticks) and player 0 with the default keyboard and mouse maps, the actions and maps
// read from the project's Resources (RewiredInput.json) as Rewired reads its editor data. The state
// belongs to a hidden "Rewired Input Manager" object and starts afresh once that object is
// destroyed (e.g. by Host.reset).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Rewired {
	public static class ReInput {
		// The project's input settings (Resources/RewiredInput.json): the axis actions with their positive and negative
		// descriptive names, the button actions, and the default bindings, action=element,element,... ("-" for the negative
		// pole); keyboard elements are KeyCode names, mouse elements are 0-2 for the X, Y and wheel axes and 3 and up for the buttons.
		class Settings {
			public string[][] axisActions;
			public string[] buttonActions, keyboardMap, mouseMap;
		}
		static Settings _settings;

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
			if (_settings == null) _settings = JsonConvert.DeserializeObject<Settings>(Resources.Load<TextAsset>("RewiredInput").text);
			_controllers = new ControllerHelper();
			_mapping = new MappingHelper();
			var player = new Player(0);
			_players = new PlayerHelper(player);
			player.controllers.maps.add(defaultMap(ControllerType.Keyboard, _settings.keyboardMap));
			player.controllers.maps.add(defaultMap(ControllerType.Mouse, _settings.mouseMap));
		}

		static ControllerMap defaultMap(ControllerType type, string[] bindings) {
			var map = new ControllerMap(type, 0, 0, 0);
			foreach (string binding in bindings) {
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
				foreach (string[] a in _settings.axisActions) {
					_actions.Add(new InputAction { id = _actions.Count, name = a[0], type = InputActionType.Axis, positiveDescriptiveName = a[1], negativeDescriptiveName = a[2] });
				}
				foreach (string a in _settings.buttonActions) {
					_actions.Add(new InputAction { id = _actions.Count, name = a, type = InputActionType.Button, positiveDescriptiveName = a, negativeDescriptiveName = "" });
				}
			}

			public InputAction GetAction(string actionName) { return _actions.FirstOrDefault(a => a.name == actionName); }
			public IList<InputBehavior> GetInputBehaviors(int playerId) { return _behaviors.AsReadOnly(); }
			public InputBehavior GetInputBehavior(int playerId, int behaviorId) { return _behaviors.FirstOrDefault(b => b.id == behaviorId); }
		}
	}
}
