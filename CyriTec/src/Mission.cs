/*
 * Base class for missions: each mission has an ordered list of goals and a serializable State that
 * records which goal keys are done. updateMissionStatus drives the mission. It drops stale done
 * keys and clears the shared hint beacons. It then checks each open goal, fires the goal
 * callbacks, and draws the hint of the first unmet goal that has one. When every goal is done it
 * ends the mission. Subclasses supply the title, description and reward keys, and can build goals
 * on the route-check helpers, which read the company's bus routes through friend singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyriTec;

public abstract class Mission : GARRETRAFriendSingleton<VoiceOverSystem>.Friend, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend {
	
	/// <summary>
	/// Swapped out wholesale by setState, so a State built elsewhere can replace this default empty
	/// one.
	/// </summary>
	protected State _state = new State();
	protected System.Collections.Generic.List<Goal> _goals;
	protected Action<GARRETRALocaKey> _onGoalAchieved;
	protected Action<GARRETRALocaKey> _onMissionDone;
	private static TabletMenuStateMachine _tabletMenu;
	private static MissionSystem _missionSystem;

	/// <summary>
	/// Scratch list shared by hasTwoStopsPerDistrict and fastConnectsDistricts; each clears and
	/// refills it before use.
	/// </summary>
	protected List<District> _tmpDistricts = new List<District>(10);
	/// <summary>
	/// Static, so beacon ids from any mission go into one list and removeAllHints clears them all.
	/// </summary>
	protected static List<int> _hints = new List<int>(4);
	/// <summary>
	/// Limits hint drawing to the first unmet goal with a hintDrawer during one updateMissionStatus
	/// pass.
	/// </summary>
	private bool _hintsDrawn;
	private bool _cheatForceMissionDone;
	private bool _cheatForceNextGoalDone;

	protected bool _isCreatingRoute;
	/// <summary>
	/// Keeps _onMissionDone from firing more than once per mission instance, even if
	/// updateMissionStatus keeps finding the mission done.
	/// </summary>
	private bool _missionEndTriggered;

	public abstract GARRETRALocaKey getTitleLoca();
	public abstract GARRETRALocaKey getDescriptionLoca();
	public abstract GARRETRALocaKey getRewardLoca();

	protected Mission() {
	}

	protected Company getCompany() {
		return GARRETRAFriendSingleton<Company>.instance(this);
	}
	
	protected Company.CompanyData getCompanyData() {
		if (getCompany() == null) {
			return null;
		}
		return getCompany().getCompanyData();
	}

	/// <summary>
	/// Found lazily and cached statically; Unity's null check also treats a destroyed object as
	/// null, which forces a new search.
	/// </summary>
	protected static TabletMenuStateMachine TabletMenu {
		get {
			if (_tabletMenu == null) {
				_tabletMenu = UnityEngine.Object.FindObjectOfType<TabletMenuStateMachine>();
			}
			return _tabletMenu;
		}
	}

	protected static MissionSystem MissionSystem {
		get {
			if (_missionSystem == null) {
				_missionSystem = GARRETRASingleton<GameSessionManager>.inst.getCompanyManagementController().getMissionSystem();
			}
			return _missionSystem;
		}
	}
	
	public State getState() {
		return _state;
	}

	public void setState(State state) {
		_state = state;
	}

	public bool isDone() {
		// Needs equal counts and every goal key present, e.g. goals A,B,C with doneGoals A,B,C
		// gives true; C missing gives false.
		return _goals != null && _state != null && _state.doneGoals != null && _goals.Count == _state.doneGoals.Count && !HelperFunctions.Contains(_goals, x => !_state.doneGoals.Contains(x.loca));
	}

	public List<GARRETRALocaKey> getGoals() {
		return _goals.ConvertAll(x => x.loca);
	}

	public virtual string localizeGoal(GARRETRALocaKey goal) {
		return goal.localized;
	}
	
	public void registerOnGoalAchieved(Action<GARRETRALocaKey> c) {
		_onGoalAchieved += c;
	}
	
	public void unregisterOnGoalAchieved(Action<GARRETRALocaKey> c) {
		_onGoalAchieved -= c;
	}
	
	public void registerOnMissionDone(Action<GARRETRALocaKey> c) {
		_onMissionDone += c;
	}
	
	public void unregisterOnMissionDone(Action<GARRETRALocaKey> c) {
		_onMissionDone -= c;
	}

	public static void removeAllHints() {
		// If no HintBeaconSystem exists, the beacons are not removed but the ids are still
		// forgotten below.
		if (GARRETRASingleton<HintBeaconSystem>.inst) {
			foreach(int e in _hints) {
				GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon(e);
			}
		}
		
		_hints.Clear();
	}

	public void cheatNextGoalDone() {
		_cheatForceNextGoalDone = true;
	}

	public void cheatMissionDone() {
		_cheatForceMissionDone = true;
	}
	
	public virtual void onMissionStart() {
	}

	protected virtual void onMissionEnd() {
		if(!_missionEndTriggered) {
			if( _onMissionDone != null ) {
				_onMissionDone.Invoke( this.getTitleLoca() );
			}
			_missionEndTriggered = true;
		}
	}
	
	public virtual void updateMissionStatus() {
		// remove goals which got removed from the mission definition
		_state.doneGoals.RemoveAll(x => !HelperFunctions.Contains(_goals, y => y.loca.equals(x)));
		// Every pass clears all beacons; only the hint of the first open goal is redrawn below.
		Mission.removeAllHints();
		_hintsDrawn = false;
		
		bool missionDone = true;
		foreach (Goal entry in _goals) {
			if (_state.doneGoals.Contains(entry.loca)) {
				continue;
			}

			// The next-goal cheat marks only one goal because it is cleared here. The mission
			// cheat stays set through the loop and marks every remaining goal. Later goals are
			// still checked after an earlier one fails, so several can complete in one pass.
			if (_cheatForceMissionDone || _cheatForceNextGoalDone || entry.processor()) {
				_cheatForceNextGoalDone = false;
				_state.doneGoals.Add(entry.loca);
				if (entry.onGoalAchieved != null) {
					entry.onGoalAchieved();
				}
				if( _onGoalAchieved != null ) {
					_onGoalAchieved(entry.loca);
				}
			} else {
				missionDone = false;
				if (!_hintsDrawn && entry.hintDrawer != null) {
					entry.hintDrawer();
					_hintsDrawn = true;
				}
			}
		}

		// The mission cheat is cleared here, after the loop, which is why it completes all goals.
		if (_cheatForceMissionDone || missionDone) {
			_cheatForceMissionDone = false;
			onMissionEnd();
		}
	}
	
	protected bool routeWithTwoStopsPerDistrict(List<District> districts) {
		foreach (Company.CompanyData.RouteInfo route in getCompanyData().busRoutes) {
			// only active complete routes with at least two stops per district
			if (route == null || !route.isActiveRoute() || route.route == null) {
				continue;
			}
			
			// Quick reject: two stops for each district need at least 2 * count stops, e.g. 3
			// districts need 6 or more.
			if (route.route.Count < 2 * districts.Count) {
				continue;
			}
			
			if (hasTwoStopsPerDistrict(route.route, districts)) {
				return true;
			}
		}
		return false;
	}
	
	private bool hasTwoStopsPerDistrict(List<int> route, List<District> districts) {
		// Each district is listed twice and each matching stop removes one copy. For [A,B] the
		// list is A,B,A,B, so stops A,A,C,B,B succeed at the fifth stop.
		_tmpDistricts.Clear();
		_tmpDistricts.AddRange(districts);
		_tmpDistricts.AddRange(districts);
		
		foreach (int busId in route) {
			// Only the first BusStopID registered for the id decides the district.
			IList<BusStopID> stops = BusStopID.getBusstops(busId);
			if (stops == null || stops.Count <= 0) {
				continue;
			}
			BusStopID busStop = stops[0];
			District district = busStop.getDistrict();
			if (_tmpDistricts.Contains(district)) {
				_tmpDistricts.Remove(district);
				if (_tmpDistricts.Count == 0) {
					return true;
				}
			}
		}
		return false;
	}

	protected bool fastConnectRouteExists(float maxIntervalMinutes, List<District> districts, int maxStopCount) {
		foreach (Company.CompanyData.RouteInfo route in getCompanyData().busRoutes) {
			if (fastConnectsDistricts(route, maxIntervalMinutes, districts, maxStopCount)) {
				return true;
			}
		}
		return false;
	}

	protected bool fastConnectsDistricts(Company.CompanyData.RouteInfo route, float maxIntervalMinutes, List<District> districts, int maxStopCount) {
		if (route == null || route.route == null || !route.isActiveRoute()) {
			return false;
		}

		// A negative interval rejects the route; the limit is in minutes times 60, so 5 minutes
		// allows up to 300.
		if (route.getRouteInterval() < 0 || route.getRouteInterval() > maxIntervalMinutes * 60) {
			return false;
		}

		_tmpDistricts.Clear();
		_tmpDistricts.AddRange(districts);

		// The route must have at least one stop per district and at most maxStopCount stops.
		if (route.route.Count < _tmpDistricts.Count || route.route.Count > maxStopCount) {
			return false;
		}

		// Unlike the two-stop check, one stop in each listed district is enough.
		foreach (int busId in route.route) {
			IList<BusStopID> stops = BusStopID.getBusstops(busId);
			if (stops == null || stops.Count <= 0) {
				continue;
			}

			BusStopID busStop = stops[0];
			District district = busStop.getDistrict();
			if (_tmpDistricts.Contains(district)) {
				_tmpDistricts.Remove(district);
				if (_tmpDistricts.Count == 0) {
					return true;
				}
			}
		}
		return false;
	}

	/**
	 * Checks if the active routes together visit at least percentage*100 percent of
	 * the bus stops inside the given districts
	 **/
	protected bool connectMostBusStops(List<District> districts, float percentage) {
		
		List<BusStopIDData.Item> busstops = BusStopID.data.busstops.FindAll(x => districts.Contains((District) x.district.enumValue));
		// A set of ids, so every stop in the given districts counts once in maxCount.
		HashSet<int> busstopsIDs = new HashSet<int>(busstops.ConvertAll(y => y.id));
		int maxCount = busstopsIDs.Count;
		
		foreach (Company.CompanyData.RouteInfo route in getCompanyData().busRoutes) {
			if (!route.isActiveRoute()) {
				continue;
			}
			foreach (int busStopID in route.route) {
				// Removing an id the set does not hold does nothing, so stops outside the
				// districts are ignored.
				busstopsIDs.Remove(busStopID);
			}
		}
		// With 20 stops and percentage 0.8, up to 4 may stay unvisited; a percentage of 1 or above
		// allows none.
		return busstopsIDs.Count <= maxCount * Mathf.Max(1 - percentage, 0);
	}

	protected void drawHint(Transform parent, GARRETRALocaKey? text = null, Vector3? offset = null, bool textOnLeftSide = false, Sprite beacon = null, bool noBeacon = false) {
		// With no offset given, a RectTransform parent puts the beacon at its rect centre.
		if (!offset.HasValue) {
			RectTransform rt = parent as RectTransform;
			if (rt != null) {
				offset = rt.rect.center;
			}
		}

		// The returned beacon id is stored so the next update or removeAllHints takes the beacon
		// down.
		_hints.Add(
			GARRETRASingleton<HintBeaconSystem>.inst.showBeacon(
				noBeacon ? null : beacon != null ? beacon : HintBeaconSystem.beacons.uiHint,
				parent,
				offset,
				true,
				-1f,
				text,
				textOnLeftSide
			)
		);
	}

	protected bool switchToTabletState(Type state, Transform button) {
		// Returns true and points at the button only while the tablet shows a different state.
		if (TabletMenu.getCurrentStateContainer().getStateType() != state) {
			drawHint(button);
			return true;
		}
		return false;
	}

	protected IEnumerator createDefaultRouteIfNoRoutes() {
		// Set while the synced operation runs, so subclasses can tell a route is being created.
		_isCreatingRoute = true;
		yield return MissionSystem.StartCoroutine(getCompany().performSyncedOperation(() => {
				// Only creates the predefined route when the company has no routes at all.
				if (getCompany().getCompanyData().busRoutes.Count == 0) {
					int busRouteId = getCompany().createNewBusRoute();
					Company.CompanyData.RouteInfo busRoute = getCompany().getBusRoute(busRouteId);
					busRoute.route = new List<int>(Config.data.getmission02ApredefinedRoute());
					busRoute.updateLenghtAndDuration();
				}
			}
		));
		_isCreatingRoute = false;

		TabletMenuStateMachine tabletMenu = SingletonMenuStateMachine<TabletMenuStateMachine>.inst;
		// Re-entering the current state makes the tablet show the route that may have just been
		// created.
		tabletMenu.switchToState(tabletMenu.getCurrentState());
	}

	protected List<VoiceOverSystem.DialogInfo> triggerDialogs(params GARRETRALocaKey[] locaKeys) {
		// Aborting first stops any dialog already queued or playing from overlapping the new
		// lines.
		GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).abortAllDialogs();
		List<GARRETRALocaKey> lines = new List<GARRETRALocaKey>(locaKeys);
		return GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(MissionSystem.gameObject, null, 0, false, false, lines, Config.data.guideNpcPortrait, true);
	}

	/// <summary>
	/// loca identifies the goal in State; processor reports whether it is met; hintDrawer and
	/// onGoalAchieved are optional.
	/// </summary>
	protected class Goal {
		public GARRETRALocaKey loca;
		public Func<bool> processor;
		public Action hintDrawer;
		public Action onGoalAchieved;
	}
	
	[Serializable]
	public class State {
		public List<GARRETRALocaKey> doneGoals = new List<GARRETRALocaKey>(8);
	}
}
