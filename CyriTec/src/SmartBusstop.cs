using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///<summary> This class represents a busstop and handles boarding of passengers. </summary>
public class SmartBusstop : GARRETRAMonoBehaviour, IOnStreetObject, IOnStreetObjectDirected {
	
	public BusFinder busFinder;
	
	///<summary> References the center of the bus bay, if this stop has one. </summary>
	[Tooltip("References the center of the bus bay, if this stop has one.")]
	public Transform busBayCenter;
	
	///<summary> All passengers that enter this area may be recruited. Is auto-searched in children if not set </summary>
	[Tooltip("All passengers that enter this area may be recruited. Is auto-searched in children if not set")]
	public PassengerFinder recruitingTrigger;
	public PassengerArea waitingArea;
	
	///<summary> The buffer of free available slots in a bus before this busstop searches for passengers. </summary>
	[SerializeField] private int _maxPassengers = 10;
	
	///<summary> The guideline on how much passengers should wait before the bus is send away. </summary>
	[SerializeField] private int _minPassengers;
	
	///<summary> Range: [0-1] The probablily that a passenger will be recruited when he walks into recruitTrigger </summary>
	public float recruitingProbability = 0.2f;

	[SerializeField] private PassengerSpawnArea _lateRunningPassengerSpawnPoint;
	
	private List<Character> _waitingPassenger = new List<Character>();
	private List<Character> _lateRunningPassenger = new List<Character>();
	
	private Behavior _passengerWaitingAI;
	private bool _allowRecruiting = true;
	private bool _boardingPossible;
	
	private SmartBus _handledBus;
	private List<SmartBus> _bussesInTrigger = new List<SmartBus>(4);
	private IEnumerator _busHandlingRoutine;
	
	private HashSet<Character> _passengerBlackList = new HashSet<Character>();
	
	private bool _lastPassengerRecruited;
	
	private bool _isEndStation;
	private BusStopID _busstopID;
	
	private Street _onStreet;
	private float _onStreetDistance;
	private float _onStreetForwardFactor = 1f;

	private static List<SmartBusstop> _allBusstops = new List<SmartBusstop>();
	public static IList<SmartBusstop> getAllBusstops() {
		return _allBusstops.AsReadOnly();
	}
	
	//finds and returns the busstop instance with the closest distance to the given position
	public static SmartBusstop getClosestBusstop(Vector3 position, float maxDistance = float.MaxValue) {
		// maxDistance is compared with squared distances, so a value of 100 admits stops within 10
		// units. Using <= means the later stop in the list wins a tie.
		float minDist = maxDistance;
		SmartBusstop foundBusstop = null;
		foreach(SmartBusstop next in _allBusstops) {
			float dist = (next.getPosition() - position).sqrMagnitude;
			if(dist <= minDist) {
				foundBusstop = next;
				minDist = dist;
			}
		}
		return foundBusstop;
	}
	
	public SmartBus getHandledBus() {
		return _handledBus;
	}
	
	public SmartBus getBoardingBus() {
		return _boardingPossible ? _handledBus : null;
	}
	
	public IList getBussesInTrigger() {
		return _bussesInTrigger.AsReadOnly();
	}
	
	public bool isBoardingPossible() {
		return _boardingPossible;
	}
	
	public bool wasLastPassengerRecruited() {
		return _lastPassengerRecruited;
	}
	
	public Vector3 getPosition() {
		return busFinder.transform.position;
	}
	
	public int getWaitingPassengerCount(bool ignoreLateRunning=false) {
		// Late runners are also stored in _waitingPassenger, so they are subtracted rather than
		// counted twice.
		return _waitingPassenger.Count - (ignoreLateRunning ? _lateRunningPassenger.Count : 0);
	}
	
	public List<Character> getWaitingPassengers() {
		// This returns the live internal list; changes made by callers affect this stop.
		return _waitingPassenger;
	}
	
	public BusstopPassengerAI getWaitingBehavior() {
		// This cast always holds, since onAwake creates this behavior as a BusstopPassengerAI.
		return (BusstopPassengerAI)_passengerWaitingAI;
	}
	
	public PassengerArea getWaitingArea() {
		return waitingArea;
	}
	
	public BusStopID getBusstopID() {
		if(_busstopID == null) {
			_busstopID = GetComponent<BusStopID>();
		}
		return _busstopID;
	}
	
