using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rapid;
using System.Linq;

/// <summary>
/// Singleton that declares itself a Friend of the UISoundController and Company singletons and
/// reaches both through instance&lt;PlayerObserver&gt;(this), passing itself.
/// </summary>
public class PlayerObserver : GARRETRAFriendSingleton<PlayerObserver>, GARRETRAFriendSingleton<UISoundController>.Friend, GARRETRAFriendSingleton<Company>.Friend
{
	/// <summary>
	/// Base reward for the halting position at a correct stop, also passed as the maximum. A dot
	/// above 0.8 pays (int)(6 * 1.5) = 9, a dot above 0.6 pays 6, and anything lower pays 0.
	/// </summary>
	public int reputationForPerfectBusStop = 6;
	/// <summary>
	/// The x and y values are lerped by a fixed factor per in-bus event: 0 gives 10, 0.3 gives 19,
	/// 0.5 gives 25 and 0.7 gives 31. The y value of 40 is also paid in full when a jammed door is
	/// cleared.
	/// </summary>
	public Vector2 minMaxRepForInbusEvents = new Vector2(10f, 40f);
	/// <summary>
	/// Range lerped by the cashier quality factor in onCashierPassengerHandled. A factor of 1 gives
	/// 6, and 0 gives 1.
	/// </summary>
	public Vector2 minMaxRepForCashier = new Vector2(1f, 6f);
	/// <summary>
	/// Charged both when a stop that required a halt was passed without halting and when doors open
	/// at a route stop out of order.
	/// </summary>
	public int repPenaltyForWrongStopOrder = 25;
	public int repPenaltyForLeavingPassengersBehind = 10;
	/// <summary>
	/// Charged when doors open at a stop that is not on the active route at all.
	/// </summary>
	public int repPenaltyForWrongBusstop = 50;
	/// <summary>
	/// Scaled by onTimePosRep: arriving up to 10 s late earns all 12, arriving 70 s late earns
	/// RoundToInt(0.667 * 12) = 8.
	/// </summary>
	public int maxRepForBusstopTiming = 12;
	/// <summary>
	/// Given in km/h and divided by 3.6 before it is compared with the averaged impact speed in
	/// m/s, so 35 becomes about 9.72 m/s.
	/// </summary>
	public float bigAccidentThresholdSpeed = 35f;
	public float bigAccidentCostPercentage = 0.15f;
	/// <summary>
	/// Cost per km/h of impact speed for a small accident. An average impact of 5 m/s is 18 km/h,
	/// so it costs 18 * 250 = 4500.
	/// </summary>
	public float accidentCostPerSpeed = 250f;
	/// <summary>
	/// Lower bound for a small accident's cost. An impact of 0.1 m/s would compute 0.36 * 250 = 90,
	/// which is raised to 250.
	/// </summary>
	public float minCostForSmallAccident = 250f;
	/// <summary>
	/// Given in km/h and divided by 3.6, giving about 0.56 m/s. It is used both for pedestrian hits
	/// and for the relative velocity of vehicle collisions.
	/// </summary>
	public float minSpeedForAccident = 2f;
	/// <summary>
	/// Lerped by the average impact speed divided by 10 m/s and clamped. At 5 m/s this gives
	/// Lerp(5, 30, 0.5) = 17.5, which RoundToInt makes 18.
	/// </summary>
	public Vector2 minMaxAccidentReputationLoss = new Vector2(5f, 30f);
	[Tooltip("The time in seconds after the player has passed a red light, that he is at fault for any accident that happens.")]
	public float redLightAutoFaultDuration = 2f;
	public int repBonusForUsingIndicatorAtBusstop = 3;
	public int repBonusForUsingKneeling = 5;
	/// <summary>
	/// Charged whenever the observed vehicle sends onDrivingWhileKnelt.
	/// </summary>
	public int repMalusForDrivingWhileKneeling = 7;	
	public int speedTicketFine = 20;
	/// <summary>
	/// Charged after about 5 s of accumulated speeding. The interval below sets the minimum gap in
	/// seconds between two complaints.
	/// </summary>
	public int speedingComplaintRepLoss = 5;
	public float speedingCompliantInterval = 30f;
	public int highSpeedCorneringRepLoss = 8;
	/// <summary>
	/// Charged once per street. Entering the same one-way street wrongly again is not charged until
	/// a complaint has been made on another street.
	/// </summary>
	public int wrongOneWayRepLoss = 20;
	public int redLightPassFine = 80;
	public int redLightPassReputationLoss = 15;
	/// <summary>
	/// Applied per intersection link through StreetInfo.lastJumpedRedLightTime, so crossing red
	/// again at the same link within 15 s is not fined again.
	/// </summary>
	public float redLightPassCooldown = 15f;
	/// <summary>
	/// Charged each time an over-bent bendy bus is snapped back to the street.
	/// </summary>
	public float bendyBusBrokenCost = 3000;
	
	[Tooltip("The maximum speed the vehicle can have before the player lose reputation when he makes a full break. (In km/h)")]
	public float fullBrakeMaxSpeed = 20;
	public int repPenaltyForHarshBreaking = 3;
	
	[Tooltip("The maximum distance the player is allowed to travel offroad before he loses reputation (in m)")]
	public float maxOffroadDistance = 10;
	public int repPenaltyForOffroadDriving = 12;
	
	/// <summary>
	/// Drive timeout given to an NPC vehicle hit head-on. Emergency NPCs get 0.2 of it, which is 3
	/// s with the default.
	/// </summary>
	public float accidentTimeout = 15f;
	/// <summary>
	/// Starts at -15 so hadCollisionRecently returns false at game start: with Time.time at 0 and
	/// the default maxAge of 10, 0 &lt; -5 is false.
	/// </summary>
	private float _lastVehicleCollisionTime = -15;

	[Header("Audio Mixer Snapshot application")]
	public List<UnityEngine.Audio.AudioMixer> audioMixers = new List<UnityEngine.Audio.AudioMixer>();
	private const string _snapshotDefault = "Normal";
	private const string _snapshotAnyDoorOpen = "Any Door Open";
	private const string _snapshotAllDoorsClosed = "All Doors Closed";
	/// <summary>
	/// Maps a snapshot name to the matching snapshots found across all referenced mixers. It stays
	/// empty when no mixer has one, and Update then skips audio handling.
	/// </summary>
	private Dictionary<string, List<UnityEngine.Audio.AudioMixerSnapshot>> _mixerSnapshots = new Dictionary<string, List<UnityEngine.Audio.AudioMixerSnapshot>>();

	/// <summary>
	/// The vehicle whose listeners and collision delegates are currently registered. Update
	/// compares it with the driven vehicle every frame to detect a change.
	/// </summary>
	private Vehicle _observedVehicle;
	/// <summary>
	/// SmartBus component of the observed vehicle, or null. It carries the onTicketSold
	/// registration and the halted-stop data used in the door-opening evaluation.
	/// </summary>
	private SmartBus _smartBus;
	/// <summary>
	/// Stops onBusOpenedDoorAtNewStop from scoring the same halted stop twice when doors are opened
	/// repeatedly there.
	/// </summary>
	private SmartBusstop _lastEvaluatedBusstop;
	/// <summary>
	/// Limits the kneeling bonus to one per halted stop.
	/// </summary>
	private SmartBusstop _lastBustopKneelingBonus;
	
	/// <summary>
	/// Bus with an active jammed-door message. While it is set, further onDoorStuck events are
	/// ignored.
	/// </summary>
	private Bus _doorStuckBus;
	/// <summary>
	/// Bus with an active blocked-door message. While it is set, further onDoorBlocked events are
	/// ignored.
	/// </summary>
	private Bus _doorBlockedBus;
	/// <summary>
	/// Notification IDs use -1 to mean that no notification is currently shown.
	/// </summary>
	private int _bendyBusWarningNotificationID = -1;
	private int _doorStuckNotificationID = -1;
	private int _doorBlockedNotificationID = -1;
	private int _doorEmergencyWarningID = -1;

	
	/// <summary>
	/// While this accident notification is still active, further collisions are neither charged nor
	/// announced.
	/// </summary>
	private int _lastAccidentNotification = -1;
	
	/// <summary>
	/// Intersection link the bus is approaching. Its linkGenerator transform is the reference for
	/// the red-light and priority checks.
	/// </summary>
	private Intersection.StreetInfo _currIntersectionStreet;
	private int _currLaneIndex = -1;
	/// <summary>
	/// Lane and indicator state at the last update. A change clears the intersection's
	/// incoming-player info so it is set again with current lanes.
	/// </summary>
	private int _currIndicatorState = 0;
	/// <summary>
	/// Time the right indicator (state 1) has been on while moving forward, reset when the state
	/// drops below 1.
	/// </summary>
	private float _rightIndicatorActiveDuration;
	/// <summary>
	/// Next Time.time at which the player's street is reported to the ingame controller, which
	/// happens every 2 s.
	/// </summary>
	private float _nextTimeFindClosestStreet = -1;
	/// <summary>
	/// Time.time of the last red-light crossing, including crossings inside the fine cooldown, or
	/// -1 if there has been none.
	/// </summary>
	private float _lastRedLightIncident = -1;
	
	private Intersection _currIntersection = null;
	/// <summary>
	/// Projection of the bus onto the link's forward axis in the previous frame. A sign change
	/// between frames means the bus crossed the link line.
	/// </summary>
	private float _lastIntersectionProj = 0;

	private int _actionCamHintID = -1;
	private int _leaveCockpitWarningHintID = -1;

	private float _lastSpeedingComplaint = -1;
	/// <summary>
	/// Countdown in seconds of speeding still needed before a complaint. It is reset to 5 after it
	/// runs below zero.
	/// </summary>
	private float _timeToSpeedingComplaint = -1;
	private float _lastHarshBrake = -1;
	
	/// <summary>
	/// Up to 30 recent grounded on-foot positions, each at least 0.1 away from the one before. The
	/// oldest is used to rescue a player who falls out of the world.
	/// </summary>
	private Queue<Vector3> _lastGroundedPositions = new Queue<Vector3>();

	/// <summary>
	/// Handle of the running departure check, kept so a new departure can stop the old check first.
	/// </summary>
	private System.Collections.IEnumerator _waitForBusLeaveBusstop = null;
	private bool _isPlayerAtStop = false;

