// Stand-in for Rewired (input): a player reads its actions from the enabled maps of its
// controllers; a held button counts as 1 (-1 for a negative contribution), an axis as its value,
// and the strongest element wins. In a physics step (FixedUpdate) presses count per step, as Rewired's fixed update loop.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired {
	public class Player {
		public int id { get; private set; }
		public ControllerHelper controllers { get; private set; }

		internal Player(int id) {
			this.id = id;
			controllers = new ControllerHelper();
		}

		IEnumerable<ActionElementMap> elements(string actionName) {
			InputAction action = ReInput.mapping.GetAction(actionName);
			return action == null ? Enumerable.Empty<ActionElementMap>() : controllers.maps.active(action.id);
		}

		float axis(string actionName, bool raw) {
			InputAction action = ReInput.mapping.GetAction(actionName);
			if (action == null) return 0f;
			InputBehavior behavior = ReInput.mapping.GetInputBehavior(id, action.behaviorId);
			float best = 0f;
			foreach (ActionElementMap e in controllers.maps.active(action.id)) {
				float v = e.value();
				if (!raw && e.isMouseAxis && behavior != null) v *= behavior.mouseXYAxisSensitivity;
				if (Mathf.Abs(v) > Mathf.Abs(best)) best = v;
			}
			return best;
		}

		public float GetAxis(string actionName) { return axis(actionName, false); }
		public float GetAxisRaw(string actionName) { return axis(actionName, true); }
		public bool GetButton(string actionName) { return elements(actionName).Any(e => e.held()); }
		public bool GetButtonDown(string actionName) {
			if (Time.inFixedTimeStep) return inFixedStep(actionName).down;
			return elements(actionName).Any(e => e.down());
		}
		public bool GetButtonUp(string actionName) {
			if (Time.inFixedTimeStep) return inFixedStep(actionName).up;
			List<ActionElementMap> list = elements(actionName).ToList();
			return list.Any(e => e.up()) && !list.Any(e => e.held());
		}

		// As Rewired's FixedUpdate loop: in a physics step a button's press (or release) counts once, at the first step
		// that sees it, however many frames the step falls behind or ahead.
		class FixedStepState { public double at = -1; public bool held, down, up; }
		readonly Dictionary<string, FixedStepState> _fixedSteps = new Dictionary<string, FixedStepState>();
		FixedStepState inFixedStep(string actionName) {
			FixedStepState s;
			if (!_fixedSteps.TryGetValue(actionName, out s)) _fixedSteps[actionName] = s = new FixedStepState();
			if (s.at != Time.fixedTime) {
				bool held = GetButton(actionName);
				s.down = held && !s.held;
				s.up = !held && s.held;
				s.held = held;
				s.at = Time.fixedTime;
			}
			return s;
		}

		public PlayerSaveData GetSaveData(bool userAssignableMapsOnly) {
			return new PlayerSaveData {
				inputBehaviors = ReInput.mapping.GetInputBehaviors(id).ToArray(),
				keyboardMapSaveData = controllers.maps.saveData(ControllerType.Keyboard),
				mouseMapSaveData = controllers.maps.saveData(ControllerType.Mouse),
				joystickMapSaveData = controllers.maps.saveData(ControllerType.Joystick).Select(d => new JoystickMapSaveData { map = d.map, joystick = controllers.GetController(ControllerType.Joystick, d.map.controllerId) as Joystick }).ToArray()
			};
		}

		public class ControllerHelper {
			readonly List<Controller> _controllers = new List<Controller>();
			Controller _lastActive;

			public MapHelper maps { get; private set; }
			public PollingHelper polling { get; private set; }

			internal ControllerHelper() {
				maps = new MapHelper(this);
				polling = new PollingHelper();
			}

			public Keyboard Keyboard { get { return ReInput.controllers.Keyboard; } }
			public Mouse Mouse { get { return ReInput.controllers.Mouse; } }
			public IList<Joystick> Joysticks { get { return _controllers.OfType<Joystick>().ToList(); } }
			public int joystickCount { get { return _controllers.OfType<Joystick>().Count(); } }

			internal bool has(ControllerType type, int controllerId) { return GetController(type, controllerId) != null; }

			public void AddController(Controller controller, bool removeFromOtherPlayers) {
				if (controller != null && !_controllers.Contains(controller)) _controllers.Add(controller);
			}

			public void AddController(ControllerType controllerType, int controllerId, bool removeFromOtherPlayers) {
				AddController(ReInput.controllers.controller(controllerType, controllerId), removeFromOtherPlayers);
			}

			public void RemoveController(ControllerType controllerType, int controllerId) {
				_controllers.RemoveAll(c => c.type == controllerType && c.id == controllerId);
			}

			public Controller GetController(ControllerType controllerType, int controllerId) {
				return _controllers.FirstOrDefault(c => c.type == controllerType && c.id == controllerId);
			}

			public Controller GetLastActiveController() {
				if (has(ControllerType.Mouse, 0) && Mouse.active()) _lastActive = Mouse;
				else if (has(ControllerType.Keyboard, 0) && Keyboard.anyKey()) _lastActive = Keyboard;
				return _lastActive;
			}
		}

		public class MapHelper {
			readonly ControllerHelper _owner;
			readonly List<ControllerMap> _maps = new List<ControllerMap>();

			internal MapHelper(ControllerHelper owner) { _owner = owner; }

			internal IEnumerable<ActionElementMap> active(int actionId) {
				return _maps.Where(m => m.enabled && _owner.has(m.controllerType, m.controllerId)).SelectMany(m => m.elements).Where(e => e.actionId == actionId);
			}

			internal ControllerMapSaveData[] saveData(ControllerType type) {
				return _maps.Where(m => m.controllerType == type && _owner.has(type, m.controllerId)).Select(m => new ControllerMapSaveData { map = m }).ToArray();
			}

			public void SetAllMapsEnabled(bool state) {
				foreach (ControllerMap map in _maps) map.enabled = state;
			}

			public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId) {
				return _maps.FirstOrDefault(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId && m.layoutId == layoutId);
			}

			internal void add(ControllerMap map) {
				_maps.RemoveAll(m => m.controllerType == map.controllerType && m.controllerId == map.controllerId && m.categoryId == map.categoryId && m.layoutId == map.layoutId);
				_maps.Add(map);
			}

			public void AddEmptyMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId) {
				add(new ControllerMap(controllerType, controllerId, categoryId, layoutId));
			}

			public bool AddMapFromXml(ControllerType controllerType, int controllerId, string xml) {
				add(ControllerMap.fromXml(controllerType, controllerId, xml));
				return true;
			}

			public ActionElementMap GetFirstButtonMapWithAction(string actionName, bool skipDisabledMaps) {
				InputAction action = ReInput.mapping.GetAction(actionName);
				if (action == null) return null;
				return _maps.Where(m => (m.enabled || !skipDisabledMaps) && _owner.has(m.controllerType, m.controllerId)).SelectMany(m => m.elements)
					.FirstOrDefault(e => e.actionId == action.id && e.elementType == ControllerElementType.Button);
			}
		}

		public class PollingHelper {
			public ControllerPollingInfo PollControllerForFirstElementDown(ControllerType controllerType, int controllerId) {
				if (controllerType == ControllerType.Keyboard) return ReInput.controllers.Keyboard.PollForFirstKeyDown();
				Controller c = ReInput.controllers.controller(controllerType, controllerId);
				return c is ControllerWithAxes ? ((ControllerWithAxes)c).PollForFirstElementDown() : new ControllerPollingInfo();
			}
		}
	}

	public class ControllerMapSaveData {
		public ControllerMap map;
	}

	public class JoystickMapSaveData : ControllerMapSaveData {
		public Joystick joystick;
	}

	public class PlayerSaveData {
		public InputBehavior[] inputBehaviors;
		public ControllerMapSaveData[] keyboardMapSaveData;
		public ControllerMapSaveData[] mouseMapSaveData;
		public JoystickMapSaveData[] joystickMapSaveData;
		public int joystickMapCount { get { return joystickMapSaveData.Length; } }
	}
}