	public int getMinPassengers() {
		return isEndStation() ? 0 : _minPassengers;
	}
	
	public int getMaxPassengers() {
		return isEndStation() ? 0 : _maxPassengers;
	}
	
	public void setMinMaxPassenger(int min, int max) {
		Debug.Log("MinMaxPassengers at "+this+" to "+min+"-"+max, this);
		
		_minPassengers = min;
		_maxPassengers = max;
	}
	
	public void setEndStation(bool endstation) {
		_isEndStation = endstation;
	}
	
	public bool isEndStation() {
		return _isEndStation;
	}

	//returns a value between [0-1] that describes how "fit" this busbay is for the given Testbus.
	//we differ between a forward-and-parallel metric and a lateral metric
	public float evalHaltingPosition(Bus bus) {
		//relevant regions: (x=lateral axis, y=forward-axis)
		Vector2 parallelDistRange = new Vector2(2.0f, busFinder.transform.lossyScale.z*0.4f);	//x=rear-distance (negative, seen from busbay forward), y=forward-distance (positive)
		
		// 0° gives 1, 15° gives 0.5, and 30° or more gives 0.
		float angleEval = Mathf.Clamp01((30.0f-Vector3.Angle(busFinder.transform.forward, bus.getForwardDirection()))/30.0f);
		Vector3 diffVec = bus.getPosition() - busFinder.transform.position;
		float forwardParallelEval = Vector3.Dot(diffVec, busFinder.transform.forward);
		// The abs makes front and rear offsets count the same. With scale.z 20, the range is 2 to
		// 8: an offset of 5 gives (8-5)/6 = 0.5, up to 2 gives 1, and 8 or more gives 0.
		float parallelEval = Mathf.Clamp01((parallelDistRange.y-forwardParallelEval.abs())/(parallelDistRange.y-parallelDistRange.x));
		
		float lateralDiff = Vector3.Dot(diffVec, busFinder.transform.right);
		
		//the allowed lateral deviation depends on which side of the busbay center the test bus is
		Vector2 lateralDistRange = lateralDiff > 0.0f ? new Vector2(1.0f, 1.5f) : new Vector2(0.6f, 1.2f);
		// The right side (positive) scores 1 up to 1.0 and 0 from 1.5. The left side scores 1 up
		// to 0.6 and 0 from 1.2. An offset of -0.9 gives (1.2-0.9)/0.6 = 0.5.
		float lateralEval = Mathf.Clamp01((lateralDistRange.y-lateralDiff.abs())/(lateralDistRange.y-lateralDistRange.x));
		
		Debug.Log(string.Format("Lateral Distance {0} & eval = {1}", lateralDiff, lateralEval));
		
		// The result is a product, so any single factor of 0 makes the whole position unfit.
		return angleEval*parallelEval*lateralEval;
	}
	
	///<summary> Returns true if the parking position is considered valid with the given bus. The busstop must be trigger-entered by the bus! </summary>
	public bool isValidHaltingPosition(Bus bus) {
		
		Vector3 diff = bus.getPosition() - busFinder.transform.position;
		float lateralDiff = Vector3.Dot(diff, busFinder.transform.right);
		
		//bus must be near the busstop:
		if(lateralDiff.abs() > 0.75f*bus.getTotalWidth()) {
			return false;
		}
		
		//bus forward must be parallel to busbay forward direction
		return Vector3.Dot(bus.getForwardDirection(), busFinder.transform.forward) > 0.75f;
	}
	
	public Street getOnStreet() {
		return _onStreet;
	}
	
	public float getOnStreetDistance() {
		return _onStreetDistance;
	}
	
	public float getOnStreetForwardFactor() {
		return _onStreetForwardFactor;
	}
	
	public PassengerSpawnArea getLateRunningSpawnArea() {
		return _lateRunningPassengerSpawnPoint;
	}
	
	protected override void onAwake() {
		busFinder = GetComponentInChildren<BusFinder>();
		_passengerWaitingAI = new BusstopPassengerAI(this);
		
		if(recruitingTrigger == null) {
			var componentsInChildren = GetComponentsInChildren<PassengerFinder>(true);
			if (componentsInChildren.Length > 0) {
				recruitingTrigger = componentsInChildren[0];
			}
		}
		if(recruitingTrigger == null) {
			Debug.LogWarning("SmartBusstop has no PassengerFinder!", this.gameObject);
		}else {
			recruitingTrigger.registerOnEnter(onPossibleRecruit);
		}
		_allBusstops.Add(this);
	}
	