	/// <summary>
	/// Set on arrival when the stop had waiting passengers or the stop signal was on. The departure
	/// check penalises leaving such a stop without having opened doors there.
	/// </summary>
	private bool _haltRequiredOnLastBusstop = false;
	/// <summary>
	/// Set when doors open at the correct stop. The departure check compares it with the stop being
	/// left.
	/// </summary>
	private SmartBusstop _lastBusstopHaltedAt = null;
	private Street _lastOneWayComplaintStreet = null;
	/// <summary>
	/// Position where the bus with passengers left the street, or null while the bus is on a
	/// street.
	/// </summary>
	private Vector3? offRoadPos;
	/// <summary>
	/// Guards bigAccidentCo so only one game-over sequence runs, and is cleared by the dialogue
	/// callback.
	/// </summary>
	private bool _bigAccidentCo = false;
	/// <summary>
	/// Countdown of sustained hard cornering before a penalty. It is reset to 3 s whenever steering
	/// is near zero or after a penalty.
	/// </summary>
	private float _timeUntilHighSpeedCorner = -1;
	private int _brakeWarningNotificationID = -1;

	
	/// <summary>
	/// Records of registered listeners so removeAllListener and removeAllListenerOfSender can
	/// unregister exactly the same delegates.
	/// </summary>
	private List<ListenerInfo> _registeredListener = new List<ListenerInfo>();
	private List<ListenerInfo> _registeredGlobalListener = new List<ListenerInfo>();
	/// <summary>
	/// One registration: the event, the sender filter (null for global listeners) and the exact
	/// delegate that was passed to Messenger.
	/// </summary>
	private class ListenerInfo
	{
		public MsgEvent evt;
		public System.Object sender;
		public System.Action<GameObject> callback;

		public ListenerInfo(MsgEvent e, System.Object g, System.Action<GameObject> a)
		{
			this.evt = e;
			this.sender = g;
			this.callback = a;
		}
	}
	
	public Vehicle getVehicle()
	{
		return _observedVehicle;
	}

	public bool isPlayerAtBusStop()
	{
		return _isPlayerAtStop;
	}
	
	public Intersection getPlayerIntersection()
	{
		return _currIntersection;
	}

	public Intersection.StreetInfo getPlayerIntersectionLink()
	{
		return _currIntersectionStreet;
	}

	/// <summary>
	/// Example: a collision at Time.time 100 makes this true until 110 with the default maxAge.
	/// Every collision callback updates the time, including collisions processCollision later
	/// ignores.
	/// </summary>
	public bool hadCollisionRecently(float maxAge = 10f)
	{
		return Time.time < _lastVehicleCollisionTime + maxAge;
	}

	#region Listeners
	/// <summary>
	/// Resets per-session state before subscribing. Lambda handlers go through addGlobalListener
	/// and addListener so they are recorded for removal. The three anonymous listeners use method
	/// groups, which onDisable removes directly with the same delegates.
	/// </summary>
	protected override void onEnable ()
	{
		_observedVehicle = null;
		_doorStuckBus = null;
		_smartBus = null;
		_lastEvaluatedBusstop = null;
		_doorStuckNotificationID = -1;
		_doorBlockedNotificationID = -1;
		_lastAccidentNotification = -1;
		_lastIntersectionProj = 0f;
		_bigAccidentCo = false;
		
		_haltRequiredOnLastBusstop = false;
		_lastBusstopHaltedAt = null;
		_lastOneWayComplaintStreet = null;
		
		_lastSpeedingComplaint = -1;
		_timeToSpeedingComplaint = -1;
		_lastHarshBrake = -1;
		offRoadPos = null;
		_timeUntilHighSpeedCorner = -1;

		addGlobalListener(MsgEvent.onBusstopDetectingBus, (GameObject busObj) => onBusDetectedAtStop(busObj));
		addGlobalListener(MsgEvent.onBusLeavesStop, (GameObject busstopObj) => onBusLeavesStop(busstopObj));
		addGlobalListener(MsgEvent.onPassengerBusBoarding, (GameObject obj) => onPassengerBoarded(obj));
		
		addGlobalListener(MsgEvent.onHornSounded, (GameObject obj) => onBusHornSounded(obj));
		
		addGlobalListener(MsgEvent.onCoffeeDrink, (GameObject obj) => onCoffeeDrink(obj));
		addGlobalListener(MsgEvent.onMadeCarClearBusstop, (GameObject obj) => onMadeCarClearBusstop(obj));
		addGlobalListener(MsgEvent.onFailedToLeaveCockpit, (GameObject busGO) => onFailedToLeaveCockpit(busGO));
		addGlobalListener(MsgEvent.onSuccesfullyLeaveCockpit, (GameObject driverGO) => onLeftCockpit(driverGO));
		// The sender filter here is a Type object, not a GameObject, so removeAllListenerOfSender
		// never matches these registrations. Only removeAllListener removes them.
		addListener(MsgEvent.onLateRunningPassengerBoarded, typeof(SmartBusstop), (GameObject obj) => onLateRunningEvent(true));
		addListener(MsgEvent.onLateRunningPassengerAbandoned, typeof(SmartBusstop), (GameObject obj) => onLateRunningEvent(false));
		addListener(MsgEvent.onDealtWithTroubleMaker, typeof(PassengerTroubleMakerAI), (GameObject obj) => onTroubleMakerEvent(true));
		addListener(MsgEvent.onNotDealtWithTroubleMaker, typeof(PassengerTroubleMakerAI), (GameObject obj) => onTroubleMakerEvent(false));
		addGlobalListener(MsgEvent.onWheelChairHandled, (GameObject obj) => onWheelChairEvent(true));
		addGlobalListener(MsgEvent.onWheelChairAbandoned, (GameObject obj) => onWheelChairEvent(false));

		addGlobalListener(MsgEvent.onCashierPassengerHandled, (GameObject passengerGO) => onCashierPassengerHandled(passengerGO));
		Messenger<UnityEngine.GameObject>.AddAnonymousListener(MsgEvent.onSpeedCameraFlash, onSpeedCameraFlash);
		Messenger<GameObject>.AddAnonymousListener(MsgEvent.onDealtWithDoorBlocker, onDealtWithDoorBlocker);
		Messenger<GameObject>.AddAnonymousListener(MsgEvent.onEnterActionCam, onActionCamEntered);
	}

	/// <summary>
	/// Builds the snapshot lookup once. With no mixers it only warns, which leaves _mixerSnapshots
	/// empty and disables the audio switching in Update.
	/// </summary>
	protected override void onStart()
	{
		base.onStart();
		
		// Null entries in the list are skipped, so a partly filled list still registers the
		// snapshots it can find.
		if (audioMixers == null || audioMixers.Count == 0)
		{
			Debug.LogWarning("No AudioMixers referenced!");
			return;
		}

		foreach (var mixer in audioMixers)
		{
			if (mixer == null) continue;
			
			registerSnapshot(mixer, _snapshotDefault);
			registerSnapshot(mixer, _snapshotAnyDoorOpen);
			registerSnapshot(mixer, _snapshotAllDoorsClosed);
		}
	}

	/// <summary>
	/// Adds the named snapshot of this mixer to the lookup list for that name and creates the list
	/// on first use. Mixers without the snapshot add nothing.
	/// </summary>
	private void registerSnapshot(UnityEngine.Audio.AudioMixer mixer, string snapshotName)
	{
		UnityEngine.Audio.AudioMixerSnapshot occlusionSnapshot = mixer.FindSnapshot(snapshotName);
		if (occlusionSnapshot)
		{
			List<UnityEngine.Audio.AudioMixerSnapshot> snapshots;
			if (!_mixerSnapshots.TryGetValue(snapshotName, out snapshots))
			{
				_mixerSnapshots[snapshotName] = snapshots = new List<UnityEngine.Audio.AudioMixerSnapshot>();
			}
			snapshots.Add(occlusionSnapshot);
		}
	}

