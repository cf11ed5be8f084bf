/*
 * Runs the guided tutorial drive as a fixed list of stages. initSequence places the player and
 * camera, spawns the guide NPC and the bus, builds a route from the serialized stops and fills
 * _sequence. startSequence then starts play, a coroutine that enters each stage in order and polls
 * its doneCheck once per frame until it returns true, then calls exit. Stages reach the NPC and
 * bus through the static fields, so initSequence must run before any stage is built or played. A
 * stage that aborts passes that on through the next stage's from argument, letting a chain of
 * "after succeeded" stages be skipped together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialSequence : GARRETRAFriendSingleton<TutorialSequence>, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<GARRETRALodSystemBase>.Friend, GARRETRAFriendSingleton<PlayerObserver>.Friend
{
	[SerializeField]
	private Transform playerSpawnPoint;
	[SerializeField]
	private GameObject tutorialNPCPrefab;
	/// <summary>
	/// Static so the nested Stage classes can use the guide without a reference to this instance;
	/// set in initSequence and read by almost every stage.
	/// </summary>
	private static CharacterNPC _npc;
	/// <summary>
	/// Taken from the same clone as _npc; only makeBenWave uses it.
	/// </summary>
	private static PassengerMecanimController _anim;

	[SerializeField]
	private Transform tutorialNPCSpawnPoint;
	[SerializeField]
	private GameObject busPrefab;
	/// <summary>
	/// Taken from _smartBus.getBus(); both are static for the same reason as _npc.
	/// </summary>
	private static Bus _bus;
	private static SmartBus _smartBus;
	[SerializeField]
	private Transform busSpawnPoint;
	[SerializeField]
	private GameObject activateDuringTutorial;
	[SerializeField]
	private IntersectionSemaphores firstIntersection;

	[SerializeField]
	private List<SmartBusstop> busStops;

	/// <summary>
	/// Created at the NPC's spawn position in initSequence, added to the NPC in npcIntroduction and
	/// removed again in busStartup.
	/// </summary>
	private TutorialGoToTargetAI _goToBusBehavior;

	/// <summary>
	/// Kept from onAwake so OnDriveSessionStart always derives the tutorial value from the original
	/// and never doubles an already doubled time.
	/// </summary>
	private float _initGreentime;

	/// <summary>
	/// Set once the full cashier explanation has played to the end; while it stays false the
	/// explanation is offered again at the next cashier stop.
	/// </summary>
	private bool _verboseCashierExplanationDone;
	/// <summary>
	/// True only during the stop that is running the full explanation, so cashierHandling skips the
	/// short closing line there.
	/// </summary>
	private bool _doingVerboseCashierExplanation;

	private const float _hintDelay = 5f; //time of empty screen before displaying notification/hint

	/// <summary>
	/// busStopSequence, cashierHandling and stopProcedure compare stops against these constants.
	/// continueProcedure adds the unjam stages for BusStop.E directly rather than through
	/// _doorJamAtStop.
	/// </summary>
	private const BusStop _firstBusStop = BusStop.C;
	private const BusStop _delayedHintsFromStop = BusStop.E; //from stop E on: add delay to hints/beacons/notifications
	private const BusStop _doorJamAtStop = BusStop.E;
	/// <summary>
	/// cashierHandling uses its cashier branch for this stop and every later one, while
	/// busStopSequence keeps the cashier working only here and at _secondCashierStop.
	/// </summary>
	private const BusStop _firstCashierStop = BusStop.F;
	private const BusStop _secondCashierStop = BusStop.G;
	private const BusStop _lastBusStop = BusStop.H;

	//indexes from stop C - H
	private enum BusStop {
		/// <summary>
		/// Values 0 to 5 index busStops and are compared numerically for "from this stop on"
		/// checks.
		/// </summary>
		C,D,E,F,G,H
	}


	private const float _maxCockpitInteractorDistance = 2f;
	private List<Stage> _sequence;
	/// <summary>
	/// Starting at -1 means an accident is voiced only after Time.time passes 4 s.
	/// </summary>
	private float _lastAccidentTime = -1;

	private void onRedLightPassed(GameObject go) {
		// Chooses one of the two red-light lines with equal chance on each call.
		GARRETRAFriendSingleton<VoiceOverSystem>.inst.enqueue(_npc.gameObject, Random.value<0.5f ? BUSLocaKeys.vo_tut_redLight_02 : BUSLocaKeys.vo_tut_redLight_01, 10);	
	}

	private void onAccident(GameObject go) {
		// Example: an accident voiced at 20 s blocks the ones at 23 s and 25 s; one at 25.1 s is
		// voiced again.
		if(Time.time > _lastAccidentTime + 5) {
			GARRETRAFriendSingleton<VoiceOverSystem>.inst.enqueue(_npc.gameObject, Random.value<0.5f ? BUSLocaKeys.vo_tut_accident_02 : BUSLocaKeys.vo_tut_accident_01, 10);
			_lastAccidentTime = Time.time;
		}
	}

	/// <summary>
	/// Besides the voice line, puts the bus back on the street whenever a bus exists.
	/// </summary>
	private void onPassengerAccident(GameObject go) {
		GARRETRAFriendSingleton<VoiceOverSystem>.inst.enqueue(_npc.gameObject, BUSLocaKeys.vo_tut_personHit, 50);
		if (_bus != null)
			_bus.resetToStreet();	
	}

	private void onBusDoorOpen(GameObject go) {
		// Uses the absolute forward speed, so opening a door while reversing faster than 3 also
		// draws the driving warning.
		if (_bus.getForwardSpeed().abs() > 3f) {
			GARRETRAFriendSingleton<VoiceOverSystem>.inst.enqueue(_npc.gameObject, BUSLocaKeys.vo_tut_warn_openingDoorWhileDriving, 40);
		} else {
			SmartBusstop lastStop = _smartBus.getLastReachedStop();
			// A null last stop means no stop has been reached yet and counts as opening outside a
			// stop.
			if (lastStop == null || !lastStop.getBussesInTrigger().Contains(_smartBus)) {
				GARRETRAFriendSingleton<VoiceOverSystem>.inst.enqueue(_npc.gameObject, BUSLocaKeys.vo_tut_warn_openingDoorOutsideStop, 30);				
			}
		}
	}

	protected override void onAwake()
	{
		base.onAwake();
		if (firstIntersection != null)
			_initGreentime = firstIntersection.semaphoreGroups[1].greenDuration;
	}

	/// <summary>
	/// Applies the tutorial-only tweaks; it receives the broadcast sent at the end of initSequence.
	/// </summary>
	private void OnDriveSessionStart()
	{
		if (activateDuringTutorial != null)
			activateDuringTutorial.SetActive(Registry.Tutorial.doingTutorial);

		if (firstIntersection != null)
			firstIntersection.semaphoreGroups[1].greenDuration = Registry.Tutorial.doingTutorial ? _initGreentime * 2 : _initGreentime;
	}

	/// <summary>
	/// Must run before startSequence. When busStops is empty it logs an error and returns before
	/// the map and door flags and _sequence are set, but after the listeners, NPC and bus are
	/// already in place.
	/// </summary>
	public void initSequence(TutorialController controller)
	{
		Messenger<GameObject>.AddAnonymousListener(MsgEvent.onRedLightPassed, onRedLightPassed);
		Messenger<GameObject>.AddAnonymousListener(MsgEvent.onAccident, onAccident);
		Messenger<GameObject>.AddAnonymousListener(MsgEvent.onPassengerAccident, onPassengerAccident);
		Messenger<GameObject>.AddAnonymousListener(SoundEvent.onBusDoorOpen, onBusDoorOpen);

		if (playerSpawnPoint)
		{
			Registry.player.setPosition(playerSpawnPoint.position);
			Registry.player.setForwardDirection(playerSpawnPoint.forward);

			// Moves the camera to the player's pivot so the first frame starts at the spawn point.
			GARRETRACamera.main.transform.position = Registry.player.getCameraPivotPosition();
			GARRETRACamera.main.transform.forward = playerSpawnPoint.forward;
		}
		else
		{
			Debug.LogError("No player spawnpoint was set on the TutorialController!", this);
		}
		
		//Tutorial NPC
		if (tutorialNPCSpawnPoint && tutorialNPCPrefab)
		{
			GameObject clone = Instantiate(tutorialNPCPrefab, tutorialNPCSpawnPoint.position, tutorialNPCSpawnPoint.rotation) as GameObject;
			_npc = clone.GetComponent<CharacterNPC>();
			_anim = clone.GetComponent<PassengerMecanimController>();
		}
		else
		{
			Debug.LogError("No guide prefab or guide spawnpoint was set!", this);
		}

		//Use first bus
		if (busPrefab && busSpawnPoint)
		{
			GameObject clone = Instantiate(busPrefab, busSpawnPoint.position, busSpawnPoint.rotation) as GameObject;
			_smartBus = clone.GetComponent<SmartBus>();
			// Starts with the cashier out of order; busStopSequence sets the flag again for each
			// stop.
			_smartBus.setCashierOutOfOrder(true);
			_bus = _smartBus.getBus();
			Registry.spawnedBusses.Add(_bus);

			// Reads _npc, so it needs the NPC branch above to have spawned the guide.
			_goToBusBehavior = new TutorialGoToTargetAI(_npc.getPosition());
		}
		else
		{
			Debug.LogError("Tutorial bus prefab or spawn point was not defined!", this);
		}

		if (busStops != null && busStops.Count > 0)
		{
			List<int> _route = new List<int>();
			foreach (SmartBusstop b in busStops)
			{
				_route.Add(b.getBusstopID().getID());
			}
			// Replaces any active route with one made from the tutorial stop IDs in list order.
			Registry.Session.activeRoute = new BusRouteRuntime(-1, _route, false);
			Registry.Session.routeCompleted = false;

			//Setting up the busStops
			foreach (SmartBusstop b in SmartBusstop.getAllBusstops())
			{
				if (b == null) continue;
				// Every stop in the scene gets the flag, and only the one whose ID equals the
				// route's last ID gets true; with route [3, 7, 9] only stop 9 is an end station.
				b.setEndStation(b.getBusstopID().getID() == _route.last(false));
			}
		}
		else
		{
			Debug.LogError("5 BusStops need to be defined on the TutorialSequence! Cannot continue with Tutorial setup.", this.gameObject);
			return;
		}

		// The map stays hidden until drivingALittle shows it, and the doors stay locked until
		// busStartup unlocks them.
		Registry.Tutorial.hideMap = true;
		Registry.Tutorial.busDoorsLocked = true;

		//Tutorial behavior
		//-----
		
		_sequence = new List<Stage>();
		// The order of these calls is the order in which play runs the stages.
		_sequence.AddRange(firstSteps());
		_sequence.AddRange(npcIntroduction());
		_sequence.AddRange(busStartup());
		_sequence.AddRange(drivingALittle());

		//C
		_sequence.AddRange(busStopSequence(_firstBusStop));

		//N
		_sequence.AddRange(cruiseControl());

		//D
		_sequence.AddRange(busStopSequence(BusStop.D));

		//NPC tells a story
		_sequence.AddRange(npcTellsAStory());

		//E
		_sequence.AddRange(busStopSequence(_delayedHintsFromStop));

		//F
		_sequence.AddRange(busStopSequence(_firstCashierStop));

		//OPT
		_sequence.Add(new DlgStage(false, BUSLocaKeys.vo_tutOPT_G_01));
		
		//G
		_sequence.AddRange(busStopSequence(_secondCashierStop));
	
		//NPC tells another story
		_sequence.AddRange(npcTellsAnotherStory());

		//H
		_sequence.AddRange(busStopSequence(_lastBusStop));

		//driving home
		_sequence.AddRange(driveHomeSequence());
		
		//make sure the tutorial bus doesn't spawn any animals or additional passengers
		foreach(GameObject go in GameObject.FindObjectsOfType<GameObject>())
		{
			// Only root objects get the broadcast because BroadcastMessage already walks all
			// children, so each object receives it once.
			if (go != null && go.transform.parent == null){
				// DontRequireReceiver keeps objects without an OnDriveSessionStart method from
				// logging errors.
				go.BroadcastMessage(Registry.Events.OnDriveSessionStart, SendMessageOptions.DontRequireReceiver);
			}
		}

		//always force third person
		CustomSettings.data.cameraMode = CustomSettings.Settings.CameraMode.ThirdPerson;
	}

	/// <summary>
	/// The guide waves whenever the player is over 10 m away, between the walking and looking
	/// lessons. The last message's move and show limits are -1, so only the player coming within 7
	/// m of the NPC ends it.
	/// </summary>
	private Stage[] firstSteps()
	{
		List<Stage> l = new List<Stage>();

		l.Add(new WaitStage(2f));
		l.Add(makeBenWave(10f));			
		l.Add(new DlgStage(true, 60f, BUSLocaKeys.vo_tutA_01));

		l.Add(new LearnToWalk());
		l.Add(makeBenWave(10f));
		l.Add(new LookAround());
		l.Add(makeBenWave(10f));

		// Squared distances avoid a square root: the test is sqrMagnitude < 49.
		l.Add(new MsgStageSimple(BUSLocaKeys.message_tutGoToGuide.localized, () => { return (Registry.player.getPosition() - _npc.getPosition()).sqrMagnitude < HelperFunctions.squared(7f); }, maxPlayerMoveDistance: -1, minMessageShowDuration: -1));
		return l.ToArray();
	}

	/// <summary>
	/// The WorkStage runs its check once when entered and ends at once. Example: with the player 12
	/// m away and minPlayerDist 10, the NPC plays the wait-for-me animation for 2 s; at 8 m nothing
	/// happens.
	/// </summary>
	private Stage makeBenWave(float minPlayerDist)
	{
		return new WorkStage(() => {
			if (((Registry.player.getPosition() - _npc.getPosition()).sqrMagnitude > HelperFunctions.squared(minPlayerDist))) {
				_anim.startWaitForMeAnimation(2f);
			}
		});
	}

	/// <summary>
	/// The guide starts walking to the bus while B_01 plays without blocking. Its speed is ramped
	/// from 0.5 to 0.6 and later to 1. The follow message has a 7 s show time and no ready check,
	/// so it stays on screen for 7 s while its stage ends at once.
	/// </summary>
	private Stage[] npcIntroduction()
	{
		List<Stage> l = new List<Stage>();
		l.Add(new WorkStage(() => { _npc.addBehavior(_goToBusBehavior); }));
		l.Add(new DlgStage(false, BUSLocaKeys.vo_tutB_01));
		l.Add(new WaitStage(2f));
		l.Add(new WorkStage(() => { _goToBusBehavior.setTarget(_npc, getPosInFrontOfBusDoor()); }));
		l.Add(new AccelerationStage(_npc, 0.5f, 0.6f, 1));
		l.Add(new WaitStage(1f));
		l.Add(new MsgStageSimple(BUSLocaKeys.message_tutFollowGuide.localized, minMessageShowDuration: 7, maxPlayerMoveDistance: 5));
		// If B_01 starts at once, a 10 s clip gives a 7 s ramp that ends about 11 s after the clip
		// began, counting the 2 s wait, 1 s ramp and 1 s wait before it.
		l.Add(new AccelerationStage(_npc, 0.6f, 1, VoiceOverSystem.getClipDuration(BUSLocaKeys.vo_tutB_01, _npc.gameObject)-2-1));
		l.Add(new DlgStage(true, BUSLocaKeys.vo_tutB_02));
		return l.ToArray();
	}

	/// <summary>
	/// Returns a point two units along the bus's strafe direction and two units behind the bottom
	/// of the first front door.
	/// </summary>
	private Vector3 getPosInFrontOfBusDoor()
	{
		Vector3 doorPos = _bus.getDoorBottomPos(_bus.getFirstDoorOfType(Bus.DoorType.Front));
		Vector3 targetPos = doorPos + (_bus.getStrafeDirection() * 2) - (_bus.getForwardDirection() * 2);

		return targetPos;
	}

	/// <summary>
	/// Covers walking to the bus, boarding and preparing the bus to drive. Each stage waits for the
	/// player to complete one action, and beacons mark the matching cockpit controls.
	/// </summary>
	private Stage[] busStartup()
	{
		List<Stage> l = new List<Stage>();

		// Waits until the guide is within 15 m of its target next to the door before asking the
		// player to follow.
		l.Add(new WaitStage(() => { return (_npc.getPosition() - getPosInFrontOfBusDoor()).sqrMagnitude < HelperFunctions.squared(15); }));
		l.Add(new MsgStageSimple(BUSLocaKeys.message_tutGoToGuide.localized, readyCheck: () => { return (Registry.player.getPosition() - _npc.getPosition()).sqrMagnitude < HelperFunctions.squared(15); }, hintDelay: 0.1f));
		l.Add(new DlgStage(false, BUSLocaKeys.vo_tutB_04, BUSLocaKeys.vo_tutB_05));
		// Waiting until the NPC has no path means it has stopped walking before its behaviour is
		// removed and it is turned.
		l.Add(new WaitStage(() => { return _npc.hasPath() == false; }));
		l.Add(new WorkStage(() => { 
			_npc.removeBehavior(_goToBusBehavior);
			
		}));
		l.Add(new WorkStage(() => { _npc.setForwardDirection(_bus.getDoorBottomPos(_bus.getFirstDoorOfType(Bus.DoorType.Front)) - _npc.getPosition(), forceMeshRotate: true); }));
		// Unlocked only here, just before the player is asked to open the front doors.
		l.Add(new WorkStage(() => { Registry.Tutorial.busDoorsLocked = false; }));
		// The check limits beacons to front-door interactors, and the stage ends once the front
		// doors are open.
		l.Add(new InteractorBeacon<BusDoorInteractor>(text: BUSLocaKeys.message_tutOpenDoorsFromOutside.localized, check: (x) => { return x.affectedDoors == Bus.DoorType.Front; }, readyCheck: () => { return _bus.areDoorsOpen(Bus.DoorType.Front); }, showInteractorHint: true));
		l.Add(new DlgStage(false, BUSLocaKeys.vo_tutB_06));
		l.Add(new InteractorBeacon<EnterVehicleInteractor>(text: BUSLocaKeys.message_tutEnterCockpit.localized, readyCheck: () => { return _bus.hasDriver(); }));
		// Enters at once; the seating is done by a coroutine started in NpcBoardBus.
		l.Add(new NpcBoardBus());
		l.Add(new DlgStage(true, BUSLocaKeys.vo_tutB_07));
		// Adds a 15 s notice naming the button assigned to "Lock Screen" and ends at once.
		l.Add(showInteractorHint(15));
		// Only interactors that turn the ignition to the right get an active beacon.
		l.Add(new InteractorBeacon<IgnitionInteractor>(text: BUSLocaKeys.message_tutTurnOnIgnition.localized, check: (x) => { return x.turnsRight; }, readyCheck: () => { return _bus.isEngineRunning(); }));
		l.Add(new DlgStage(false, BUSLocaKeys.vo_tutB_08a));
		l.Add(new InteractorBeacon<VehLightSwitchInteractor>(text: BUSLocaKeys.message_tutTurnOnHeadlights.localized, readyCheck: () => { return _bus.getVehicleLightState() == 2; }, maxPlayerMoveDistance: 10));
		// Only switches for lights still off are marked, and maxCount 1 keeps a single beacon
		// active. Example: with the cockpit lights on, only the first of the cashier and passenger
		// switches lights up until it is used.
		l.Add(new InteractorBeacon<LightToggleInteractor>(text: BUSLocaKeys.message_tutTurnOnInBusLights.localized, check: (x) => { return !_bus.areLightsOn(x.affectedLightGroup); }, readyCheck: () => { return _bus.areLightsOn(Bus.LightGroup.Cockpit) && _bus.areLightsOn(Bus.LightGroup.Cashier) && _bus.areLightsOn(Bus.LightGroup.Passenger); }, maxCount: 1, maxPlayerMoveDistance: 10));
		// maxDistance 2 limits beacons to door switches within 2 m of the player when the beacons
		// are placed.
		l.Add(new InteractorBeacon<BusDoorInteractor>(text: BUSLocaKeys.message_tutCloseAllDoors.localized, check: (x) => { return _bus.areDoorsOpen(x.affectedDoors); }, readyCheck: () => { return _bus.areAnyDoorsOpen() == false;  }, maxDistance: 2f, maxPlayerMoveDistance: 10));
		l.Add(new InteractorBeacon<HandbrakeInteractor>(text: BUSLocaKeys.message_tutReleaseParkingBrake.localized, readyCheck: () => { return _bus.getPermaHandbrakeInput() < 0.5f; }));
		// initSequence already forces third person, so this ends at its first poll unless the mode
		// has changed since.
		l.Add(new MsgStageSimple(BUSLocaKeys.message_tutChangeToThirdPerson.localized, readyCheck: () => { return CustomSettings.data.cameraMode == CustomSettings.Settings.CameraMode.ThirdPerson; }, maxPlayerMoveDistance: 20));
		l.Add(new MsgStageSimple(BUSLocaKeys.message_tutBusControls.localized, readyCheck: () => { return _bus.getForwardSpeed() > 3f; }));
		return l.ToArray();
	}

	/// <summary>
	/// B_09 and B_10 use the abort constructor, so each plays blocking but is cut short once any
	/// stop has been reached.
	/// </summary>
	private Stage[] drivingALittle()
	{
		List<Stage> l = new List<Stage>();

		l.Add(new WaitStage(1f));

		l.Add(new DlgStage(() => { return _smartBus.getLastReachedStop() != null; },  BUSLocaKeys.vo_tutB_09));
		l.Add(new WaitStage(3f));
		l.Add(new WorkStage(() => { Registry.Tutorial.hideMap = false; }));
		// Also ends once a stop is reached, so a player who stays off the road near a stop does
		// not stall the sequence.
		l.Add(new WaitStage(() => { return _bus.isOffRoad() == false || _smartBus.getLastReachedStop() != null; }));
		// With no ready check this ends after the 1 s blocking time, while the notice stays up for
		// its 5 s show time.
		l.Add(new MsgStageSimple(BUSLocaKeys.message_tutGPSInfo.localized, blockingDuration: 1, minMessageShowDuration: 5));
		l.Add(new DlgStage(() => { return _smartBus.getLastReachedStop() != null; }, BUSLocaKeys.vo_tutB_10));
		return l.ToArray();
	}

	/// <summary>
	/// Adds a timed notice naming the button bound to "Lock Screen" and ends in the same step.
	/// </summary>
	private Stage showInteractorHint(float duration)
	{
		return new WorkStage(() => {
			GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(BUSLocaKeys.message_hintUnlockCursor_.localize(new object[] { "[" + InputSetup.getAssignedButton("Lock Screen") + "]" }), NotificationSystem.symbols.info, duration, NotificationType.Hint, NotificationSystem.colors.info);
		});
	}

	/// <summary>
	/// The cruise control message ends once cruise control is on, but not before 5 s. It also ends
	/// if the player moves more than 100 m from where the message began.
	/// </summary>
	private Stage[] cruiseControl()
	{
		List<Stage> l = new List<Stage>();
		l.Add(new WaitStage(5));
		l.Add(new MsgStageSimple(text: BUSLocaKeys.action_cruiseControlOn.localized + " [" + InputSetup.getAssignedButton("Cruise Control") + "]", readyCheck: () => { return _bus.cruiseControlEnabled(); }, blockingDuration: 5, maxPlayerMoveDistance: 100));
		return l.ToArray();
	}

	/// <summary>
	/// Returns the stages for one stop: approach, indicator, full stop, stop procedure, cashier or
	/// boarding, waiting for passengers, then leaving. It returns an empty array when the stop has
	/// no entry in busStops.
	/// </summary>
	private Stage[] busStopSequence(BusStop stopNumber)
	{
		List<Stage> l = new List<Stage>();

		if(stopNumber < 0 || busStops == null || stopNumber >= (BusStop)busStops.Count)
		{
			Debug.LogError("Stop number " + stopNumber + " not found!", this);
			return l.ToArray();
		}

		// Evaluated when the stage is entered, using the captured stopNumber; the cashier works
		// only at F and G.
		l.Add(new WorkStage(() => { _smartBus.setCashierOutOfOrder(stopNumber != _firstCashierStop && stopNumber != _secondCashierStop); }));

		SmartBusstop stop = busStops[(int)stopNumber];

		//WAITING AT BUS STOPS
		//-------
		if (stopNumber == _firstBusStop)
		{
			// Only at the first stop: waits until the player is within 120 m, then plays C_01,
			// which is cut short once a stop is reached.
			l.Add(new WaitStage(() => { return (Registry.player.getPosition() - stop.getPosition()).sqrMagnitude < HelperFunctions.squared(120); }));
			l.Add(new DlgStage(() => { return _smartBus.getLastReachedStop() != null; }, BUSLocaKeys.vo_tutC_01));
		}

		//bus stop has been reached
		l.Add(new WaitStage(() => 
		{ 
			// Counts as reached when this is the last reached stop, or when the bus is within 15
			// m. Beyond 100 m it does not count; between those the stop must lie ahead or on the
			// bus's street.
			if (_smartBus.getLastReachedStop() == stop) return true;

			Vector3 stopDir = stop.getPosition() - _bus.getPosition();
			float distSqrd = stopDir.sqrMagnitude;

			if (distSqrd < HelperFunctions.squared(15)) {
				return true;
			} else if(distSqrd > HelperFunctions.squared(100)) {
				return false;
			} else {
				// stopDir keeps its length of 15 to 100 here, so the 0.75 threshold is a small
				// distance along the forward direction and not an angle limit.
				return HelperFunctions.dot(stopDir, _bus.getForwardDirection()) > 0.75f || _bus.getOnStreet() == stop.getOnStreet();
			}
		}));

		// Ends as soon as the bus is nearly stopped, the indicator state is positive or the stop
		// is reached, so a player who never signals is not held up.
		l.Add(new MsgStageSimple(text: BUSLocaKeys.message_tutRightIndicator.localized, hintDelay: (int)stopNumber >= (int)_delayedHintsFromStop ? _hintDelay : 0, readyCheck: () => { return _bus.getForwardSpeed() < 0.5f || _bus.getIndicatorState() > 0 || _smartBus.getLastReachedStop() == stop; }));

		//full stop has been executed
		l.Add(new WaitStage(() => 
		{ 
			// All three must hold: speed below 0.5, this stop reached, and the stop handling this
			// bus.
			return _bus.getForwardSpeed().abs() < 0.5f && _smartBus.getLastReachedStop() == stop && stop.getHandledBus() == _smartBus;
		}));
		
		//a door jam is about to happen here
		if (stopNumber == _doorJamAtStop) {
			// Scheduled before the doors open so that closing them in continueProcedure runs into
			// the jam.
			l.Add(new WorkStage(() => { _bus.scheduleDoorJam(); }));
		}

		l.AddRange(stopProcedure(stopNumber));
		l.AddRange(cashierHandling(stopNumber));

		//wait until the procedure has finished, then continue
		l.Add(new WaitStage(() => { return (_smartBus.isUnboarding() == false && stop.getWaitingPassengerCount() == 0) || _smartBus.getBus().getForwardSpeed().abs() > 3f; }));
		l.Add(new WaitStage(() => { return _smartBus.isCashierBusy() == false; }));

		l.AddRange(continueProcedure(stopNumber));

		//after starting the bus
		if (stopNumber == BusStop.C)
		{
			// Played after continueProcedure, when the bus has left stop C.
			l.Add(new DlgStage(true, BUSLocaKeys.vo_tutC_06));
		}

		return l.ToArray();
	}

	/// <summary>
	/// Non-blocking, so the story plays while the sequence moves on to stop D.
	/// </summary>
	private Stage[] npcTellsAStory()
	{
		List<Stage> l = new List<Stage>();
		l.Add(new DlgStage(false, BUSLocaKeys.vo_tutOPT_DE_01, BUSLocaKeys.vo_tutOPT_DE_02, BUSLocaKeys.vo_tutOPT_DE_03, 
												BUSLocaKeys.vo_tutOPT_DE_04, BUSLocaKeys.vo_tutOPT_DE_05, BUSLocaKeys.vo_tutOPT_DE_06));
		return l.ToArray();
	}

	/// <summary>
	/// For F and later stops, an abortable chain plays the full cashier explanation at the first
	/// stop where it can finish. At F the first wait succeeds, the full chain plays, and the wait
	/// before G_02 aborts because _doingVerboseCashierExplanation is true. At G the first wait
	/// aborts because the explanation is done, the abort skips every AfterSucceeded stage up to
	/// F_06, and G_02 plays once the cashier is busy.
	/// </summary>
	private Stage[] cashierHandling(BusStop stop)
	{
		List<Stage> l = new List<Stage>();
		if ((int)stop >= (int)_firstCashierStop)
		{
			//make sure the random explanation can be replayed (in case the stop is aborted)
			l.Add(new WorkStage(() => { _doingVerboseCashierExplanation = false; }));
			// Ready while the explanation is still owed; aborts once it has been given, which
			// skips the chain that follows.
			l.Add(new WaitStage(() => { return !_verboseCashierExplanationDone; }, () => { return _verboseCashierExplanationDone; }));
			l.Add(new WorkStageAfterSucceeded(() => { _doingVerboseCashierExplanation = true; }));

			// Each of these waits aborts if the bus goes faster than 7, leaving
			// _verboseCashierExplanationDone false so the next cashier stop tries again.
			l.Add(new WaitStageAfterSucceeded(() => { return _smartBus.isCashierBusy() == true; }, () => { return _bus.getForwardSpeed().abs() > 7f; }));
			l.Add(new DlgAfterSucceeded(true, BUSLocaKeys.vo_tutF_01, BUSLocaKeys.vo_tutF_02));

			//wait for allowed speed
			l.Add(new WaitStageAfterSucceeded(() => { return _smartBus.isCashierActive() == true; }, () => { return _bus.getForwardSpeed().abs() > 7f; }));
			// Plays F_03 and F_04 on entry and F_05 once a correct ticket is printed; aborts if
			// the bus leaves the stop.
			l.Add(new WaitForTicketPrintedAfterSucceed(new GARRETRALocaKey[] { BUSLocaKeys.vo_tutF_03, BUSLocaKeys.vo_tutF_04 }, new GARRETRALocaKey[] { BUSLocaKeys.vo_tutF_05 }));

			l.Add(new WorkStageAfterSucceeded(() => { _verboseCashierExplanationDone = true; }));

			l.Add(new WaitStageAfterSucceeded(() => { return _smartBus.isCashierBusy() == false; }, () => { return _bus.getForwardSpeed().abs() > 7f; }));
			l.Add(new DlgAfterSucceeded(true, BUSLocaKeys.vo_tutF_06));

			// A plain WaitStage, so it runs even after an aborted chain; it aborts only at the
			// stop that just played the full explanation.
			l.Add(new WaitStage(() => { return _doingVerboseCashierExplanation == false; }, () => { return _doingVerboseCashierExplanation == true; }));

			l.Add(new WaitStageAfterSucceeded(() => { return _smartBus.isCashierBusy() == true; }, () => { return _bus.getForwardSpeed().abs() > 7f; }));
			l.Add(new DlgAfterSucceeded(true, BUSLocaKeys.vo_tutOPT_G_02));
		} else {
			// The line is picked at random once, while the stages are built, and not again each
			// time the stop is played.
			l.Add(new WaitForFrontDoorBoarding(HelperFunctions.getRandom(new List<GARRETRALocaKey>() { BUSLocaKeys.vo_tutC_03a, BUSLocaKeys.vo_tutC_03b, BUSLocaKeys.vo_tutC_03c }, false)));
		}

		return l.ToArray();
	}

	//stuff that needs to be done while the bus is at rest
	private Stage[] stopProcedure(BusStop stop)
	{
		// Step 1 sets the stop brake, step 2 kneels the bus and step 3 opens the doors. The brake
		// and kneel steps also count as done once any door is open. From stop E on, each hint
		// waits _hintDelay first.
		List<Stage> l = new List<Stage>();
		if (stop == BusStop.C) {
			l.Add(new DlgStage(false, BUSLocaKeys.vo_tutC_02));
		}

		//step 1
		l.Add(new InteractorBeacon<BusstopBrakeInteractor>(text: BUSLocaKeys.message_tutEnableStopBrake.localized, readyCheck: () => { return _bus.getBusstopBrake() || _bus.areAnyDoorsOpen(); }, hintDelay: (int)stop >= (int)_delayedHintsFromStop ? _hintDelay : 0));

		//step 2
		l.Add(new InteractorBeacon<KneelingInteractor>(text: BUSLocaKeys.message_tutEnableKneeling.localized, readyCheck: () => { return _bus.isKneeling() || _bus.areAnyDoorsOpen(); }, hintDelay: (int)stop >= (int)_delayedHintsFromStop ? _hintDelay : 0));
		// Uses the precondition constructor, so the warning is queued only if the bus is not
		// kneeling when this stage is entered.
		l.Add(new DlgStage(() => { return _bus.isKneeling() == false; }, false, BUSLocaKeys.vo_tut_warn_enableKneeling));

		//step 3
		l.Add(new InteractorBeacon<BusDoorInteractor>(text: BUSLocaKeys.message_tutOpenAllDoors.localized, readyCheck: () => { return _bus.areAnyDoorsClosed() == false; }, check: (x) => { return _bus.areDoorsOpen(x.affectedDoors) == false; }, hintDelay: (int)stop >= (int)_delayedHintsFromStop ? _hintDelay : 0, maxDistance: 2f, maxPlayerMoveDistance: 5));

		// Advances the route 2 s later without holding up the stages that follow.
		l.Add(new WorkStage(() => { Invoke(delayedMoveToNextStop, 2f); }));


		if(stop == BusStop.H)
		{
			l.Add(new DlgStage(false, BUSLocaKeys.vo_tutH_01));
		}

		return l.ToArray();
	}

	/// <summary>
	/// Moves the active route to its next stop; when none is left, as after H, it reports the route
	/// as completed for _smartBus.
	/// </summary>
	private void delayedMoveToNextStop()
	{
		if (Registry.Session.activeRoute != null)
		{
			Registry.Session.activeRoute.moveToNextStop();
			bool end = !Registry.Session.activeRoute.isNextStopAvailable();
			if (end)
			{
				PlayerObserver.inst.completeRoute(_smartBus);
			}
		}
		else
		{
			Debug.LogError("Tutorial: activeRoute null, cannot proceed to next stop!", this.gameObject);
		}
	}

	//after closing doors - restoring bus stats (pneumatic brake, kneel, close doors again)
	private Stage[] continueProcedure(BusStop stop)
	{
		List<Stage> l = new List<Stage>();

		// Step 4 closes the doors, at E followed by the unjam stages, and step 5 lifts kneeling,
		// releases the stop brake and asks for the left indicator.
		if (stop == BusStop.C) {
			l.Add(new DlgStage(false, BUSLocaKeys.vo_tutC_04, BUSLocaKeys.vo_tutC_05));
		}

		//step 4-1
		l.Add(new InteractorBeacon<BusDoorInteractor>(text: BUSLocaKeys.message_tutCloseAllDoors.localized, readyCheck: () => { return _bus.areAnyDoorsOpen() == false || _bus.areAnyDoorsJammed(); }, check: (x) => { return _bus.areDoorsOpen(x.affectedDoors); }, maxDistance: 2f, hintDelay: (int)stop >= (int)_delayedHintsFromStop ? _hintDelay : 0, maxPlayerMoveDistance: 10));

		//step 4-2
		if (stop == BusStop.E)
		{
			l.AddRange(doorJam());
		}

		//step 5
		l.Add(new InteractorBeacon<KneelingInteractor>(text: BUSLocaKeys.message_tutDisableKneeling.localized, readyCheck: () => { return _bus.isKneeling() == false || HelperFunctions.abs(_bus.getForwardSpeed()) > 1; }, hintDelay: (int)stop >= (int)_delayedHintsFromStop ? _hintDelay : 0));
		// The precondition is checked on entry, so the warning plays only if the bus is still
		// kneeling at that moment.
		l.Add(new DlgStage(() => { return _bus.isKneeling(); }, false, BUSLocaKeys.vo_tut_warn_disableKneeling));
		l.Add(new InteractorBeacon<BusstopBrakeInteractor>(text: BUSLocaKeys.message_tutDisableStopBrake.localized, readyCheck: () => { return !_bus.getBusstopBrake(); }, hintDelay: (int)stop >= (int)_delayedHintsFromStop ? _hintDelay : 0));
		// Ends when the bus goes faster than 2 or the indicator state is negative.
		l.Add(new MsgStageSimple(text: BUSLocaKeys.message_tutLeftIndicator.localized, hintDelay: (int)stop >= (int)_delayedHintsFromStop ? _hintDelay : 0, readyCheck: () => { return _bus.getForwardSpeed() > 2f || _bus.getIndicatorState() < 0; }));

		return l.ToArray();
	}

	/// <summary>
	/// E_01 and E_02 use the precondition constructor and play only if a door is jammed on entry.
	/// Each message until the jam is cleared also ends when no door is jammed, so the chain passes
	/// quickly if the jam never happened.
	/// </summary>
	private Stage[] doorJam()
	{
		List<Stage> l = new List<Stage>();
		l.Add(new DlgStage(() => { return _bus.areAnyDoorsJammed(); }, true, BUSLocaKeys.vo_tutE_01));
		l.Add(new DlgStage(() => { return _bus.areAnyDoorsJammed(); }, false, BUSLocaKeys.vo_tutE_02));
		l.Add(new MsgStageSimple(text: BUSLocaKeys.message_tutExitCockpit.localized, readyCheck: () => { return _bus.hasDriver() == false || _bus.areAnyDoorsJammed() == false; }));
		l.Add(new MsgStageSimple(text: BUSLocaKeys.message_tutUnjamDoor_leverOn.localized, readyCheck: () => { return _bus.isAnyDoorEmergencyLeverOn() || _bus.areAnyDoorsJammed() == false; }));
		l.Add(new MsgStageSimple(text: BUSLocaKeys.message_tutUnjamDoor_closeDoor.localized, readyCheck: () => { return _bus.areAnyDoorsJammed() == false; }));
		// Unlike the steps before it, this one needs the emergency lever to be off even when no
		// door is jammed.
		l.Add(new MsgStageSimple(text: BUSLocaKeys.message_tutUnjamDoor_leverOff.localized, readyCheck: () => { return _bus.isAnyDoorEmergencyLeverOn() == false; }));
		l.Add(new DlgStage(false, BUSLocaKeys.vo_tutE_03));
		l.Add(new MsgStageSimple(text: BUSLocaKeys.message_tutEnterCockpit.localized, readyCheck: () => { return _bus.hasDriver(); }));
		l.Add(new InteractorBeacon<BusDoorInteractor>(text: BUSLocaKeys.message_tutCloseAllDoors.localized, readyCheck: () => { return _bus.areAnyDoorsOpen() == false; }, check: (x) => { return _bus.areDoorsOpen(x.affectedDoors); }));
		return l.ToArray();
	}

	private Stage[] npcTellsAnotherStory()
	{
		List<Stage> l = new List<Stage>();
		// Non-blocking, so the story plays during the drive to stop H.
		l.Add(new DlgStage(false, BUSLocaKeys.vo_tutOPT_H_01, BUSLocaKeys.vo_tutOPT_H_02, BUSLocaKeys.vo_tutOPT_H_03));
		return l.ToArray();
	}

	/// <summary>
	/// Marks the route complete, guides the bus within 100 m and then 20 m of the route's end
	/// garage, and walks through shutting the bus down. It then stores the tutorial as done and
	/// switches to company management.
	/// </summary>
	private Stage[] driveHomeSequence()
	{
		List<Stage> l = new List<Stage>();

		l.Add(new WorkStage(() => { Registry.Session.routeCompleted = true; }));
		l.Add(new DlgStage(false, BUSLocaKeys.vo_tutH_02));
		// The 100 m and 20 m limits are compared as squared distances against the end garage of
		// Registry.Session.activeRoute.
		l.Add(new WaitStage(() => { return (_bus.getPosition() - Registry.Session.activeRoute.getEndGarage().getPosition()).sqrMagnitude < HelperFunctions.squared(100 * 1); }));
		l.Add(new DlgStage(false, BUSLocaKeys.vo_tutI_01));
		l.Add(new WaitStage(() => { return (_bus.getPosition() - Registry.Session.activeRoute.getEndGarage().getPosition()).sqrMagnitude < HelperFunctions.squared(20 * 1); }));
		l.Add(new InteractorBeacon<HandbrakeInteractor>(text: BUSLocaKeys.message_tutEngageParkingBrake.localized, readyCheck: () => { return _bus.getPermaHandbrakeInput() > 0.5f; }));
		l.Add(new InteractorBeacon<IgnitionInteractor>(text: BUSLocaKeys.message_tutTurnOffIgnition.localized, check: (x) => { return !x.turnsRight; }, readyCheck: () => { return _bus.isEngineRunning() == false; }));
		l.Add(new InteractorBeacon<VehLightSwitchInteractor>(text: BUSLocaKeys.message_tutTurnOffHeadlights.localized, readyCheck: () => { return _bus.getVehicleLightState() == 0; }));
		l.Add(new InteractorBeacon<LightToggleInteractor>(text: BUSLocaKeys.message_tutTurnOffInBusLights.localized, readyCheck: () => { return !_bus.areLightsOn(Bus.LightGroup.Cockpit) && !_bus.areLightsOn(Bus.LightGroup.Cashier) && !_bus.areLightsOn(Bus.LightGroup.Passenger); }));

		// Stored after shutdown but before the closing dialog and leaving the bus.
		l.Add(new WorkStage(setTutorialDone));

		l.Add(new DlgStage(true, BUSLocaKeys.vo_tutI_02));

		l.Add(new MsgStageSimple(text: BUSLocaKeys.message_tutOpenFrontDoors.localized, readyCheck: () => { return !_bus.hasDriver() || _bus.areDoorsOpen(Bus.DoorType.Front); }, hintDelay: 5));
		l.Add(new MsgStageSimple(text: BUSLocaKeys.message_tutExitCockpit.localized, readyCheck: () => { return _bus.hasDriver() == false; }, hintDelay: 5));
		l.Add(new WaitStage(2f));
		// The method group is bound to the GameSessionManager instance that exists when
		// initSequence builds the stages.
		l.Add(new WorkStage(GARRETRASingleton<GameSessionManager>.inst.switchToCompanyManagement));

		return l.ToArray();
	}

	/// <summary>
	/// Starts performSyncedOperation on CoroutineExecutor, not on this component, with a callback
	/// that sets tutorialDone on the company data.
	/// </summary>
	private void setTutorialDone()
	{
		GARRETRAFriendSingleton<CoroutineExecutor>.inst.StartCoroutine(GARRETRAFriendSingleton<Company>.instance<TutorialSequence>(this).performSyncedOperation(()=> {
			GARRETRAFriendSingleton<Company>.instance<TutorialSequence>(this).getCompanyData().tutorialDone = true;
		}));
	}

	/// <summary>
	/// initSequence must have filled _sequence first.
	/// </summary>
	public void startSequence()
	{
		StartCoroutine(play());
	}

	/// <summary>
	/// Yields once so the sequence begins on the next frame. When a stage's enter returns false its
	/// doneCheck is skipped, but exit still runs and the stage still becomes _prevStage, so its
	/// abort flag reaches the next stage. The first stage gets null as from, so a stage that reads
	/// from.wasAborted() cannot be first.
	/// </summary>
	private IEnumerator play()
	{
		yield return null;

		Stage _prevStage = null;
		foreach (Stage stage in _sequence)
		{
			if (stage.enter(_prevStage))
			{
				while (stage.doneCheck() == false)
				{
					yield return null;
				}
			}

			stage.exit();

			_prevStage = stage;
		}
	}

	/// <summary>
	/// Removes the four listeners registered by initSequence.
	/// </summary>
	protected override void onDisable()
	{
		Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onRedLightPassed.ToString(), onRedLightPassed);
		Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onAccident.ToString(), onAccident);
		Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onPassengerAccident.ToString(), onPassengerAccident);
		Messenger<GameObject>.RemoveAnonymousListener(SoundEvent.onBusDoorOpen.ToString(), onBusDoorOpen);
	}

	#region Stages
	/// <summary>
	/// Base stage: enter records the start time and returns true to be polled. Returning false
	/// skips the stage, and subclasses set _wasAborted to let later stages react.
	/// </summary>
	private abstract class Stage
	{
		protected float _startTime;
		protected bool _wasAborted;

		public bool wasAborted() { return _wasAborted; }

		public virtual bool enter(Stage from)
		{
			_startTime = Time.time;
			Debug.Log(string.Format("TutorialStage: {0} ({1})", this, _startTime));
			return true;
		}

		public virtual bool doneCheck()
		{
			return true;
		}

		public virtual void exit()
		{ }
	}

	/// <summary>
	/// The task runs inside enter, and the base doneCheck returns true, so consecutive WorkStages
	/// all run within the same frame.
	/// </summary>
	private class WorkStage : Stage {

		private System.Action task;

		public WorkStage(System.Action task) {
			this.task = task;
		}

		public override bool enter(Stage from)
		{
			task();
			return base.enter(from);
		}
	}
	
	/// <summary>
	/// Skips the task when the previous stage was aborted and passes the abort on.
	/// </summary>
	private class WorkStageAfterSucceeded : WorkStage {
		public WorkStageAfterSucceeded(System.Action task) : base(task) { }

		public override bool enter(Stage from)
		{
			if (from.wasAborted()) {
				_wasAborted = true;
				return false;
			}
			return base.enter(from);
		}
	}

	/// <summary>
	/// Ends when its ready check holds or its optional abort check holds; abort is tested first, so
	/// it wins when both are true.
	/// </summary>
	private class WaitStage : Stage
	{
		private System.Func<bool> _readyCheck, _abortCheck;

		public WaitStage(float duration)
		{
			// Reads _startTime, which enter sets, so the duration is counted from when the stage
			// starts.
			_readyCheck = () => { return Time.time > _startTime + duration; };
		}

		public WaitStage(System.Func<bool> readyCheck, System.Func<bool> abortCheck = null)
		{
			_readyCheck = readyCheck; _abortCheck = abortCheck;
		}

		public override bool doneCheck()
		{
			if (_abortCheck != null && _abortCheck()) {
				_wasAborted = true;
				return true;
			}

			return _readyCheck();
		}
	}

	/// <summary>
	/// Scales the character's speed from the start to the end modifier over _duration seconds under
	/// one modifier key, which exit resets to 1.
	/// </summary>
	private class AccelerationStage : Stage
	{
		private float _duration;
		private Vector2 /* start, end */ _startEndSpeedModifier;
		private Character _char;

		public AccelerationStage(Character c, float startSpeedModifier, float endSpeedModifier, float duration)
		{
			_duration = duration; _char = c;
			_startEndSpeedModifier = new Vector2(startSpeedModifier, endSpeedModifier);
		}

		public override bool doneCheck()
		{
			// Example: from 0.5 to 0.6 over 1 s, half a second in gives Lerp(0.5, 0.6, 0.5) =
			// 0.55.
			float spd = Mathf.Lerp(_startEndSpeedModifier.x, _startEndSpeedModifier.y, Mathf.Clamp01((Time.time - _startTime) / _duration));
			_char.setSpeedModifier("TutorialSpeedModifierStage", spd);
			return Time.time > _startTime + _duration;
		}

		public override bool enter(Stage from)
		{
			_char.setSpeedModifier("TutorialSpeedModifierStage", _startEndSpeedModifier.x);
			return base.enter(from);
		}

		public override void exit()
		{
			_char.setSpeedModifier("TutorialSpeedModifierStage", 1);
			base.exit();
		}
	}

	/// <summary>
	/// Skipped, and passes the abort on, when the previous stage was aborted.
	/// </summary>
	private class WaitStageAfterSucceeded : WaitStage
	{
		public WaitStageAfterSucceeded(System.Func<bool> readyCheck, System.Func<bool> abortCheck = null) : base(readyCheck, abortCheck) { }

		public override bool enter(Stage from)
		{
			if (from.wasAborted()) {
				_wasAborted = true;
				return false;
			}
			return base.enter(from);
		}
	}

	/// <summary>
	/// Shows a notification once _hintDelay has passed. With a show time of zero or more the stage
	/// ends when hint delay plus show time has passed. Without one, it ends only once the player
	/// has moved farther than _maxPlayerMoveDistance from where the stage began.
	/// </summary>
	private abstract class MsgStage : Stage, GARRETRAFriendSingleton<UISoundController>.Friend
	{
		protected float _hintDelay;
		protected string _key;
		protected float _duration = -1;
		private Sprite sprite;
		/// <summary>
		/// -1 means the notification has not been shown yet.
		/// </summary>
		private int notificationID = -1;
		private Vector3 _playerStartPos;
		protected float _maxPlayerMoveDistance = -1;

		public override bool enter(Stage from)
		{
			sprite = NotificationSystem.symbols.info;
			_playerStartPos = Registry.player.getPosition();
			return base.enter(from);
		}

		public override bool doneCheck()
		{
			if (notificationID == -1 && Time.time >= _startTime + _hintDelay)
			{
				notificationID = GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(_key, sprite, _duration, NotificationType.Message, NotificationSystem.colors.info);
				GARRETRAFriendSingleton<UISoundController>.instance(this).play(UISoundEvent.onNotification);
			}
			
			if (_duration >= 0)
			{
				return Time.time >= _startTime + _hintDelay + _duration;
			}
			else if(_maxPlayerMoveDistance > 0  && (Registry.player.getPosition() - _playerStartPos).sqrMagnitude > HelperFunctions.squared(_maxPlayerMoveDistance))
			{
				return true;
			}
			return false;
		}

		public override void exit()
		{
			// Timed notifications expire on their own; only untimed ones are removed here.
			if (notificationID !=-1 && _duration < 0)
			{
				GARRETRASingleton<NotificationSystem>.inst.removeNotification(notificationID);
			}
		}
	}

	/// <summary>
	/// Done when the base check or its ready check succeeds. With no ready check and no blocking
	/// time, that check is true at the first poll, so the stage ends as soon as the notification is
	/// shown.
	/// </summary>
	private class MsgStageSimple : MsgStage
	{
		private System.Func<bool> readyCheck;

		public MsgStageSimple(string text, System.Func<bool> readyCheck = null, float blockingDuration = -1, float hintDelay = 0, float minMessageShowDuration = -1, float maxPlayerMoveDistance = -1)
		{
			_hintDelay = hintDelay;
			_key = text;
			_duration = minMessageShowDuration;
			_maxPlayerMoveDistance = maxPlayerMoveDistance;

			this.readyCheck = () =>
			{
				// Example: blockingDuration 5 and a ready check already true gives false for the
				// first 5 s, then true.
				return (blockingDuration < 0 || Time.time > _startTime + blockingDuration) && (readyCheck == null || readyCheck());
			};
		}

		public override bool doneCheck()
		{
			bool done = base.doneCheck();
			return done || readyCheck();
		}
	}
	/// <summary>
	/// Queues one or more lines for the guide. Non-blocking stages end at once, and blocking ones
	/// wait until the last queued line is done. Only the abort constructor gives an abort
	/// condition, and (Func&lt;bool&gt;, key) calls reach that constructor, not the precondition
	/// one.
	/// </summary>
	private class DlgStage : Stage, GARRETRAFriendSingleton<VoiceOverSystem>.Friend
	{
		private System.Func<bool> _preCondition;
		private System.Func<bool> _abortCondition; //volatile abort condition
		private List<GARRETRALocaKey> _keys;
		/// <summary>
		/// Last entry of what enqueue returns; it stays null when the precondition failed, which
		/// makes doneCheck finish at once.
		/// </summary>
		private VoiceOverSystem.DialogInfo _lastDlg;
		private bool _blocking;

		//only start dialog if precondition is met
		public DlgStage(System.Func<bool> preCondition, bool blocking, params GARRETRALocaKey[] keys) : this(blocking, keys) { _preCondition = preCondition; _blocking = blocking; }
		/// <summary>
		/// -1 unless the range constructor sets it; passed through to enqueue.
		/// </summary>
		private float _range = -1;
		public DlgStage(bool blocking, params GARRETRALocaKey[] keys) {
			_keys = new List<GARRETRALocaKey>(keys);
			_blocking = blocking;
		}

		//abort conversation when the abort condition is met, possibly in the middle of the conversation
		public DlgStage(System.Func<bool> abortCondition, params GARRETRALocaKey[] keys) : this(true, keys) { _abortCondition = abortCondition; }

		public DlgStage(bool blocking, float range, params GARRETRALocaKey[] keys)
		{
			_keys = new List<GARRETRALocaKey>(keys);
			_blocking = blocking;
			_range = range;
		}

		/// <summary>
		/// The precondition is checked only once, when the stage is entered.
		/// </summary>
		public override bool enter(Stage from)
		{
			//enqueue dialog if precondition is met or not set
			if(_preCondition == null || _preCondition())
				_lastDlg = HelperFunctions.last(GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(_npc.gameObject, null, 0, true, false, _keys, Config.data.guideNpcPortrait, true, _range), false);
		
			return base.enter(from);
		}

		public override bool doneCheck()
		{
			// An abort ends the stage without setting _wasAborted, so AfterSucceeded stages after
			// it still run.
			if (_abortCondition != null && _abortCondition()) { return true; }

			return !_blocking || _lastDlg == null || _lastDlg.isDone();
		}
	}

	//succeeds if a previous stage succeeded, but aborts if the stage was aborted
	private class DlgAfterSucceeded : DlgStage
	{
		/// <summary>
		/// Skipped, and passes the abort on, when the previous stage was aborted.
		/// </summary>
		public DlgAfterSucceeded(bool blocking, params GARRETRALocaKey[] locaKeys) : base(blocking, locaKeys) { }

		public override bool enter(Stage from)
		{
			if (from.wasAborted()) {
				_wasAborted = true;
				return false;
			}
			return base.enter(from);
		}
	}

	/// <summary>
	/// Adds beacon handling to MsgStage: the ready check can end the stage, and exit removes every
	/// beacon before removing the message.
	/// </summary>
	private abstract class BeaconStage : MsgStage
	{
		protected System.Func<bool> _readyCheck;
		protected List<int> _ids = new List<int>();

		public override void exit()
		{
			foreach (int q in _ids)
			{
				GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon(q);
			}
			_ids.Clear();
			base.exit();
		}

		public override bool doneCheck()
		{
			// The base check runs first even when the ready check already holds, so the message
			// still gets shown.
			bool result = base.doneCheck();			
			return _readyCheck() ? true : result;
		}
	}

	/// <summary>
	/// Places beacons on the T components under the bus once the hint delay has passed, and ends at
	/// once if none qualifies. Each frame the predicate can turn single beacons on or off, with at
	/// most _maxCount active.
	/// </summary>
	private class InteractorBeacon<T>: BeaconStage where T: Interactible
	{
		private int _maxCount = -1;
		private System.Predicate<T> _predicate; //only trigger beacons, for interactibles whose predicate is true
		private List<Pair<T, int>> _interactibleIDs = new List<Pair<T, int>>();
		private float _maxDistanceSq = -1;
		private bool _showInteractorHint;
		private int _interactorHintID = -1;

		//hint for an interactor of type T
		public InteractorBeacon(string text, System.Func<bool> readyCheck, float hintDelay = 0, System.Predicate<T> check = null, int maxCount= -1, float maxDistance= -1, bool showInteractorHint = false, float maxPlayerMoveDistance = -1) 
		{
			_hintDelay = hintDelay;
			_key = text;
			_readyCheck = readyCheck;
			_maxCount = maxCount;
			_predicate = check;
			// Squared once here; -1 turns the distance limit off.
			_maxDistanceSq = maxDistance > 0 ? maxDistance * maxDistance : -1;
			_showInteractorHint = showInteractorHint;

			_maxPlayerMoveDistance = maxPlayerMoveDistance;
		}

		public override bool doneCheck()
		{
			// Shown with no time limit and removed in exit.
			if (_showInteractorHint && _interactorHintID < 0)
			{
				_interactorHintID = GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText(BUSLocaKeys.message_hintUnlockCursor_.localize(new object[] { "[" + InputSetup.getAssignedButton("Lock Screen") +"]" }), NotificationSystem.symbols.info, -1, NotificationType.Hint, NotificationSystem.colors.info);
			}

			//check if bus has any children of this interactor
			if (_ids.Count == 0 && Time.time >= _startTime + _hintDelay)
			{
				foreach (var q in _bus.GetComponentsInChildren<T>())
				{
					if (q == null) continue;
					Transform trans = q.getTargetTransform();
					// Distance is checked only when the beacons are placed, so moving closer later
					// adds no beacons.
					if (_maxDistanceSq > 0 && (trans.position - Registry.player.getPosition()).sqrMagnitude > _maxDistanceSq) continue; //skip interactors that are too far away

					int hintID = GARRETRASingleton<HintBeaconSystem>.inst.showBeacon(HintBeaconSystem.beacons.interact, trans, Vector.Zero, false, -1f, null, false, null, 25f, 1f);
					_ids.Add(hintID);

					_interactibleIDs.Add(new Pair<T, int>(q, hintID));
				}
				// With no matching interactor, even one merely out of range, the stage is done at
				// once.
				if (_ids.Count == 0) { return true; }
			}

			//deactivate beacon if interactor-spec. predicate doesn't hold
			if (_predicate != null)
			{
				int count = 0;
				foreach (var ii in _interactibleIDs)
				{
					if(ii.first == null) continue;
					// count only grows for interactors passing the predicate, so with _maxCount 1
					// only the first passing one is active.
					GARRETRASingleton<HintBeaconSystem>.inst.setBeaconActive(ii.second, _predicate(ii.first) && (_maxCount < 0 || count++ < _maxCount));

				}
			}
			return base.doneCheck();
		}

		public override void exit()
		{
			base.exit();
			if(_interactorHintID >= 0)
			{
				GARRETRASingleton<NotificationSystem>.inst.removeNotification(_interactorHintID);
			}
		}
	}

	//npc tells you to finish action
	private class WaitForTicketPrintedAfterSucceed : WaitForSomethingWhileAtBusStop
	{
		private bool _printed = false;
		private List<GARRETRALocaKey> _beforeLocaKeys, _afterLocaKeys;

		public WaitForTicketPrintedAfterSucceed(GARRETRALocaKey[] beforeLocaKeys, GARRETRALocaKey[] afterLocaKeys)
		{
			_beforeLocaKeys = new List<GARRETRALocaKey>(beforeLocaKeys); _afterLocaKeys = new List<GARRETRALocaKey>(afterLocaKeys);
		}

		void onCorrectTicketPrinted(GameObject go) { _printed = true; }

		public override bool enter(Stage from)
		{
			// Still calls base.enter to record the start time, but returns false so the stage is
			// skipped.
			if (from.wasAborted()) { _wasAborted = true; base.enter(from);  return false; }
			GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(_npc.gameObject, null, 0, true, false, _beforeLocaKeys, Config.data.guideNpcPortrait);
			_printed = false;
			Messenger<GameObject>.AddListener(MsgEvent.onCorrectTicketPrinted, _smartBus.getCashier().gameObject, onCorrectTicketPrinted);
			return base.enter(from);
		}

		public override bool doneCheck()
		{
			if (_printed)
			{
				GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(_npc.gameObject, null, 0, true, false, _afterLocaKeys, Config.data.guideNpcPortrait);
				return true;
			}
			return base.doneCheck();
		}
	}

	/// <summary>
	/// Never finishes on its own; it aborts once the bus has no current stop, and subclasses add
	/// their success conditions.
	/// </summary>
	private class WaitForSomethingWhileAtBusStop : Stage, GARRETRAFriendSingleton<VoiceOverSystem>.Friend
	{
		public override bool doneCheck()
		{
			if (_smartBus.getCurrentBusStop() == null) {
				_wasAborted = true;
				return true;
			}
			return false;
		}
	}

	//wait for front door boarding notification (and alight while at it)
	private class WaitForFrontDoorBoarding : WaitForSomethingWhileAtBusStop
	{
		private bool _done = false;
		private List<GARRETRALocaKey> _locaKeys;

		public WaitForFrontDoorBoarding(params GARRETRALocaKey[] locaKeys) { _locaKeys = new List<GARRETRALocaKey>(locaKeys); }

		void onPassengerBoarded(CharacterNPC c, Bus.DoorType door) { if (door == Bus.DoorType.Front) { _done = true; } }

		public override bool enter(Stage from)
		{
			_smartBus.registerOnPassengerBoarded(onPassengerBoarded);
			return base.enter(from);
		}

		public override bool doneCheck()
		{
			if (_done)
			{
				GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(_npc.gameObject, null, 0, true, false, _locaKeys, Config.data.guideNpcPortrait);
				return true;
			}
			//if the passengers boarded before we could react, skip the stage
			if (_smartBus && _smartBus.getLastHaltedBusstop() && _smartBus.getLastHaltedBusstop().getWaitingPassengerCount() == 0) {
				_wasAborted = false;
				return true;
			}
			return base.doneCheck();
		}

		public override void exit()
		{
			if (_smartBus)
				_smartBus.unregisterOnPassengerBoarded(onPassengerBoarded);
			base.exit();
		}
	}

	//tutorial: learn to walk
	private class LearnToWalk : MsgStage
	{
		private float isDoneAt = -1;

		public override bool enter(Stage from)
		{
			_key = BUSLocaKeys.message_tutCharMoveControls.localized;
			return base.enter(from);
		}

		public override bool doneCheck()
		{
			bool noDurationTimerCheck = base.doneCheck();

			//completes if NPC is close 
			if ((Registry.player.getPosition() - _npc.getPosition()).sqrMagnitude < HelperFunctions.squared(5))
			{
				return true;
			}
			else if (isDoneAt < 0) //check if player moved
			{
				if (HelperFunctions.abs(InputSetup.GetAxis("Forward Axis")) > 0.1f || HelperFunctions.abs(InputSetup.GetAxis("Lateral Axis")) > 0.1f)
				{
					// Once set, the timer runs out whatever the player does next.
					isDoneAt = Time.time + 3;
				}
			}
			else
			{
				return Time.time >= isDoneAt;
			}

			return noDurationTimerCheck;
		}
	}

	//tutorial: look around
	private class LookAround : MsgStage
	{
		private float isDoneAt = -1;

		public override bool enter(Stage from)
		{
			_key = BUSLocaKeys.message_tutCharCamContros.localized;
			return base.enter(from);
		}

		public override bool doneCheck()
		{
			bool noDurationTimerCheck = base.doneCheck();

			//completes if NPC is close 
			if ((Registry.player.getPosition() - _npc.getPosition()).sqrMagnitude < HelperFunctions.squared(5))
			{
				return true;
			}
			else if (isDoneAt < 0) //check if player moved
			{
				if (HelperFunctions.abs(InputSetup.GetAxis("LookX")) > 0.5f || HelperFunctions.abs(InputSetup.GetAxis("LookY")) > 0.5f)
				{
					isDoneAt = Time.time + 3;
				}
			}
			else
			{
				return Time.time >= isDoneAt;
			}

			return noDurationTimerCheck;
		}
	}

	/// <summary>
	/// Puts the guide on the bus's guide node. The stage itself ends at once, and the coroutine
	/// runs on the TutorialSequence singleton because a Stage cannot start one.
	/// </summary>
	private class NpcBoardBus : Stage
	{
		public override bool enter(Stage from)
		{						
			GARRETRAFriendSingleton<TutorialSequence>.inst.StartCoroutine(npcBusBehavior());
			return base.enter(from);
		}

		IEnumerator npcBusBehavior()
		{
			int nodeIndex = _smartBus.getNPCGuideNode();
			Transform node = _smartBus.getPassengerNode(nodeIndex);
			// The character controller is turned off and the NPC is parented to the bus so it
			// moves with the bus instead of walking.
			_npc.enableCharController(false);
			_npc.transform.parent = _bus.transform;
			_npc.setPosition(node.position);
			_npc.setForwardDirection(node.forward, forceMeshRotate: true);
			_npc.setUpVector(_bus.getUpVector());
			_smartBus.setNodeOccupiedManually(nodeIndex, _npc);
			_npc.setSitting(_smartBus.isSeatNode(nodeIndex));
			
			// Turns the NPC to face the node every physics step until the tutorial ends or the NPC
			// or node is gone.
			while (Registry.Tutorial.doingTutorial && (_npc != null && node != null))
			{
				_npc.setForwardDirection(node.forward, forceMeshRotate: true);
				yield return new WaitForFixedUpdate();
			}
		}
	}
	#endregion

}