	protected override void onDestroy() {
		_allBusstops.Remove(this);
		if(recruitingTrigger != null) {
			recruitingTrigger.unregisterOnEnter(onPossibleRecruit);
		}
	}
	
	protected override void onEnable() {
		_bussesInTrigger.Clear();
		InvokeRepeating(slowUpdate, 0.2f);
	}
	
	protected override void onStart() {
		StartCoroutine(onStartCo());
	}
	
	private IEnumerator onStartCo() {
		//check on street
		StreetNode n = GARRETRASingleton<StreetSystem>.inst.getClosestStreetNode(busFinder.transform.position);
		_onStreet = GARRETRASingleton<StreetSystem>.inst.getStreet(n.streetID);
		if(_onStreet == null) {
			Debug.LogError("Busstop " + name + " could not find the street it is on!", this.gameObject);
		}else {
			_onStreetDistance = _onStreet.projOntoSpline(busFinder.transform.position, n.nodeID);
			// +1 if the bay faces along the street tangent, otherwise -1.
			_onStreetForwardFactor = Vector3.Dot(_onStreet.sampleTangent(_onStreetDistance), busFinder.transform.forward) > 0.0f ? 1.0f : -1.0f;
		}
		
		//wait
		busFinder.registerRigidbodyAddCallback(objectEnteredBusFinder);
		yield return new WaitForSeconds(0.2f);
	}
	
	private void objectEnteredBusFinder(Rigidbody obj) {
		if(obj == null) {
			return;
		}
		var smartBus = obj.GetComponent<SmartBus>();
		if(smartBus == null) {
			var bendyRear = obj.GetComponent<BendyBusRear>();
			// A bendy bus rear has its own rigidbody; it is mapped to the owning bus.
			if(bendyRear == null || bendyRear.getOwningBus() == null) {
				return;
			}
			smartBus = bendyRear.getOwningBus().GetComponent<SmartBus>();
		}
		
		if(smartBus != null) {
			smartBus.busEnteredStop(this);
			Messenger<GameObject>.Invoke(MsgEvent.onBusstopDetectingBus, this.gameObject, smartBus.gameObject);
		}
	}
	
	protected void OnDriveSessionStart() {
		_allowRecruiting = true;
		reset();
	}
	
	private void onPossibleRecruit(GameObject go) {
		// _allowRecruiting is cleared when handling starts, and only OnDriveSessionStart sets it
		// again.
		if(!_allowRecruiting || _boardingPossible) {
			return;
		}
		
		//no need to recruit if we have enough passengers
		if(getMaxPassengers() <= _waitingPassenger.Count) {
			return;
		}
		
		CharacterNPC pAI = go.GetComponent<CharacterNPC>();
		if(pAI == null) {
			return;
		}
		
		if(_waitingPassenger.Contains(pAI)) {
			return;
		}
		
		if(_passengerBlackList.Contains(pAI)) {
			return;
		}
		
		if(Random.value < recruitingProbability) {
			addWaitingPassenger(pAI, true);
		}
	}
	
	private void slowUpdate() {
		foreach(var b in busFinder.foundBuses()) {
			if(b == null) {
				continue;
			}
			var sb = b.GetComponent<SmartBus>();
			if(!_bussesInTrigger.Contains(sb)) {
				_bussesInTrigger.Add(sb);
				Debug.Log("Bus entered trigger area at "+getBusstopID().busstopName, this.gameObject);
			}
			// Starting needs speed 0.05 or less, while handling tolerates 0.1, so small jitter
			// during boarding does not drop the bus.
			if(!checkBoardingConditions(sb, 0.05f)) {
				continue;
			}
			startBusHandling(sb);
		}
		
		//clear out busses that are gonned by the busfinder
		for(int i=0; i<_bussesInTrigger.Count; ++i) {
			// The null check also catches destroyed buses. If the handled bus leaves, reset aborts
			// handling and stops unboarding.
			if(_bussesInTrigger[i] == null || !busFinder.contains(_bussesInTrigger[i].getBus())) {
				if(_bussesInTrigger[i] != null) {
					_bussesInTrigger[i].leftBusStop(this);
				}
				if(_handledBus == _bussesInTrigger[i]) {
					reset();
				}
				Debug.Log("Bus left trigger area of "+getBusstopID().busstopName, this.gameObject);
				_bussesInTrigger.RemoveAt(i);
				--i;
			}
		}
		
		//remove despawned waiting passengers
		{
			for(int i=0; i<_waitingPassenger.Count; ++i){
				if(_waitingPassenger[i] == null){
					_waitingPassenger.RemoveAt(i);
					--i;
					Debug.Log(string.Format("BusStop {0} ({1}) removing despawned passengers", getBusstopID().busstopName, getOnStreetForwardFactor() > 0.0f), this.gameObject);
				}
			}

			for (int i = 0; i < _lateRunningPassenger.Count; ++i) {
				if (_lateRunningPassenger[i] == null) {
					_lateRunningPassenger.RemoveAt(i);
					--i;
					Debug.Log(string.Format("BusStop {0} ({1}) removing despawned late-running passengers", getBusstopID().busstopName, getOnStreetForwardFactor() > 0.0f), this.gameObject);
				}
			}
		}
	}
	