	/// <summary>
	/// Undoes onEnable and the per-vehicle registrations. It also sets the bigAccident timescale
	/// modifier back to 1, so a pending accident slowdown does not remain in effect.
	/// </summary>
	protected override void onDisable()
	{
		removeAllListener();
		if (_observedVehicle != null)
		{
			observeColliders(false, _observedVehicle);
		}
		if (_smartBus != null)
		{
			_smartBus.unregisterOnTicketSold(onTicketSold);
		}
		Messenger<UnityEngine.GameObject>.RemoveAnonymousListener(MsgEvent.onSpeedCameraFlash, onSpeedCameraFlash);
		Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onDealtWithDoorBlocker, onDealtWithDoorBlocker);
		Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onEnterActionCam, onActionCamEntered);
		GARRETRATime.setTimescaleModifier("bigAccident", 1f);
	}

	/// <summary>
	/// Needs an active route. It collects every DoorInteractor under the starting garage and starts
	/// the door hint coroutine for them.
	/// </summary>
	private void OnDriveSessionStart()
	{
		if(Registry.Session.activeRoute != null)
		{
			var startingGarage = Registry.Session.activeRoute.getStartingGarage();
			var doorSwitches = new List<DoorInteractor>(startingGarage.GetComponentsInChildren<DoorInteractor>());
			StartCoroutine(hintAtClosestDoorInteractor(startingGarage, doorSwitches));
		}
	}

	/// <summary>
	/// Every 0.2 s while the player is within 50 m of the garage, it picks the nearest closed door
	/// switch that is 1 to 8 m away and in front of the player, then moves a hint beacon to it. The
	/// beacon is removed when the player walks away.
	/// </summary>
	private IEnumerator hintAtClosestDoorInteractor(CompanyGarage garage, List<DoorInteractor> doorSwitches)
	{
		if (garage == null || doorSwitches == null || doorSwitches.Count == 0)
		{
			yield break;
		}
		
		Transform currentTarget = null;
		int currentBeaconID = -1;

		while (true)
		{
			// Adds 1.5 m of height so distances are measured from roughly eye level, not from the
			// feet.
			Vector3 playerPos = Registry.player.getPosition() + Vector3.up * 1.5f;
			if ((playerPos - garage.getPosition()).sqrMagnitude > HelperFunctions.squared(50f)) break;
			
			float distance = float.MaxValue;
			DoorInteractor target = null;
			
			foreach (var doorInteractor in doorSwitches)
			{
				if (doorInteractor.target == null || doorInteractor.target.isDoorOpen()) continue;
				
				Vector3 viewVec = playerPos - doorInteractor.getPosition();
				float candDistance = viewVec.magnitude;
				// behind, too far or too close?
				if (candDistance > 8f || candDistance < 1f) continue;
				// A negative dot with the switch's forward axis means the player stands behind the
				// switch, so it is skipped.
				if (Vector3.Dot(doorInteractor.transform.forward, viewVec) < 0f) continue;
				
				viewVec /= candDistance;
				if (candDistance < distance)
				{
					distance = candDistance;
					target = doorInteractor;
				}
			}

			Transform doorTransform = target != null ? target.transform : null;
			// The beacon changes only when the chosen switch changes. If the target door is not
			// idle, currentTarget stays null, so the same switch is tried again on the next pass.
			if (currentTarget != doorTransform)
			{
				if (currentBeaconID >= 0)
				{
					GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon(currentBeaconID);
				}

				currentBeaconID = -1;
				if (target != null && target.target != null && target.target.isIdle())
				{
					currentTarget = doorTransform;
					// The beacon is shown only when the highlightInteractors setting is on.
					// Without it the target is still tracked but nothing is displayed.
					if (currentTarget != null && CustomSettings.data.highlightInteractors)
					{
						currentBeaconID = GARRETRASingleton<HintBeaconSystem>.inst.showBeacon(HintBeaconSystem.beacons.interact, currentTarget, null, false, -1, BUSLocaKeys.action_gateOpen, false, null, 25);
					}
				}
				else
				{
					currentTarget = null;
				}
			}
			
			yield return new WaitForSeconds(0.2f);
		}

		// Reached once the player is more than 50 m away, which removes any remaining beacon.
		if (currentBeaconID >= 0)
		{
			GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon(currentBeaconID);
		}
	}

	/// <summary>
	/// The vehicle change is handled first so every later check in this frame uses the current
	/// vehicle. The on-foot and driving branches then run separately, and the street report, door
	/// warnings and indicator timing run in both cases.
	/// </summary>
	protected void Update()
	{
		Driver player = Registry.player;
		if (_observedVehicle != player.getDrivenVehicle())
		{
			observePlayerVehicle(player.getDrivenVehicle());
		}

		if (_mixerSnapshots.Count > 0)
		{
			string occlusionName = _snapshotDefault;
			// Driving in third-person view keeps the default snapshot. On foot, or in any other
			// camera mode, the doors of the bus around the camera volume, or else of the driven
			// bus, choose between the open and closed snapshots.
			if ((!Registry.player.isDriving() || CustomSettings.data.cameraMode != CustomSettings.Settings.CameraMode.ThirdPerson))
			{
				FirstPersonCamVolume currCamVol = FirstPersonCamVolume.getVolumeOfPlayer();
				Bus playerBus = player.getDrivenVehicle() as Bus;
			
				if (currCamVol != null || playerBus != null)
				{
					// The bus containing the camera volume takes priority over the driven bus, so
					// standing inside a parked bus still uses its doors.
					Bus containingBus = currCamVol != null ? currCamVol.GetComponentInParent<Bus>() : playerBus;
					if (containingBus != null)
					{
						int doorsOpen = 0;
						for (int i = 0; i < containingBus.getDoorCount(); i++)
						{
							doorsOpen += containingBus.isDoorOpen(i) ? 1 : 0;
						}
				
						// Example: one open door out of three selects the any-door-open snapshot,
						// and zero open doors selects the all-doors-closed one.
						occlusionName = doorsOpen > 0 ? _snapshotAnyDoorOpen : _snapshotAllDoorsClosed;
					}
				}
			}

			List<UnityEngine.Audio.AudioMixerSnapshot> occlusionSnapshots;
			if (_mixerSnapshots.TryGetValue(occlusionName, out occlusionSnapshots))
			{
				for (int i = 0; i < occlusionSnapshots.Count; i++)
				{
					// This transition is requested every frame, including when the snapshot has
					// not changed.
					occlusionSnapshots[i].TransitionTo(0.25f);
				}
			}
			else
			{
				Debug.LogWarning(string.Format("Mixer snapshot {0} was not found in any of the referenced mixers!", occlusionName));
			}
		}
		
		Bus bus = _observedVehicle as Bus;

		Street street = null;
		float forwardFactor = 0f;
		if (bus != null)
		{
			street = bus.getOnStreet();
		
			if (street != null)
			{
				forwardFactor = bus.getOnStreetForwardFactor();
				
				// The attached intersection depends on the bus's position along the street, so
				// moving along the same street can change or clear it.
				Intersection intersection = Intersection.getAttachedIntersection(street, bus.getOnStreetForwardFactor());
				// When the intersection, lane or indicator changes, the old intersection's
				// incoming-player info is cleared. It is set again below with the current occupied
				// lanes.
				if (_currIntersection != intersection || _currLaneIndex != bus.getLaneIndex() || _currIndicatorState != bus.getIndicatorState())
				{
					if (_currIntersection != null)
					{
						_currIntersection.setIncomingPlayerInfo(null, null, null);
					}
					_currLaneIndex = bus.getLaneIndex();
					_currIndicatorState = bus.getIndicatorState();
				}
				_currIntersection = intersection;

				if (_currIntersection != null)
				{
					bool addIncoming = false;
					
					Intersection.StreetInfo info = _currIntersection.connectedStreets.Find(x => x.street == street);
					// A new link resets the stored projection to 0, so the first frame at a new
					// link cannot count as a crossing, because any product with 0 is 0.
					if (info != _currIntersectionStreet)
					{
						_currIntersectionStreet = info;
						_lastIntersectionProj = 0;
					}

					Vector3 diff = bus.getPosition() - _currIntersectionStreet.linkGenerator.transform.position;
					// Crossing and incoming checks run only within 30 m of the link's generator.
					// Further away the stored projection is not updated.
					if (diff.sqrMagnitude < 30f * 30f)
					{
						float proj = Vector3.Dot(diff, _currIntersectionStreet.linkGenerator.transform.forward);

						bool hasLight = _currIntersection.hasTrafficLights();
						bool hasGreen = _currIntersection.hasGreen(_currIntersectionStreet);
						// The bus is reported as incoming only past the link's zero line (positive
						// projection) and only when the intersection has no lights or the link has
						// green.
						if (!hasLight || hasGreen)
						{
							if (proj > 0f)
							{
								addIncoming = true;
							}
						}
						
						// A red crossing needs the sign of the projection to flip between frames
						// while the light is neither green nor yellow. Example: a previous
						// projection of -0.4 and a current one of 0.3 give -0.12, which is below
						// 0.
						if (hasLight && proj * _lastIntersectionProj < 0f && !hasGreen && !_currIntersection.hasYellow(_currIntersectionStreet))
						{
							// The fine, reputation loss, message and counter are applied only when
							// this link's last fine is older than redLightPassCooldown.
							if (_currIntersectionStreet.lastJumpedRedLightTime + redLightPassCooldown < Time.time)
							{
								GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).looseTickMoney(redLightPassFine, Company.TickData.Event.OverRedLight);
								GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, redLightPassReputationLoss, Company.TickData.Event.OverRedLight);
								Messenger<GameObject>.InvokeAnonymously(MsgEvent.onRedLightPassed, this.gameObject);
								NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Negative);
								
								string lostMoneyDesc = $"{Language.Get(BUSLocaKeys.sidebar_overRedLightFine)} -{redLightPassFine.ToString("C", Registry.currencyCultureInfo)}";
								GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(lostMoneyDesc, NotificationSystem.symbols.moneyLose, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
								GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
								GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getTickData().jumpedRedLights += 1;
								_currIntersectionStreet.lastJumpedRedLightTime = Time.time;
							}
							// Recorded even inside the cooldown, so processCollision can blame the
							// player for a collision right after any red crossing.
							_lastRedLightIncident = Time.time;
						}

						_lastIntersectionProj = proj;
					}
					
					// Set or cleared every frame, so the intersection always reflects whether the
					// bus is currently a valid incoming vehicle.
					if (addIncoming)
						_currIntersection.setIncomingPlayerInfo(_observedVehicle, _currIntersectionStreet, _observedVehicle.getAllOccupiedLanes());
					else
						_currIntersection.setIncomingPlayerInfo(null, null, null);
				}
				
				// Active while the absolute forward speed is below 4.2, about 15 km/h in the m/s
				// used by the /3.6 conversions elsewhere.
				bus.activateNMO(Mathf.Abs(bus.getForwardSpeed()) < 4.2f);
			}

			// Adds absolute speed times frame time, so reversing also counts as driven distance.
			GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getTickData().distanceDriven += HelperFunctions.abs(bus.getForwardSpeed()) * Time.deltaTime;
			
			if (bus.isBendyBus())
			{
				if (bus.isBendyBusBendWarningOn())
				{
					// The warning has no time limit (duration -1) and is added only once. It is
					// removed as soon as the bus reports the bend warning off.
					if (_bendyBusWarningNotificationID < 0)
					{
						_bendyBusWarningNotificationID = GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.message_bendyBusWillBreak, NotificationSystem.symbols.warning, -1, NotificationType.Message, NotificationSystem.colors.warning);
						GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNotification);
					}
				}
				else
				{
					if (_bendyBusWarningNotificationID >= 0)
					{
						GARRETRASingleton<NotificationSystem>.inst.removeNotification(_bendyBusWarningNotificationID);
					}
					_bendyBusWarningNotificationID = -1;
				}

				// Skipped while the bus is already resetting, so one over-bend is charged once
				// instead of every frame until the reset finishes.
				if(bus.isBendyBusBendTooMuch() && !bus.isResetting())
				{
					bus.resetToStreet();
					GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).looseTickMoney(bendyBusBrokenCost, Company.TickData.Event.BendyBusBroken);
					GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_BendyBusBroken, NotificationSystem.symbols.moneyLose, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
					GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
					NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Negative);
				}

			}

			SmartBus smartBus = bus.GetComponent<SmartBus>();
			// The comfort checks below run only while passengers are on board.
			if (smartBus != null && smartBus.getPassengerCount() > 0)
			{
				if (bus.getHandbrakeInput() >= 0.9f || bus.getBusstopBrake())
				{
					// Example: 7 m/s is above 20 / 3.6 = 5.56 m/s. If the last penalty was more
					// than 10 s ago, a penalty is given and _lastHarshBrake is updated.
					if (HelperFunctions.abs(bus.getForwardSpeed()) > fullBrakeMaxSpeed / 3.6f && _lastHarshBrake + 10.0f < Time.time)
					{
						_lastHarshBrake = Time.time;
						GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, repPenaltyForHarshBreaking, Company.TickData.Event.HarshBreaking);
						NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Negative);
						GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText((BUSLocaKeys.ui_tickevent_HarshBreaking.localized + "!"), NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
						GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
					}
				}

				if (bus.getOnStreet() == null)
				{
					// The first frame off the street stores the anchor. Later frames measure the
					// straight-line distance from that anchor.
					if (!offRoadPos.HasValue)
					{
						offRoadPos = bus.getPosition();
					}
					else
					{
						Vector3 currentOffRoadDist = bus.getPosition() - offRoadPos.Value;

						if (currentOffRoadDist.sqrMagnitude > HelperFunctions.squared(maxOffroadDistance))
						{
							GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, repPenaltyForOffroadDriving, Company.TickData.Event.OffroadDriving);
							NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Negative);
							GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_OffroadDriving, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
							GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
							// Clearing the anchor makes the next frame set a new one, so
							// continuous offroad driving is penalised again for every further
							// maxOffroadDistance (10 m by default).
							offRoadPos = null;
						}
					}
				}
				else
				{
					offRoadPos = null;
				}

				// The 3 s budget is refilled when it has run out or when steering is near zero.
				// Only uninterrupted hard cornering uses it up, so penalties come at most every 3
				// s of it.
				if (_timeUntilHighSpeedCorner < 0f || HelperFunctions.abs(bus.getStrafeInput()) < 0.01f)
				{
					_timeUntilHighSpeedCorner = 3f;
				}

				float stVelo = bus.getForwardSpeed();
				float cornerSpeedLimit = 30 / 3.6f;
				float cornerThreshold = 0.3f;
				// Hard cornering means more than 30 km/h (8.33 m/s) of forward speed with absolute
				// steering above 0.3.
				if (HelperFunctions.abs(stVelo) > cornerSpeedLimit && HelperFunctions.abs(bus.getStrafeInput()) > cornerThreshold)
				{
					_timeUntilHighSpeedCorner -= Time.deltaTime;
					if (_timeUntilHighSpeedCorner < 0f)
					{
						GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, highSpeedCorneringRepLoss, Company.TickData.Event.SharpCornering);
						NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Negative);
						GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_SharpCorner, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
						GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
					}
				}

				// A spent timer is refilled to 5 s. It is not refilled when speeding stops, so
				// separate short bursts add up towards a complaint.
				if (_timeToSpeedingComplaint < 0f)
				{
					_timeToSpeedingComplaint = 5f;
				}

				// Counts down only while above the street's limit plus tolerance, also above 50
				// km/h (13.9 m/s), and more than speedingCompliantInterval seconds after the last
				// complaint.
				if (bus.getOnStreet() != null && HelperFunctions.abs(bus.getForwardSpeed()) > bus.getOnStreet().getSpeedLimitPlusTolerance() &&
					HelperFunctions.abs(bus.getForwardSpeed()) > (50.0f * 1000.0f / 3600.0f) && _lastSpeedingComplaint + speedingCompliantInterval < Time.time)
				{
					_timeToSpeedingComplaint -= Time.deltaTime;

					if (_timeToSpeedingComplaint < 0f)
					{
						_lastSpeedingComplaint = Time.time;
						GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, speedingComplaintRepLoss, Company.TickData.Event.SpeedingComplaint);
						NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Negative);
						GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_SpeedingComplaint, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
						GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);

					}
				}
			}

			//Road One Way Check - Complaint System
			if (smartBus != null)
			{
				// A negative product of the bus's street forward factor and the street's one-way
				// factor means the bus drives against the allowed direction. Remembering the
				// street prevents a charge every frame.
				if (bus.getOnStreet() != null && bus.getOnStreet().isOneWay() && bus.getOnStreetForwardFactor() * bus.getOnStreet().getOneWayForwardFactor() < 0 && _lastOneWayComplaintStreet != bus.getOnStreet())
				{
					_lastOneWayComplaintStreet = bus.getOnStreet();
					GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, wrongOneWayRepLoss, Company.TickData.Event.WrongOneWayDir);
					NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Negative);
					GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_WrongOneWay, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
					GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
				}

				//Hand-Brake Warning
				bool brakeCondition = HelperFunctions.abs(bus.getForwardSpeed()) < 0.1f && bus.getForwardInput() > 0.5f &&
				 (bus.getBusstopBrake() || bus.getPermaHandbrakeInput() > 0.5f || bus.isRampFullyExtended()) &&
				 !GARRETRASingleton<QuickMenuController>.inst.isMenuShowing();
				 
				// Shown once with no time limit, and removed only when the condition becomes
				// false, so it cannot stack.
				if (this._brakeWarningNotificationID < 0 && brakeCondition)
				{
					string brakeMessage = BUSLocaKeys.message_hint_brakeWarning
						.localize(new object[] { InputSetup.getAssignedButton("Busstop Brake"), InputSetup.getAssignedButton("Parking Brake") });
					this._brakeWarningNotificationID = GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(brakeMessage, NotificationSystem.symbols.warning, -1, NotificationType.Hint, NotificationSystem.colors.warning);
					GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play (UISoundEvent.onNotification);
				}
				else if(!brakeCondition && this._brakeWarningNotificationID >= 0)
				{
					GARRETRASingleton<NotificationSystem>.inst.removeNotification(_brakeWarningNotificationID);
					this._brakeWarningNotificationID = -1;
				}
			}

			//See if Bus is (slowly) flipped on its side, then reset
			if (Vector3.Dot(bus.transform.up, Vector.Up) < 0.5f)
			{
				Vector3 busVel = bus.getVelocity();
				if (busVel.sqrMagnitude < 9.0f)
				{
					bus.resetToStreet();
				}
			}

			//Check whether Bus is terribly flying around
			Vector3 busVelocity = bus.getVelocity();

			// A speed above 35 m/s (126 km/h) is treated as the bus flying around and also
			// triggers a street reset.
			if (busVelocity.sqrMagnitude > HelperFunctions.squared(35f))
			{
				bus.resetToStreet();
			}
		}
		else
		{
			// On foot, falling below -15 or rising above 80 in height puts the player back at the
			// oldest stored grounded position, if there is one.
			if (Registry.player.getPosition().y < -15f || Registry.player.getPosition().y > 80f)
			{
				if (this._lastGroundedPositions.Count > 0)
				{
					Registry.player.setPosition(this._lastGroundedPositions.Peek());
				}
			}
			if (Registry.player.isGrounded())
			{
				// A new grounded position is stored only after moving more than 0.1 from the last
				// one. Once over 30 are stored, the oldest is dropped.
				if (this._lastGroundedPositions.Count <= 0 || (this._lastGroundedPositions.Last() - Registry.player.getPosition()).sqrMagnitude > HelperFunctions.squared(0.1f))
				{
					_lastGroundedPositions.Enqueue(Registry.player.getPosition());
				}
				if (_lastGroundedPositions.Count > 30)
				{
					_lastGroundedPositions.Dequeue();
				}
			}
		}
		
		if (Time.time > _nextTimeFindClosestStreet)
		{
			// On foot there is no bus street, so the street of the closest street node is used,
			// with a forward factor of 0.
			if (street == null)
			{
				StreetNode node = GARRETRASingleton<StreetSystem>.inst.getClosestStreetNode(player.getPosition(), false);
				if (node != null)
				{
					street = GARRETRASingleton<StreetSystem>.inst.getStreet(node.streetID);
				}
			}
			
			_nextTimeFindClosestStreet = Time.time + 2.0f;

			GARRETRASingleton<GameSessionManager>.inst.getIngameController().playerStreetChanged(street, forwardFactor);
		}

		//Door Warnings
		if (_doorStuckBus != null && this._doorStuckNotificationID >= 0)
		{
			if (player.getLastDrivenVehicle() != _doorStuckBus || !this._doorStuckBus.areAnyDoorsJammed())
			{
				removeDoorJammedWarning();
				GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(Mathf.RoundToInt(this.minMaxRepForInbusEvents.y), Mathf.RoundToInt(minMaxRepForInbusEvents.y), Company.TickData.Event.UnjammedDoor);
			}
		}
		
		if (_doorBlockedBus != null && this._doorBlockedNotificationID >= 0)
		{
			if (player.getLastDrivenVehicle() != _doorBlockedBus || !this._doorBlockedBus.areAnyDoorsBlocked())
			{
				removeDoorBlockedWarning();
			}
		}

		// Called with a null bus on foot, which removes any shown lever warning.
		checkDoorEmergencyLevers(bus);

		// Tracked only while moving forward. State 1 accumulates time, states below 1 reset it,
		// and other states keep the current value. onBusOpenedDoorAtNewStop needs at least 2.5 s
		// for the indicator bonus.
		if (this._smartBus != null && _smartBus.getBus().getForwardSpeed() > 0f)
		{
			if (_smartBus.getBus().getIndicatorState() == 1)
			{
				_rightIndicatorActiveDuration += Time.deltaTime;
			}
			else if (_smartBus.getBus().getIndicatorState() < 1)
			{
				_rightIndicatorActiveDuration = 0f;
			}
		}
	}

	/// <summary>
	/// Shows a warning without a time limit when an emergency lever is on and removes it when none
	/// is, changing only when the state flips.
	/// </summary>
	private void checkDoorEmergencyLevers(Bus bus)
	{
		bool foundLeverOn = bus != null && bus.isAnyDoorEmergencyLeverOn();

		if (foundLeverOn && _doorEmergencyWarningID < 0)
		{
			_doorEmergencyWarningID = GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.message_emergencyLeverOn, NotificationSystem.symbols.warning, -1, NotificationType.Message, NotificationSystem.colors.warning);
		}
		else if(!foundLeverOn && _doorEmergencyWarningID >= 0)
		{
			GARRETRASingleton<NotificationSystem>.inst.removeNotification(_doorEmergencyWarningID);
			_doorEmergencyWarningID = -1;
		}
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Every flash fines the player and counts one ticket. No cooldown applies here.
	/// </summary>
	private void onSpeedCameraFlash(GameObject speedCamera)
	{
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).looseTickMoney(speedTicketFine, Company.TickData.Event.SpeedingTicket);
		
		// The fine is formatted as currency with Registry.currencyCultureInfo.
		string lostMoneyDesc = $"{Language.Get(BUSLocaKeys.sidebar_speedingTicket)} -{speedTicketFine.ToString("C", Registry.currencyCultureInfo)}";
		GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(lostMoneyDesc, NotificationSystem.symbols.moneyLose, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
		GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getTickData().speedingTickets += 1;
	}
	
	/// <summary>
	/// The cashier comes from the Messenger's current sender, not from the argument. Reputation
	/// falls 0.2 per invalid ticket and fades out over 3 s once the receive time passes 16 s.
	/// </summary>
	private void onCashierPassengerHandled(GameObject passengerGO)
	{
		GameObject cashierGO = Messenger<UnityEngine.GameObject>.getCurrentSender() as GameObject;

		if (cashierGO == null)
		{
			Debug.LogError("Received cashier event was not sent by a cashier!", this.gameObject);
			return;
		}
		
		CashierBehavior cashierBehavior = cashierGO.GetComponent<CashierBehavior>();
		if (cashierBehavior == null)
		{
			Debug.LogError("Received cashier event from game-object that has no Cashier on it!", cashierGO);
			return;
		}
		
		const float maxTimeToPopUpDialog = 20;
		const float timeTillOptimalTimeout = maxTimeToPopUpDialog - 4;
		// Example: 2 invalid tickets give 0.6, and a receive time of 17 s gives (17 - 16) / 3 =
		// 0.33, so 0.6 * 0.67 = 0.4 and Lerp(1, 6, 0.4) = 3 out of 6. Five invalid tickets or 19 s
		// give 0.
		float repFactor = Mathf.Clamp01(1 - cashierBehavior.getInvalidTicketCount() * 0.2f);
		repFactor *= 1f - Mathf.Clamp01((cashierBehavior.getLastTicketReceiveDuration() - timeTillOptimalTimeout) / 3f);
		
		int rep = Mathf.RoundToInt(Mathf.Lerp(minMaxRepForCashier.x, minMaxRepForCashier.y, Mathf.Clamp01(repFactor)));
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(rep, Mathf.RoundToInt(minMaxRepForCashier.y), Company.TickData.Event.CashierHandling);
		NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Thanks, passengerGO.GetComponent<Character>());
	}

	/// <summary>
	/// Reacts to a stop detecting the player's bus. The stop is the current sender and the bus is
	/// the argument. Outside the tutorial it marks the player as at a stop and, when this is the
	/// route's next stop, advances the route.
	/// </summary>
	private void onBusDetectedAtStop(GameObject busObj)
	{
		if (Registry.Tutorial.doingTutorial)
		{
			return;
		}

		if (busObj == null)
		{
			return;
		}

		Bus bus = busObj.GetComponent<Bus>();
		if (bus == null)
		{
			return;
		}

		GameObject busstopObj = Messenger<UnityEngine.GameObject>.getCurrentSender() as GameObject;
		if (busstopObj == null)
		{
			return;
		}

		BusStopID busstop = busstopObj.GetComponent<BusStopID>();
		if (busstop == null)
		{
			return;
		}

		if (Registry.player.getDrivenVehicle() != bus)
		{
			return;
		}

		this._isPlayerAtStop = true;

		//Arrives at a busstop and this busstop lies ahead in the route
		if (Registry.Session.activeRoute.isNextStopAvailable() && Registry.Session.activeRoute.getNextStop().busstop == busstop.getSmartBusstop())
		{
			// Stored before the route moves on, so the departure check can later tell whether this
			// stop had to be served.
			this._haltRequiredOnLastBusstop = busstop.getSmartBusstop().getWaitingPassengerCount(false) > 0 || bus.isBusstopSignalOn();
			Registry.Session.activeRoute.moveToNextStop();

			//Arrived at route end-stop
			if (!Registry.Session.activeRoute.isNextStopAvailable())
			{
				SmartBus smartBus = bus.GetComponent<SmartBus>();
				this.completeRoute(smartBus);
			}
		}
	}

	public void completeRoute(SmartBus smartBus)
	{
		// wait until passengers are gone or 13 seconds are up for the demo
		StartCoroutine(routeCompletedCo(smartBus));
	}

	/// <summary>
	/// Polls once a second until the bus is gone or empty, or, in the demo version, until 13 s have
	/// passed. It then marks the session as completed and stores the bus ID, or -1 if there is no
	/// bus.
	/// </summary>
	private IEnumerator routeCompletedCo(SmartBus smartBus)
	{
		float startTime = Time.time;
		while (smartBus != null && smartBus.getPassengerCount() > 0 && (!Config.data.isDemoVersion || startTime + 13 > Time.time))
		{
			yield return new WaitForSeconds(1f);
		}

		Registry.Session.routeCompleted = true;
		Registry.Session.driveBusID = smartBus != null ? smartBus.getBus().ID : -1;

		//No route end signal in tutorial
		if (!Registry.Tutorial.doingTutorial)
		{
			GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNotification);
			GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.message_routeCompleted, NotificationSystem.symbols.info, -1f, NotificationType.Message, NotificationSystem.colors.info);
		}

		yield break;
	}

	/// <summary>
	/// The roles are reversed from onBusDetectedAtStop: here the bus is the sender and the stop is
	/// the argument. Only the player's bus leaving the stop it last arrived at starts the departure
	/// check.
	/// </summary>
	private void onBusLeavesStop(GameObject busstopObj)
	{
		GameObject busObj = Messenger<UnityEngine.GameObject>.getCurrentSender() as GameObject;

		if ((busObj == null) || (busstopObj == null))
		{ 
			return;
		}

		Bus bus = busObj.GetComponent<Bus>();
		BusStopID busstop = busstopObj.GetComponent<BusStopID>();

		if ((busstop == null) || (bus == null))
		{ 
			return;
		}

		if (Registry.player.getDrivenVehicle() != bus)
		{
			return;
		}
		
		this._isPlayerAtStop = false;

		//Bus leaves at right busstop
		int currStopID = Registry.Session.activeRoute.getNextStopIndex() - 1;
		if (currStopID >= 0 && Registry.Session.activeRoute.getStop(currStopID).busstopID == busstop.getID())
		{
			// Stops a still-running check so only one departure check exists at a time.
			if (_waitForBusLeaveBusstop != null)
			{
				StopCoroutine(_waitForBusLeaveBusstop);
			}
			_waitForBusLeaveBusstop = waitUntilBusLeftStopCo(bus, busstop.getSmartBusstop());

			StartCoroutine(_waitForBusLeaveBusstop);
		}
	}

	/// <summary>
	/// Polls every 0.5 s until the bus is 25 m from the stop. Unless the route has completed, it
	/// then penalises skipping a stop that required a halt, and leaving waiting passengers behind
	/// at a stop where it did halt.
	/// </summary>
	private IEnumerator waitUntilBusLeftStopCo(Bus bus, SmartBusstop busstop)
	{
		while ((bus.getPosition() - busstop.getPosition()).sqrMagnitude < 25 * 25)
		{
			yield return new WaitForSeconds(0.5f);
		}

		if (Registry.Session.routeCompleted)
		{
			yield break;
		}

		// _lastBusstopHaltedAt is set only when doors open at the correct stop, so passing a
		// required stop without opening doors is charged here.
		if (_haltRequiredOnLastBusstop && _lastBusstopHaltedAt != busstop)
		{
			GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, repPenaltyForWrongStopOrder, Company.TickData.Event.SkippedBusstop);
			GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_skippedBusstop, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
			GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
		}

		if (_lastBusstopHaltedAt == busstop && busstop.getWaitingPassengerCount(true) > 0)
		{
			GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, repPenaltyForLeavingPassengersBehind, Company.TickData.Event.LeavePassengersBehind);
			GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_passengersLeftBehind, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
			GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
			NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Negative);
		}
	}

	/// <summary>
	/// Registers with a sender filter and records the delegate so it can be removed later.
	/// </summary>
	private void addListener(MsgEvent evt, System.Object sender, System.Action<GameObject> handler)
	{
		Messenger<GameObject>.AddListener(evt, sender, handler);
		_registeredListener.Add(new ListenerInfo(evt, sender, handler));
	}

	/// <summary>
	/// Registers for the event from any sender and records it with a null sender.
	/// </summary>
	private void addGlobalListener(MsgEvent evt, System.Action<GameObject> handler)
	{
		Messenger<GameObject>.AddGlobalListener(evt, handler);
		_registeredGlobalListener.Add(new ListenerInfo(evt, null, handler));
	}

	/// <summary>
	/// Unregisters every recorded listener in both lists and clears them.
	/// </summary>
	private void removeAllListener()
	{
		foreach (var info in _registeredListener)
		{
			Messenger<GameObject>.RemoveListener(info.evt, info.sender, info.callback);
		}

		_registeredListener.Clear();

		foreach (var info in _registeredGlobalListener)
		{
			Messenger<GameObject>.RemoveGlobalListener(info.evt, info.callback);
		}

		_registeredGlobalListener.Clear();
	}

	/// <summary>
	/// Removes only sender-filtered listeners whose sender is this exact GameObject, matched by
	/// reference. Global listeners stay registered.
	/// </summary>
	private void removeAllListenerOfSender(GameObject sender)
	{
		List<ListenerInfo> senderListeners = _registeredListener.FindAll(x => x.sender == (System.Object)sender);
		foreach (var info in senderListeners)
		{
			Messenger<GameObject>.RemoveListener(info.evt, info.sender, info.callback);
		}
		_registeredListener.RemoveAll(x => x.sender == (System.Object)sender);
	}

	/// <summary>
	/// Called by PassengerFinder triggers on the observed vehicle. An NPC with an active character
	/// controller that is not a passenger of the last driven bus, hit above minSpeedForAccident,
	/// causes a game-over accident outside the tutorial. In the tutorial the NPC is destroyed
	/// instead.
	/// </summary>
	private void onCharacterCollision(GameObject c)
	{
		//Game has to be running and vehicle driving
		//NPC has to have character controller
		//NPC is not assigned to the driving bus
		//Player isn't going too slow

		CharacterNPC pax = c.GetComponent<CharacterNPC>();
		if (pax == null)
		{
			return;
		}

		if (!pax.isCharControllerEnabled())
		{
			return;
		}
		
		Vehicle lastDrivenVehicle = Registry.player.getLastDrivenVehicle();
		SmartBus smartBus = lastDrivenVehicle == null ? null : lastDrivenVehicle.GetComponent<SmartBus>();
		//Collision with attached Passenger
		if (smartBus != null)
		{
			System.Predicate<Character> pred = x => x == pax;
			// Passengers assigned to the bus are ignored, so boarding and leaving passengers
			// cannot trigger an accident.
			if (HelperFunctions.FindItem<Character>(smartBus.getAllPassengers(), pred))
			{
				return;
			}
		}

		if (smartBus.getBus().getVelocity().magnitude < minSpeedForAccident / 3.6f)
		{
			// player was not really driving
			return;
		}

		Messenger<GameObject>.InvokeAnonymously(MsgEvent.onPassengerAccident, this.gameObject);
		// Sets full controller rumble before the outcome is chosen, in the tutorial too.
		GARRETRAFriendSingleton<InputSetup>.inst.setXInputRumble(1.0f, 1f, 1f);

		//No big accident in tutorial, just pop the passenger from existence
		if (!Registry.Tutorial.doingTutorial)
		{
			StartCoroutine(bigAccidentCo());
		}
		else
		{
			GameObject.Destroy(c);
		}
	}

	/// <summary>
	/// Records the collision time before any filtering, then charges and announces only collisions
	/// that processCollision accepts, and only while no earlier accident notification is still
	/// showing.
	/// </summary>
	private void onVehicleCollisionEnter(Collision coll)
	{
		_lastVehicleCollisionTime = Time.time;

		bool isPlayerFault = false;
		if (this.processCollision(coll, out isPlayerFault) && !GARRETRASingleton<NotificationSystem>.inst.isNotificationActive(_lastAccidentNotification))
		{
			if (isPlayerFault)
			{
				crashIsPlayersFault(coll);
			}
			
			string accidentDesc = isPlayerFault ? Language.Get(BUSLocaKeys.sidebar_accident) : Language.Get(BUSLocaKeys.sidebar_accidentNotAtFault);
			// Fault decides the text, symbol and color: the info style when not at fault, the
			// money-loss style when at fault. The negative sound plays in both cases.
			_lastAccidentNotification = GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(accidentDesc, !isPlayerFault ? NotificationSystem.symbols.info : NotificationSystem.symbols.moneyLose, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, !isPlayerFault ? NotificationSystem.colors.info : NotificationSystem.colors.negative);
			GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
		}
	}

	/// <summary>
	/// Returns false for contacts that should not count, and otherwise sets selfCaused from a chain
	/// of fault rules. Force feedback is played partway through, so some ignored hits, such as
	/// wheel-only or overhead contacts, still produce rumble.
	/// </summary>
	private bool processCollision(Collision coll, out bool selfCaused)
	{
		selfCaused = false;
		if (coll.contacts.Length <= 0)
		{
			// No actual hit? WAT??
			return false;
		}
		
		if(coll.collider.isTrigger)
		{
			return false;
		}

		// Uses the rigidbody's object when there is one, so parts of a compound vehicle compare
		// equal to the vehicle itself.
		GameObject go = (coll.collider.attachedRigidbody == null) ? coll.collider.gameObject : coll.collider.attachedRigidbody.gameObject;
		if (go == _observedVehicle.gameObject)
		{
			return false;
		}

		Bus testBus = _observedVehicle as Bus;
		if (testBus && testBus.isBendyBus() && go == testBus.getBendyBusRear().gameObject)
		{
			//Collision to bendy Bus in Cornering
			return false;
		}
		
		// ignore hits on loose objects unless they are heavy
		if (go.GetComponent<Rigidbody>() != null && !go.GetComponent<Rigidbody>().isKinematic && go.GetComponent<Rigidbody>().mass < 10f)
		{
			return false;
		}
		
		// if not colliding with any vehicle or world geometry, ignore it
		if (!LayersExtension.AddCharacters(LayersExtension.AddVehicles(LayersExtension.AddStatic(LayersExtension.AddDynamics(Layers.Start())))).contains(coll.collider.gameObject.layer))
		{
			return false;
		}

		// Horizontal unit direction from the vehicle's center of mass to the first contact. It is
		// used for the force-feedback side and for the frontal test.
		Vector3 diff = coll.contacts[0].point - _observedVehicle.getCenterOfMass();
		diff.y = 0;
		Vector3 dir = diff.normalized;

		//Force Feedback
		float strength = 0;
		float force = 1f;
		float speed = coll.relativeVelocity.magnitude;
		// Feedback starts above 3 times the collision threshold setting. Strength rises linearly
		// up to 15 of relative speed, so 7.5 gives 0.5 times the forces setting. The side maps
		// dir.x from -1..1 to 0..1, with 0.5 meaning straight ahead or behind.
		if (speed > 3f * CustomSettings.data.getFfbSetting(CustomSettings.Settings.FFBSettings.CollisionThreshold))
		{
			strength = Mathf.InverseLerp(0, 15, coll.relativeVelocity.magnitude) * CustomSettings.data.getFfbSetting(CustomSettings.Settings.FFBSettings.CollisionForces);
			force = Mathf.InverseLerp(-1, 1, dir.x);	// where is the impact coming from?
		}
		else {
			strength = 0;
		}

		Rapid.Tools.Graph.Log("collision", speed, strength > 0 ? 0.5f * speed : 0);
		

		// Frontal means the contact lies within about 37 degrees (a dot above 0.8) of the
		// vehicle's forward or backward axis and the vehicle is moving towards it.
		bool frontal = HelperFunctions.abs(Vector3.Dot(_observedVehicle.getForwardDirection(), dir)) > 0.8f && Vector3.Dot(_observedVehicle.getVelocity(), dir) > 0;
		if(strength > 0)
		{
			GARRETRAFriendSingleton<ForceFeedbackManager>.inst.playCollision(strength, force, frontal);
		}

		// check whether collider is a wheel collider

		bool hitWheel = true;
		foreach (ContactPoint cont in coll.contacts)
		{
			if (! (cont.thisCollider is WheelCollider))
			{
				hitWheel = false;
				break;
			}
		}

		if (hitWheel)
		{
			return false;
		}
		
		Vector3 norm = coll.contacts[0].normal;
		if (norm.y < -0.7f)
		{
			// sometimes when a near vehicle fly over our bus, it will be
			// counted as collision; workaround for now: if hit is from above, ignore it
			return false;
		}

		Vector3 vel = coll.relativeVelocity;
		// Example: a relative velocity of (0.3, 2, 0) becomes (0.3, 0.2, 0) with length 0.36,
		// which is below 0.56 m/s and is ignored.
		vel.y *= 0.1f;	// let's NOT be that picky about hitting other vehicles
		if (vel.sqrMagnitude < HelperFunctions.squared(minSpeedForAccident/3.6f))
		{
		   return false;
		}


		// The rules below only blame the other side for vehicle hits. Anything else that gets this
		// far falls through to player fault at the end.
		Vehicle otherVeh = go.GetComponent<Vehicle>();
		// important: the if checks must return false before forward speed check
		if (otherVeh != null)
		{
			VehicleNPC npc = otherVeh as VehicleNPC;
			if (npc != null) {
				// A positive dot of the two velocities means the same direction, which gives a 2 s
				// timeout. Otherwise the hit is treated as head-on and gets the full
				// accidentTimeout.
				if (Vector3.Dot(_observedVehicle.getVelocity(), npc.getVelocity()) > 0) {	// if we are faster in the same direction, ignore easy timeouts
					npc.goIntoDriveTimeout(2, true);
				}
				else {	// we are head on. Yay, definitely goto disasterous timeout!
					npc.goIntoDriveTimeout(accidentTimeout * ((npc is VehicleEmergencyNPC)?0.2f:1), true);
				}
			}

			if (frontal)
			{
				// player latched from behind
				selfCaused = true;
				return true;	
			}

			// jumped red light? count is as player fault
			if (_lastRedLightIncident > -1f && _lastRedLightIncident + redLightAutoFaultDuration > Time.time)
			{
				selfCaused = true;
				return true;
			}

			if (_currIntersection != null)
			{
				// Requires the bus to be before the link line (negative projection) and within 30
				// m of an intersection with no lights, on a link without priority.
				Vector3 vdiff = _observedVehicle.getPosition() - _currIntersectionStreet.linkGenerator.transform.position;
				float vproj = Vector3.Dot(vdiff, _currIntersectionStreet.linkGenerator.transform.forward);

				if (vproj < 0f && vdiff.sqrMagnitude < 30f * 30f && !_currIntersection.hasTrafficLights() && !_currIntersectionStreet.priorityStreet)
				{
					// collsion near intersection with other vehicle that has priority roights: bus is always at fault
					selfCaused = true;
					return true;
				}
			}

			Vector3 otherDiff = coll.contacts[0].point - otherVeh.getCenterOfMass();
			otherDiff.y = 0;
			
			// If the other vehicle moves faster towards the contact than this vehicle moves
			// towards it, the other one is blamed. Otherwise the player is.
			if (Vector3.Dot(otherVeh.getVelocity(), otherDiff.normalized) > Vector3.Dot(_observedVehicle.getVelocity(), dir))
			{
				// other vehicle is faster in hit direction than we are
				selfCaused = false;	// other is to blame, it has higher relative velocity
				return true;
			}
		}

		selfCaused = true;
		return true;		
	}

	/// <summary>
	/// Averages the absolute normal component of the relative velocity over all contacts, with the
	/// vertical part scaled by 0.1, to get the impact speed. The cost, statistics and lerped
	/// reputation loss follow from that speed.
	/// </summary>
	private void crashIsPlayersFault(Collision coll)
	{
		Vector3 vel = coll.relativeVelocity;
		vel.y *= 0.1f;	// let's not punish hitting things on the ground

		float avgSpeed = 0;
		for (int i = 0; i < coll.contacts.Length; ++i)
		{
			avgSpeed += HelperFunctions.abs(Vector3.Dot(coll.contacts[i].normal, vel));
		}
		avgSpeed /= coll.contacts.Length;		
		
		Messenger<GameObject>.InvokeAnonymously(MsgEvent.onAccident, this.gameObject);
		float accidentCost = 0;
		if (avgSpeed > bigAccidentThresholdSpeed / 3.6f)
		{
			accidentCost = bigAccidentCostPercentage * GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getCompanyData().money;
			accidentCost = Mathf.Round(bigAccidentThresholdSpeed * accidentCostPerSpeed);
		}
		else
		{
			// Example: an average of 5 m/s gives 5 * 3.6 * 250 = 4500. An average of 0.1 m/s gives
			// 90, which the minimum raises to 250.
			accidentCost = avgSpeed * 3.6f * accidentCostPerSpeed; // 3.6f: m/s * 3.6 = km/h
			accidentCost = Mathf.Round(Mathf.Max(accidentCost, minCostForSmallAccident));
		}

		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getTickData().accidentsCost += accidentCost;
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getTickData().accidentsCount += 1;
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).looseTickMoney(accidentCost, Company.TickData.Event.Accident);
		// The loss reaches its maximum at 10 m/s. An average of 2 m/s gives Lerp(5, 30, 0.2) = 10.
		int rep = Mathf.RoundToInt(Mathf.Lerp(minMaxAccidentReputationLoss.x, minMaxAccidentReputationLoss.y, Mathf.Clamp01(avgSpeed / 10f)));
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, rep, Company.TickData.Event.Accident);
		NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Negative);
	}

	/// <summary>
	/// Runs once at a time. It stops dialogues and the log, fades to black, drops the timescale
	/// modifier to 0.001 and opens a dialogue whose callback resets the tick and switches to
	/// company management. After the flag clears, it waits 1 s and sets the modifier back to 1.
	/// </summary>
	private IEnumerator bigAccidentCo()
	{
		if (_bigAccidentCo)
		{
			yield break;
		}
		
		_bigAccidentCo = true;

		// The VoiceOverSystem and NPC dialogue directors are stopped, and each step of the NPC
		// chain is null-checked before the next is used.
		GARRETRAFriendSingleton<VoiceOverSystem>.inst.abortAllDialogs(int.MaxValue);
		var gameSessionManager = GARRETRASingleton<GameSessionManager>.inst;
		if (gameSessionManager)
		{
			var playerController = gameSessionManager.getIngameController();
			if (playerController)
			{
				var aiDirector = playerController.aiDirector;
				if (aiDirector)
				{
					var npcDialogDirector = aiDirector.getNPCDialogueDirector();
					if (npcDialogDirector)
					{
						npcDialogDirector.abortAllDialogs();
					}
				}
			}
		}
		
		//Stop Speech bubbles/dialogues
		if (GARRETRASingleton<IngameLog>.inst)
		{
			GARRETRASingleton<IngameLog>.inst.clear();
		}
		
		Debug.Log("Player had an accident with people involved! Game Over!", this.gameObject);
		CameraEffects.registerFullScreenBlend(1, -1, 0.2f, 1, Color.black, GARRETRACamera.main);

		yield return WaitForSecondsRT(0.2f);
		GARRETRATime.setTimescaleModifier("bigAccident", 0.001f);
		// The callback clears _bigAccidentCo, which ends the polling loop below.
		GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((DialogueResult res) =>
		{
			_bigAccidentCo = false;
			GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).resetTick();
			GARRETRASingleton<GameSessionManager>.inst.switchToCompanyManagement();
		},
		GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_accidentPassenger_title, BUSLocaKeys.dlg_accidentPassenger_content,
		GARRETRASingleton<DialogueManager>.inst.bigAccidentBanner, Color.black, null, 600);

		while (_bigAccidentCo)
		{
			yield return WaitForSecondsRT(0.1f);
		}

		yield return WaitForSecondsRT(1f);
		GARRETRATime.setTimescaleModifier("bigAccident", 1f);
	}

	/// <summary>
	/// Also covers the rear part of a bendy bus, so its collisions and passenger contacts are
	/// observed too.
	/// </summary>
	private void observeColliders(bool register, Vehicle v)
	{
		observeColliders(register, v.gameObject);
		
		Bus testBus = v as Bus;
		if ((testBus != null) && (testBus.isBendyBus()))
		{
			observeColliders(register, testBus.getBendyBusRear().gameObject);
		}
	}
	
	/// <summary>
	/// Registers or unregisters the collision callback on the object's CollisionDelegate and the
	/// character callback on every PassengerFinder in its children. Register and unregister must be
	/// called with the same objects.
	/// </summary>
	private void observeColliders(bool register, GameObject go)
	{
		CollisionDelegate colDel = go.GetComponent<CollisionDelegate>();
		if (colDel)
		{
			if (register)
				colDel.registerOnCollisionEnter(onVehicleCollisionEnter);
			else
				colDel.unregisterOnCollisionEnter(onVehicleCollisionEnter);
		}

		PassengerFinder[] finders = go.GetComponentsInChildren<PassengerFinder>();
		foreach (PassengerFinder f in finders)
		{
			if (register)
				f.registerOnEnter(onCharacterCollision);
			else
				f.unregisterOnEnter(onCharacterCollision);
		}
	}
	
	
	/// <summary>
	/// The order matters: detach the old vehicle's listeners, colliders, intersection info and
	/// ticket callback, then clear intersection state, swap, attach the new vehicle and announce
	/// it. A null vehicle, when the player is on foot, only detaches.
	/// </summary>
	private void observePlayerVehicle(Vehicle v)
	{
		if (_observedVehicle != null)
		{
			removeAllListenerOfSender(_observedVehicle.gameObject);
			observeColliders(false, _observedVehicle);
			if (_currIntersection != null)
			{
				_currIntersection.setIncomingPlayerInfo(null, null, null);
			}
		}
		if(_smartBus != null)
		{
			_smartBus.unregisterOnTicketSold(onTicketSold);
		}
		
		_currIntersection = null;
		_currLaneIndex = -1;
		_currIndicatorState = 0;
		_currIntersectionStreet = null;
		
		_observedVehicle = v;
		_smartBus = (_observedVehicle == null) ? null : _observedVehicle.GetComponent<SmartBus>();

		if (_observedVehicle != null)
		{
			// Registered with the vehicle's GameObject as sender, so removeAllListenerOfSender can
			// remove exactly these when the vehicle changes.
			addListener(MsgEvent.onBusOpenedDoorAtNewStop, _observedVehicle.gameObject, onBusOpenedDoorAtNewStop);
			addListener(MsgEvent.onDoorStuck, _observedVehicle.gameObject, onDoorStuck);
			addListener(MsgEvent.onDoorBlocked, _observedVehicle.gameObject, onDoorBlocked);
			addListener(MsgEvent.onDrivingWithOpenDoor, _observedVehicle.gameObject, onDrivingWithOpenDoor);
			addListener(MsgEvent.onDrivingWhileKnelt, _observedVehicle.gameObject, onDrivingWhileKnelt);

			addListener(MsgEvent.onAirConditionIgnored, _observedVehicle.gameObject, onACrequestIgnored);
			addListener(MsgEvent.onAirConditionGranted, _observedVehicle.gameObject, (GameObject obj) => onACaction(true));
			addListener(MsgEvent.onAirConditionDenied, _observedVehicle.gameObject, (GameObject obj) => onACaction(false));
		
			addListener(MsgEvent.onRejectedDrunk, _observedVehicle.gameObject, (GameObject obj) => onDrunkPassengerEvent(true));
			addListener(MsgEvent.onGaveTicketToDrunk, _observedVehicle.gameObject, (GameObject obj) => onDrunkPassengerEvent(false));
		
		
			observeColliders(true, _observedVehicle);
		}
		
		if(_smartBus != null)
		{
			_smartBus.registerOnTicketSold(onTicketSold);
		}

		Messenger<GameObject>.InvokeAnonymously(MsgEvent.onPlayerVehicleChanged, v == null ? null : v.gameObject);
	}

	private void onLeftCockpit(GameObject driverGO)
	{
		if(_leaveCockpitWarningHintID >= 0)
		{
			GARRETRASingleton<NotificationSystem>.inst.removeNotification(_leaveCockpitWarningHintID);
		}
		_leaveCockpitWarningHintID = -1;
	}
	
	/// <summary>
	/// Shows the exit hint for 5 s with the parking and bus-stop brake buttons, and does not add it
	/// again while the previous one is still present.
	/// </summary>
	private void onFailedToLeaveCockpit(GameObject busGO)
	{
		if (_leaveCockpitWarningHintID >= 0 && GARRETRASingleton<NotificationSystem>.inst.getNotification(_leaveCockpitWarningHintID) != null)
		{
			return;
		}
		
		string message = BUSLocaKeys.message_hint_exitCockpitWarning.localize(new object[]{ InputSetup.getAssignedButton("Parking Brake"), InputSetup.getAssignedButton("Busstop Brake") });
		_leaveCockpitWarningHintID = GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(message, NotificationSystem.symbols.info, 5, NotificationType.Hint, NotificationSystem.colors.info);
		GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play (UISoundEvent.onNotification);
	}
	
	/// <summary>
	/// Scores each halted stop once when doors open. A correct stop earns timing, indicator and
	/// position rewards and records _lastBusstopHaltedAt. A route stop out of order, or a stop off
	/// the route, earns a penalty and the wrong-stop message.
	/// </summary>
	private void onBusOpenedDoorAtNewStop(GameObject stop)
	{
		if(_smartBus == null)
			return;
		
		if (_smartBus.getLastHaltedBusstop() == null)
		{
			return;
		}

		if (_lastEvaluatedBusstop == _smartBus.getLastHaltedBusstop())
		{
			return;
		}

		BusStopID busstop = stop.GetComponent<BusStopID>();
		if (busstop == null)
		{
			Debug.LogWarning("Busstop had no BusStopID!", stop);
			return;
		}

		// Tutorial Action Cam Hint
		if (!Registry.Session.wasActionCamActiveOnce && GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getCompanyData().ticksPassed < 4 &&
			Registry.Session.activeRoute.getNextStopIndex() <= 1 && CustomSettings.data.highlightInteractors &&
			!Config.data.isDemoVersion && !Registry.Tutorial.doingTutorial)
		{
			if (_actionCamHintID >= 0)
			{
				GARRETRASingleton<NotificationSystem>.inst.removeNotification(_actionCamHintID);
			}
			_actionCamHintID = GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(BUSLocaKeys.ui_actionCamHint_.localize(new object[]{ InputSetup.getAssignedButton("Action Cam") }),
				NotificationSystem.symbols.info, 5, NotificationType.Hint, NotificationSystem.colors.info);
			GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play (UISoundEvent.onNotification);
		}

		Debug.Log("Bus halting: " + busstop.busstopName, stop);

		//Busstop should be the next one
		bool hasIncorrectStop = false;
		
		if (Registry.Session.activeRoute != null && Registry.Session.activeRoute.containsStop(busstop.getID()))
		{
			// In the tutorial the expected stop is the route's next stop. Otherwise it is the stop
			// the route just advanced past on arrival.
			BusRouteRuntime.RouteStop lastStop = Registry.Tutorial.doingTutorial ? Registry.Session.activeRoute.getNextStop() : Registry.Session.activeRoute.getStop(Registry.Session.activeRoute.getNextStopIndex() - 1);
			if (lastStop.busstop == busstop.getSmartBusstop())
			{
				//Correct Busstop order (no skips) and correct Busstop 
				
				float currTimeToStop = Registry.Session.activeRoute.getScheduleTimeToStop(Registry.Session.activeRoute.getNextStopIndex() - 1);
				float discardLimitSec = 10; // 10 seconds to early are still fine
				// Example: 70 s late (a value of -70) gives 1 - 60 / 180 = 0.67, which is a little
				// late. 5 s late or early gives 1, which is on time, and 190 s late gives 0, which
				// is very late.
				float onTimePosRep = 1f - Mathf.Clamp01((-currTimeToStop - discardLimitSec) / (3 * 60f));
				
				if (onTimePosRep >= 1)
				{
					GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_busstopOnTime, NotificationSystem.symbols.reputation, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.positive);
					GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onPositiveNotification);
				}
				else if(onTimePosRep > 0.001f)
				{
					GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_busstopLittleLate, NotificationSystem.symbols.reputation, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.positive);
					GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onPositiveNotification);
				}
				else
				{
					GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_busstopVeryLate, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
					GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
				}
				
				GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(Mathf.RoundToInt(onTimePosRep * maxRepForBusstopTiming), maxRepForBusstopTiming, Company.TickData.Event.WrongBusstop);

				GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getTickData().busStopStops += 1;
				//Schedule Delay
				if (currTimeToStop < 0)
				{
					// Only a negative time counts, as its absolute value added to the delay total.
					GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getTickData().accumulatedScheduleDelays += Mathf.Abs(currTimeToStop);
				}

				// The bonus needs either at least 2.5 s of right indicator while driving, or a
				// last indicator state of right that was set less than 5 s ago.
				if (_rightIndicatorActiveDuration >= 2.5f || (_smartBus.getBus().getLastIndicatorState(out var lastRightIndicatorOn) == 1 && (Time.time - lastRightIndicatorOn < 5f)))
				{
					GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(repBonusForUsingIndicatorAtBusstop, repBonusForUsingIndicatorAtBusstop, Company.TickData.Event.IndicatorUsedBusstop);
					GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_indicatorBonus, NotificationSystem.symbols.reputation, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.positive);
					GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onPositiveNotification);
				}

				// Read by waitUntilBusLeftStopCo to decide whether the stop was served.
				_lastBusstopHaltedAt = busstop.getSmartBusstop();
				GARRETRASingleton<GameSessionManager>.inst.getIngameController().disableFunMission();
			}
			else
			{
				//Busstop order was skipped
				GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, repPenaltyForWrongStopOrder, Company.TickData.Event.WrongBusstopOrder);
				
				hasIncorrectStop = true;
			}
		}
		else
		{
			//Busstop is not part of the route
			GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, repPenaltyForWrongBusstop, Company.TickData.Event.WrongBusstop);
			
			hasIncorrectStop = true;
		}

		if (hasIncorrectStop)
		{
			GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.message_wrongBusstop, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
			GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNegativeNotification);
		}
		else
		{	float dot = _smartBus.getLastHaltedBusstop().evalHaltingPosition(_smartBus.getBus());

			const float goodDotLimit = 0.8f;
			const float mediumDotLimit = 0.6f;
			
			GARRETRALocaKey text;
			Color textColor = NotificationSystem.colors.positive;
			Sprite symbol = NotificationSystem.symbols.reputation;
			int repGain = reputationForPerfectBusStop;
			if (dot > goodDotLimit)
			{	//very close to bus stop
				text = BUSLocaKeys.sidebar_BusstopPos2;
				NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Positive);
				repGain = (int) (repGain * 1.5f);
			}
			else if (dot > mediumDotLimit)
			{
				text = BUSLocaKeys.sidebar_BusstopPos1;
			}
			else
			{
				//much bad error
				text = BUSLocaKeys.sidebar_BusstopPos0;
				NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Negative);
				textColor = NotificationSystem.colors.negative;
				symbol = NotificationSystem.symbols.reputationLoss;
				repGain = 0;
			}
			GARRETRASingleton<NotificationSystem>.inst.addNotification(text, symbol, NotificationSystem.defaultNotificationDuration,
				NotificationType.Sidebar, textColor);
			
			GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onPositiveNotification);
			GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(repGain, reputationForPerfectBusStop, Company.TickData.Event.PerfectBusStop);
		}

		// Recorded for correct and incorrect stops alike, so opening the doors again at the same
		// halted stop is not scored again.
		_lastEvaluatedBusstop = _smartBus.getLastHaltedBusstop();

	}
	
	private void onActionCamEntered(GameObject veh)
	{
		if (_actionCamHintID >= 0)
		{
			GARRETRASingleton<NotificationSystem>.inst.removeNotification(_actionCamHintID);
		}
	}
	
	/// <summary>
	/// Any value of zero or below is shown with the loss symbol, color and sound.
	/// </summary>
	private void onTicketSold(float value)
	{
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickMoneyFromTicket(value);
		
		string moneyRateDesc = $"{Language.Get(BUSLocaKeys.sidebar_moneyFromTicket)} {value.ToString("C", Registry.currencyCultureInfo)}";
		bool gainedMoney = value > 0f;
		GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(moneyRateDesc, !gainedMoney ? NotificationSystem.symbols.moneyLose : NotificationSystem.symbols.money, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, !gainedMoney ? NotificationSystem.colors.negative : NotificationSystem.colors.positive);
		GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(!gainedMoney ? UISoundEvent.onNegativeNotification : UISoundEvent.onPositiveNotification);
	}
	
	private void onPassengerBoarded(GameObject obj)
	{
		// Counts every boarding, from any bus.
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getTickData().passengersTransported += 1;

		GameObject sender = Messenger<GameObject>.getCurrentSender() as GameObject;
		if (sender != null)
		{
			SmartBus smartBus = sender.GetComponent<SmartBus>();
			SmartBusstop busstop = smartBus != null ? smartBus.getLastHaltedBusstop() : null;
			
			// The kneeling bonus needs the sender's bus to be the player's driven bus, kneeling,
			// at a halted stop that has not already paid the bonus.
			if (smartBus != null && busstop != null && busstop != _lastBustopKneelingBonus && Registry.player.getDrivenVehicle() == smartBus.getBus() && smartBus.getBus().isKneeling())
			{
				GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(BUSLocaKeys.sidebar_kneelingBonus.localized, NotificationSystem.symbols.reputation, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.positive);
				GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onPositiveNotification);
				GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(repBonusForUsingKneeling, repBonusForUsingKneeling, Company.TickData.Event.WellKnelt);
				_lastBustopKneelingBonus = busstop;
			}
		}
	}

	private void onBusHornSounded(GameObject obj)
	{
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getTickData().hornUseCount += 1;
	}

	private void onMadeCarClearBusstop(GameObject obj)
	{
		// A fixed factor of 0.5 gives 25, used as both reputation earned and at stake.
		int rep = Mathf.RoundToInt(Mathf.Lerp(minMaxRepForInbusEvents.x, minMaxRepForInbusEvents.y, 0.5f));
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(rep, rep, Company.TickData.Event.ClearBusstop);
		NPCReactionsDirector.triggerReaction(NPCReactionsDirector.ReactionType.Positive);
		GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_BusstopCleared, NotificationSystem.symbols.reputation, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.positive);
	}

	private void onCoffeeDrink(GameObject obj)
	{
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).getTickData().coffeesConsumed += 1;

		// A factor of 0 gives the lower bound, 10 with the defaults.
		int rep = Mathf.RoundToInt(Mathf.Lerp(minMaxRepForInbusEvents.x, minMaxRepForInbusEvents.y, 0.0f));
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation((int)(rep * 1.5f), rep, Company.TickData.Event.DrunkCoffee);
		GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_CoffeeDrunk, NotificationSystem.symbols.reputation, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.positive);
	}

	/// <summary>
	/// Boarding a late runner earns 10 of 10, and abandoning one earns 0 of 10.
	/// </summary>
	private void onLateRunningEvent(bool boarded)
	{
		int rep = Mathf.RoundToInt(Mathf.Lerp(minMaxRepForInbusEvents.x, minMaxRepForInbusEvents.y, 0.0f));
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(boarded ? rep : 0, rep, Company.TickData.Event.PassengerRequests);

		if (boarded)
		{
			GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_LateRunningWaited, NotificationSystem.symbols.reputation, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.positive);
		}
		else
		{
			GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_LateRunningIgnored, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
		}
	}

	/// <summary>
	/// A factor of 0.3 gives 19 at stake, earned only when the wheelchair was handled.
	/// </summary>
	private void onWheelChairEvent(bool success)
	{
		int rep = Mathf.RoundToInt(Mathf.Lerp(minMaxRepForInbusEvents.x, minMaxRepForInbusEvents.y, 0.3f));
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(success ? rep : 0, rep, Company.TickData.Event.PassengerRequests);
		GARRETRASingleton<NotificationSystem>.inst.addNotification(!success ? BUSLocaKeys.sidebar_RampIgnored : BUSLocaKeys.sidebar_RampGranted, !success ? NotificationSystem.symbols.reputationLoss : NotificationSystem.symbols.reputation, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, !success ? NotificationSystem.colors.negative : NotificationSystem.colors.positive);
	}

	/// <summary>
	/// A factor of 0.5 gives 25 at stake, earned only when the trouble maker was dealt with.
	/// </summary>
	private void onTroubleMakerEvent(bool dealtWith)
	{
		int rep = Mathf.RoundToInt(Mathf.Lerp(minMaxRepForInbusEvents.x, minMaxRepForInbusEvents.y, 0.5f));
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(dealtWith ? rep : 0, rep, Company.TickData.Event.PassengerRequests);
		GARRETRASingleton<NotificationSystem>.inst.addNotification(!dealtWith ? BUSLocaKeys.sidebar_TroubleMakerIgnored : BUSLocaKeys.sidebar_TroubleMakerDealt, !dealtWith ? NotificationSystem.symbols.reputationLoss : NotificationSystem.symbols.reputation, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, !dealtWith ? NotificationSystem.colors.negative : NotificationSystem.colors.positive);
	}

	/// <summary>
	/// Rejecting a drunk passenger earns 25, and selling them a ticket earns 0 of 25.
	/// </summary>
	private void onDrunkPassengerEvent(bool rejected)
	{
		int rep = Mathf.RoundToInt(Mathf.Lerp(minMaxRepForInbusEvents.x, minMaxRepForInbusEvents.y, 0.5f));
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(!rejected ? 0 : rep, rep, Company.TickData.Event.PassengerRequests);
		GARRETRASingleton<NotificationSystem>.inst.addNotification(!rejected ? BUSLocaKeys.sidebar_DrunkPassengerAccepted : BUSLocaKeys.sidebar_DrunkPassengerRejected, !rejected ? NotificationSystem.symbols.reputationLoss : NotificationSystem.symbols.reputation, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, !rejected ? NotificationSystem.colors.negative : NotificationSystem.colors.positive);
	}

	/// <summary>
	/// An ignored request puts 10 at stake and earns none of it.
	/// </summary>
	private void onACrequestIgnored(GameObject obj)
	{
		int rep = Mathf.RoundToInt(Mathf.Lerp(minMaxRepForInbusEvents.x, minMaxRepForInbusEvents.y, 0.0f));
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, rep, Company.TickData.Event.PassengerRequests);
		GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_ACchangeMissed, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
	}

	/// <summary>
	/// Granting earns 10 of 10, and denying earns 0 of 10.
	/// </summary>
	private void onACaction(bool granted)
	{
		int rep = Mathf.RoundToInt(Mathf.Lerp(minMaxRepForInbusEvents.x, minMaxRepForInbusEvents.y, 0.0f));
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(granted ? rep : 0, rep, Company.TickData.Event.PassengerRequests);
		GARRETRASingleton<NotificationSystem>.inst.addNotification(!granted ? BUSLocaKeys.sidebar_ACchangeDenied : BUSLocaKeys.sidebar_ACchangeGranted, !granted ? NotificationSystem.symbols.reputationLoss : NotificationSystem.symbols.reputation, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, !granted ? NotificationSystem.colors.negative : NotificationSystem.colors.positive);
	}

	/// <summary>
	/// Opens one jammed-door message with no time limit. Update removes it when the door is freed
	/// or the player changes vehicle.
	/// </summary>
	private void onDoorStuck(GameObject vehicleObject)
	{
		Bus bus = vehicleObject.GetComponent<Bus>();
		if (bus == null)
		{
			return;
		}
		
		if (_doorStuckBus != null)
		{
			return;
		}
		
		_doorStuckNotificationID = GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.message_doorJammed, NotificationSystem.symbols.warning, -1, NotificationType.Message, NotificationSystem.colors.info);
		GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNotification);
		_doorStuckBus = bus;
	}
	
	/// <summary>
	/// Clearing the bus makes onDoorStuck accept the next jam again.
	/// </summary>
	private void removeDoorJammedWarning()
	{
		GARRETRASingleton<NotificationSystem>.inst.removeNotification(_doorStuckNotificationID);
		_doorStuckNotificationID = -1;
		_doorStuckBus = null;
	}
	
	private void onDoorBlocked(GameObject vehicleObject)
	{
		Bus bus = vehicleObject.GetComponent<Bus>();
		if (bus == null)
		{
			return;
		}
		
		if (_doorBlockedBus != null)
		{
			return;
		}
		
		// The message includes the button bound to Mirror View.
		_doorBlockedNotificationID = GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(BUSLocaKeys.message_doorBlocked.localized + " [" + InputSetup.getAssignedButton("Mirror View") + "]", NotificationSystem.symbols.warning, -1, NotificationType.Message, NotificationSystem.colors.info);
		GARRETRAFriendSingleton<UISoundController>.instance<PlayerObserver>(this).play(UISoundEvent.onNotification);
		_doorBlockedBus = bus;
	}

	/// <summary>
	/// Unblocks the tracked bus, or else the player's last driven bus. The message itself is
	/// removed by Update once no door reports as blocked.
	/// </summary>
	private void onDealtWithDoorBlocker(GameObject go)
	{
		if (_doorBlockedBus)
		{
			_doorBlockedBus.unblockAllDoors();
		}
		else
		{
			Bus bus = Registry.player.getLastDrivenVehicle() as Bus;
			if (bus != null)
				bus.unblockAllDoors();
		}
	}
	
	private void removeDoorBlockedWarning()
	{
		GARRETRASingleton<NotificationSystem>.inst.removeNotification(_doorBlockedNotificationID);
		_doorBlockedNotificationID = -1;
		_doorBlockedBus = null;
	}

	private void onDrivingWithOpenDoor(GameObject go)
	{
		// A factor of 0.7 gives 31, charged in full.
		int rep = Mathf.RoundToInt(Mathf.Lerp(minMaxRepForInbusEvents.x, minMaxRepForInbusEvents.y, 0.7f));
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, rep, Company.TickData.Event.UnjammedDoor);
		GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_DrivingWithOpenDoor, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
		GARRETRAFriendSingleton<UISoundController>.inst.play(UISoundEvent.onNegativeNotification);
	}

	private void onDrivingWhileKnelt(GameObject go)
	{
		GARRETRAFriendSingleton<Company>.instance<PlayerObserver>(this).addTickReputation(0, repMalusForDrivingWhileKneeling, Company.TickData.Event.KneltWhileDriving);
		GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_kneelingMalus, NotificationSystem.symbols.reputationLoss, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.negative);
		GARRETRAFriendSingleton<UISoundController>.inst.play(UISoundEvent.onNegativeNotification);
	}

	#endregion
}