	//resets the busstop to its idle state
	private void reset() {
		if(_busHandlingRoutine != null) {
			StopCoroutine(_busHandlingRoutine);
			// The abort message is only sent if a handling routine was still running and the bus
			// still exists.
			if(_handledBus) {
				Messenger<GameObject>.Invoke(MsgEvent.onBusstopHandlingAborted, this.gameObject, _handledBus.gameObject);
			}
		}
		
		_busHandlingRoutine = null;
		if(_handledBus != null) {
			_handledBus.stopUnboarding();
		}
		_handledBus = null;
		_boardingPossible = false;
		
		// Late runners that did not board are reported as abandoned but stay in _waitingPassenger.
		foreach(Character c in _lateRunningPassenger) {
			Messenger<GameObject>.Invoke(MsgEvent.onLateRunningPassengerAbandoned, this.GetType(), c.gameObject);
		}
		_lateRunningPassenger.Clear();
	}
	
	//returns true if a bus fullfills the conditions to be subject to boarding
	public bool checkBoardingConditions(SmartBus b, float maxSpeed = 0.1f) {
		if(b == null) {
			return false;
		}
		if(b.getBus().getVelocity().magnitude > maxSpeed) {
			return false;
		}
		if(!isValidHaltingPosition(b.getBus())) {
			return false;
		}
		//checkBusLane is handled in the IBoardingBus interface
		return true;
	}
	
	//returns true if we are allowed to stop here (= bus position is still right of the boarding line of the rightmost lane)
	private bool checkBusLane(Bus b) {
		int rightMostLane = _onStreet.getRightMostLane(_onStreetForwardFactor);
		Vector3 normOnStreet;
		Vector3 posOnStreet = _onStreet.sampleLanePosition(_onStreetDistance, rightMostLane, out normOnStreet);
		normOnStreet *= _onStreetForwardFactor;
		Vector3 right = Vector3.Cross(Vector3.up, normOnStreet).normalized;
		
		float boardingLineDist = Vector3.Dot(right, posOnStreet) - 0.5f*_onStreet.getLaneWidth();
		float busDists = Vector3.Dot(right, b.getPosition());
		return busDists > boardingLineDist;
	}
	
	public void addWaitingPassenger(Character c, bool recruited) {
		if(c == null) {
			return;
		}
		if(_waitingPassenger.Contains(c)) {
			return;
		}
		
		//prevent multiple special characters from waiting at the same busstop. the busses are not designed to be able to handle these characters
		if(c is WheelChairNPC) {
			if(_waitingPassenger.Contains(x=>x is WheelChairNPC)) {
				return;
			}
		}
		else if(c is DrunkCharacterNPC) {
			if(_waitingPassenger.Contains(x=>x is DrunkCharacterNPC)) {
				return;
			}
		}
		
		// This reflects only the most recently added passenger; late runners set it to false.
		_lastPassengerRecruited = recruited;
		c.addBehavior(_passengerWaitingAI);
		_waitingPassenger.Add(c);
	}
	
	public void addLateRunningPassenger(Character c) {
		if(!_lateRunningPassenger.Contains(c)) {
			_lateRunningPassenger.Add(c);
			if(_handledBus) {
				// A late runner arriving during handling reopens boarding at once. The handling
				// loop re-evaluates this within 0.25 s.
				_boardingPossible = true;
			}
			addWaitingPassenger(c, false);
		}
	}
	
	public void startBusHandling(SmartBus bus) {
		if(bus == null) {
			return;
		}
		//if our m_handledBus is valid, another bus is still boarding and we shouldnt interrupt it
		if(_handledBus == null) {
			if(_busHandlingRoutine != null) {
				Debug.LogWarning("The previous boarding process was not completed. Stopping it and restarting a new one!", this.gameObject);
				StopCoroutine(_busHandlingRoutine);
			}
			_busHandlingRoutine = busHandlingCo(bus);
			StartCoroutine(_busHandlingRoutine);
		}
	}
	
	private IEnumerator busHandlingCo(SmartBus bus) {
		//this will abort if the bus was destroyed or it isboarding conditions are lost
		
		_allowRecruiting = false;
		_handledBus = bus;
		Debug.Log(string.Format("Start Handling {0}", getBusstopID().busstopName), this.gameObject);
		
		// Waits until a door is open and the bus is halted validly, at speed 0.1 or less. If the
		// bus is destroyed first, the Unity bool check ends the wait.
		while(_handledBus && (!_handledBus.getBus().areAnyDoorsOpen() || !checkBoardingConditions(_handledBus, 0.1f))) {
			yield return null;
		}
		
		//handle the bus, if we still have one
		if(!_handledBus) {
			yield break;
		}
		_handledBus.openedDoorAtNewStop(this);
		// The blacklist is rebuilt for each handled bus from everyone on board before unboarding
		// starts, so alighting passengers are not recruited back onto it.
		_passengerBlackList.Clear();
		foreach(Character p in _handledBus.getAllPassengers()) {
			if(p != null) {
				_passengerBlackList.Add(p);
			}
		}
		
		Debug.Log("Start unboarding and boarding - "+getBusstopID().busstopName, this.gameObject);
		
		_handledBus.startUnboarding(this);
		// Ends only when unboarding is finished and no one is left waiting, or when the bus
		// reference becomes null.
		while(_handledBus != null && (_handledBus.isUnboarding() || _waitingPassenger.Count > 0)) {
			//bRightPos: to continuously check if the bus is lost while boarding (bus might be evicted due to traffic jam!)
			_boardingPossible = checkBoardingConditions(_handledBus, 0.1f);
			yield return new WaitForSeconds(.25f);
		}
		
		Debug.Log("Done Boarding ("+getBusstopID().busstopName+"). Left waiting: "+_waitingPassenger.Count, this.gameObject);
		
		// Sends null for the bus object if the bus is gone.
		Messenger<GameObject>.Invoke(MsgEvent.onBusstopHandledBus, this.gameObject, _handledBus != null ? _handledBus.gameObject : null);
		
		// _handledBus stays set after a finished handling, so slowUpdate cannot restart handling
		// for the same halted bus until it leaves the trigger and reset clears it.
		_busHandlingRoutine = null;
		_boardingPossible = false;
	}
	
	///<summary> Switches the passenger c from the behavior to the member of the boarding bus. Assert that the c is waiting at this busstop </summary>
	public void boardBus(Character c, int busDoor) {
		if(c == null) {
			return;
		}
		if(!_waitingPassenger.Contains(c)) {
			return;
		}
		
		c.removeBehavior(_passengerWaitingAI);
		// getBoardingBus returns null unless boarding is possible, so callers must only board
		// while it is.
		getBoardingBus().addPassenger(c, busDoor);
		_waitingPassenger.Remove(c);

		if (_lateRunningPassenger.Contains(c)) {
			Messenger<GameObject>.Invoke(MsgEvent.onLateRunningPassengerBoarded, GetType(), c.gameObject);
			CharacterNPC npc = c as CharacterNPC;
			if (npc) { npc.triggerPositiveReaction(); }
			_lateRunningPassenger.Remove(c);
		}
		Debug.Log("Passenger Boarded bus. Left waiting: "+ _waitingPassenger.Count);
	}
	
	public void abortBoarding(CharacterNPC c) {
		c.removeBehavior(_passengerWaitingAI);
		_waitingPassenger.Remove(c);
		// Blacklisted passengers are not recruited again until the next handled bus rebuilds the
		// list.
		_passengerBlackList.Add(c);
		
		//drop it
		Vector3 targetPoint;
		Vector3 targetDir;
		waitingArea.getFreePoint(out targetPoint, out targetDir);
		c.createPathTo(targetPoint);
	}
}
