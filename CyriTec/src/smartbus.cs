using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Script is used to control the behavior of passengers while waiting for the bus,
/// entering the bus and then standing within it during the ride.
/// </summary>
public class SmartBus : GARRETRAMonoBehaviour {

	/// <summary>
	/// Internal class storing some information about a single passenger/Character. Controller must track move state at all times.
	/// </summary>
	private class PassengerInfo {
		public int seatNode;	// assigned travelling position when the passenger boards.
		public int targetNode;	// assigned node where the passenger moves to. This can either be seatNode, or if the passenger is unboarding, it is the root of the move tree.
		public int currNextNode;	// This is usually the next passenger node the passenger is moving towards (or is currently right at).
		public bool leaving;	        // flags if the passenger is fully walking out of the bus

		/// <summary>
		/// Creates an empty PassengerInfo instance.
		/// </summary>
		public PassengerInfo() {
		
		}
	};


	/// <summary>
	/// Internal helper class storing some information about one of the nodes in the assigned passenger move tree.
	/// </summary>
	private class PassengerNode {
		public const float minDistBetweenPassengers = 0.5f;	// for rough calculations, we assume that there should be at least 50cm distance between two passengers.

		public Transform node;							// Transform of the node
		public bool seat;
		public int root;							// The root node index of the move tree this node lies in
		public int depth;							// The depth of this node within the move tree
		public int parent = -1;					// The node index of the parent this node, or -1 if this is the root node
		public List<int> children = new List<int>();		// The node indices of all of this node's children (if any)

		public Character assignedPassenger;		// The passenger occupying this node

		/// <summary>
		/// Each entry pairs a character with the time it last registered. isPathNodeFree discards
		/// entries older than five seconds.
		/// </summary>
		public List<Pair<Character, float>> moveTargetOfPassengers = new List<Pair<Character, float>>(4);	// This is non-empty if a passenger is currently moving towards this node.


		public bool isLeaf() {
			return children.Count <= 0;
		}


		/// <summary>
		/// Creates an empty PassengerNode instance.
		/// </summary>
		public PassengerNode() {
		
		}
	}



	private const float _penaltyAfterDrivingInInvalidState = 8.0f;		// seconds of driving in an invalid bus state before a reaction is triggered

	protected Bus _bus;

	protected Behavior _passengerAI;
	protected Behavior _passengerCashierAI;
	private Dictionary<Character, PassengerInfo> _passengers = new Dictionary<Character, PassengerInfo>();		// Mapping of passenger to their respective move state
	private List<PassengerNode> _passengerNodes = new List<PassengerNode>();									// All passenger positions (and our custom flags)
	private Dictionary<int, int> _doorToRootNode;											// Cached mapping of bus door index to passenger move tree root node index
	private List<int> _rootNodes = new List<int>();															// A list of all root nodes in the current bus
	private Dictionary<int, List<int>> _leafNodes = new Dictionary<int, List<int>>();	// A dict of mappings from root to the leaf nodes it owns.

	private int _guideNode = -1;		// index of emoty node in passenger move tree where npc guide can stand
	private int _wheelChairNode = -1;	// index of empty node in passenger move tree where wheel chair users can sit down
	private bool _unboarding;
	private IEnumerator _unboardingRoutine;
	private HashSet<int> _boardingBusyRoots = new HashSet<int>();	// Set of root nodes that passengers have just boarded at. We disallow movement from those nodes for a short while.
	/// <summary>
	/// Entries are never removed; an expired time simply counts as not busy.
	/// </summary>
	private Dictionary<int, float> _unboardingRootBusyUntil = new Dictionary<int,float>();	// Set of root nodes that passengers have recently left. We disallow passengers from boarding in that position for a short while.
	private SmartBusstop _lastReachedBusstop;
	private SmartBusstop _lastHaltedBusstop;
	private SmartBusstop _currBusstop;
	private SmartBusstop _lastUnboardingBusstop;
	private bool _cashierInitialized = false;
	private CashierBehavior _cashier;

	private CharacterNPC _cashierPassenger;
	private Action<float> _onTicketSold;														// Event triggered when a ticket was sold. Value contains earnings (positive) or loss (negative).
	private Action<CharacterNPC, Bus.DoorType> _onPassengerBoarded;					// Event triggered when a passenger has boarded

	private float _timeDrivingWithOpenDoor = 0.0f;							// cumulative count of the time while the bus driver is driving with open doors. Forces random npc to touch door once exceeding threashold
	private float _timeDrivingWhileKneeling = 0.0f;							// cumulative count of the time while the bus driver is kneeling and driving. Triggers a note once exceeding threshold

	private AIDirector _aiDirector;




	/// <summary>
	/// Gets a read-only list of the root nodes of all passenger move trees.
	/// </summary>
	/// <returns>The roots.</returns>
	public IList<int> getRootNodes() {
		return _rootNodes.AsReadOnly();
	}


	/// <summary>
	/// Gets the current passenger count.
	/// </summary>
	/// <returns>The passenger count.</returns>
	public int getPassengerCount() {
		return _passengers.Count;
	}


	/// <summary>
	/// Gets the maximum passenger capacity of the bus, equal to the count of all passenger move tree nodes.
	/// </summary>
	/// <returns>The passenger capacity.</returns>
	public int getPassengerCapacity() {
		// During the tutorial capacity is one node less. Nodes taken through
		// setNodeOccupiedManually are not entered in _passengers, so getPassengerCount does not
		// include them.
		if( Registry.Tutorial.doingTutorial ) return _passengerNodes.Count -1;
		return _passengerNodes.Count;
	}


	/// <summary>
	/// Determines whether this instance is full (based on passenger count and capacity).
	/// </summary>
	/// <returns><c>true</c> if this instance is full; otherwise, <c>false</c>.</returns>
	public bool isFull() {
		return ( getPassengerCapacity() <= getPassengerCount() );
	}


	/// <summary>
	/// Gets the transform of the passenger node at the specified index.
	/// </summary>
	/// <returns>The passenger node.</returns>
	/// <param name="node">Node.</param>
	public Transform getPassengerNode( int node ) {
		return _passengerNodes[node].node;
	}


	/// <summary>
	/// Gets the Bus instance holding this smart controller module.
	/// </summary>
	/// <returns>The bus.</returns>
	public Bus getBus() {
		return _bus;
	}


	/// <summary>
	/// Determines whether any passenger is currently in the process of being removed from the bus.
	/// </summary>
	/// <returns><c>true</c> if this instance is unboarding; otherwise, <c>false</c>.</returns>
	public bool isUnboarding() {
		return _unboarding;
	}


	/// <summary>
	/// Gets the index of a random door suitable for boarding at the current time.
	/// </summary>
	/// <returns>The random boarding door.</returns>
	public int getRandomBoardingDoor() {
		// Starting at a random door and wrapping around tries each door exactly once. Example:
		// starting at door 2 of 4 checks 2, 3, 0, 1. A result of -1 means no door has a free node.
		int start = getBus().getRandomDoor();
		for( int i = 0; i < getBus().getDoorCount(); ++i ) {
			int doorIndex = ( start + i ) % getBus().getDoorCount();
			if( doorHasFreeNode( doorIndex ) ) return doorIndex;
		}
		return -1;
	}


	/// <summary>
	/// Determines whether a door has roots node that isn't taken yet
	/// </summary>
	/// <returns>true if there is space for at least one more character</returns>
	/// <param name="door">Door.</param>
	public bool doorHasFreeNode( int door ) {
		int pno = getRootNodeFromDoor( door );
		return ( pno >= 0 && rootHasFreeNode( pno ) );
	}


	/// <summary>
	/// Determines whether passengers are close to this door (or are stepping out of it) and boarding for another passenger would just cause congestions.
	/// </summary>
	/// <returns><c>true</c> if passengers are close to this door; otherwise, <c>false</c>.</returns>
	/// <param name="doorIndex">Door index.</param>
	public bool isDoorUnboarding( int doorIndex ) {
		float until;
		// A root with no entry, or whose half-second window has passed, is not unboarding.
		return ( _unboardingRootBusyUntil.TryGetValue( getRootNodeFromDoor( doorIndex ), out until ) && Time.time < until );
	}


	public bool isDoorBoardable( int doorIndex, Character c ) {
		Bus.DoorType dt = _bus.getDoorType( doorIndex );
		// No fromNode is passed here, so anyone already walking to the door's root blocks
		// boarding. The front door also waits while the cashier is busy.
		return _bus.isDoorOpen( doorIndex ) && !isDoorUnboarding( doorIndex ) && !_boardingBusyRoots.Contains( getRootNodeFromDoor( doorIndex ) ) && isPathNodeFree( c, getRootNodeFromDoor( doorIndex ) )
			&& ( dt != Bus.DoorType.Front || !isCashierBusy() );
	}

	public bool isCashierOutOfOrder() {
		// A bus without a cashier counts as out of order, so isCashierActive and isCashierBusy
		// only dereference an existing cashier.
		return ( getCashier() == null || getCashier().isOutOfOrder() );
	}


	public void setCashierOutOfOrder( bool outOfOrder ) {
		if( getCashier() != null ) getCashier().setOutOfOrder( outOfOrder );
	}


	public bool isCashierActive() {
		return ( !isCashierOutOfOrder() && getCashier().isActive() );
	}


	public bool isCashierBusy() {
		// Unity's object truth test treats a destroyed passenger as absent.
		return ( !isCashierOutOfOrder() && _cashierPassenger );
	}


	/// <summary>
	/// Gets the CashierBehavior instance associated with this bus. Null if there is no cashier attached
	/// </summary>
	/// <returns>The cashier.</returns>
	public CashierBehavior getCashier() {
		// The flag is set before the lookup, so the search and the warning happen only once. Later
		// calls return the cached result, null included.
		if( !_cashierInitialized ) {
			_cashierInitialized = true;
			if( _bus.hasCashier() ) {
				_cashier = GetComponentInChildren<CashierBehavior>();
				if( _cashier != null ) {
					_cashier.registerOnPassengerHandled( onCashierPassengerHandled );
					// The cashier AI exists only after this lookup. trySettingCashierPassanger
					// reaches it through isCashierOutOfOrder, which calls getCashier first.
					_passengerCashierAI = new BusPassengerCashierAI( this );
				} else {
					Debug.LogWarning( "Bus has a Cashier locator, but no CashierBehavior was found!", _bus );
				}
			} else {
				_cashier = null;
			}
		}
		return _cashier;
	}


	/// <summary>
	/// Gets the cashier position.
	/// </summary>
	/// <returns>The cashier position.</returns>
	public Vector3 getCashierPos() {
		return _bus.getCashierPos();
	}


	/// <summary>
	/// Gets the cashier forward direction.
	/// </summary>
	/// <returns>The cashier forward direction.</returns>
	public Vector3 getCashierFwd() {
		return _bus.getCashierFwd();
	}


	/// <summary>
	/// Gets the current passenger to be handled by the cashier
	/// </summary>
	/// <returns>The cashier passenger, null if there is no passenger waiting in front of the cashier.</returns>
	public CharacterNPC getCashierPassenger() {
		return _cashierPassenger;
	}


	/// <summary>
	/// Resets the cashier passenger value. Only called internally by BusPassengerCashierAI
	/// </summary>
	public void resetCashierPassenger() {
		_cashierPassenger = null;
	}


	/// <summary>
	/// Registers a callback that is called when a ticket was sold.
	/// </summary>
	/// <param name="c">C.</param>
	public void registerOnTicketSold( Action<float> c ) {
		_onTicketSold += c;
	}


	/// <summary>
	/// Unregisters the callback for OnTicketSold.
	/// </summary>
	/// <param name="c">C.</param>
	public void unregisterOnTicketSold( Action<float> c ) {
		_onTicketSold -= c;
	}

	/// <summary>
	/// Registers a callback that is called when a passenger has boarded the bus. Called before onTicketSold.
	/// </summary>
	/// <param name="c"></param>
	public void registerOnPassengerBoarded( Action<CharacterNPC, Bus.DoorType> c ) {
		_onPassengerBoarded += c;
	}

	/// <summary>
	/// Unregisters the callback for OnPassengerBoarded.
	/// </summary>
	/// <param name="c"></param>
	public void unregisterOnPassengerBoarded( Action<CharacterNPC, Bus.DoorType> c ) {
		_onPassengerBoarded -= c;
	}


	/// <summary>
	/// Fills the given list (path) with the node indices that need to be walked to get from one to another.
	/// Returns false if from and to are not in the same root.
	/// </summary>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	/// <param name="path">Path.</param>
	public bool getFullPath( int from, int to, out List<int> path ) {
		path = new List<int>();
		if( _passengerNodes[from].root != _passengerNodes[to].root ) return false;
		// The walk follows parent links upward from the deeper node, so it only succeeds when the
		// shallower node is one of its ancestors.
		int deeper = ( _passengerNodes[from].depth <= _passengerNodes[to].depth ) ? to : from;
		int shallower = ( _passengerNodes[from].depth >= _passengerNodes[to].depth ) ? to : from;

		int currentNode = deeper;
		while( currentNode >= 0 && currentNode != shallower ) {
			path.Add( currentNode );
			currentNode = _passengerNodes[currentNode].parent;
		}
		// reached the shallower node
		if( currentNode == shallower ) {
			path.Add( shallower );
			// The path is collected from the deeper end upward. Reversing it when "from" is the
			// shallower node makes the path always run from "from" to "to". Example: going from
			// root 0 to node 5, whose parent is 3, collects [5, 3, 0] and returns [0, 3, 5].
			if( from == shallower ) path.Reverse();
			return true;
		} else {
			Debug.LogError( name + ": Trying to create a path from one node to another that is not within in the direct ancestors. Not supported!", gameObject );
			return false;
		}
	}


	/// <summary>
	/// Sets the current target node of the passenger to the next one to move towards.
	/// </summary>
	/// <param name="c">Passenger that made the decision.</param>
	/// <param name="next">Next node the passenger wants to move to.</param>
	public void setCurrNextNode( Character c, int next ) {
		_passengers[c].currNextNode = next;
	}


	/// <summary>
	/// Gets the last node index (either current or next) the passenger moved to.
	/// </summary>
	/// <returns>The current node.</returns>
	/// <param name="c">Passenger making the check.</param>
	public int getCurrNode( Character c ) {
		return _passengers[c].currNextNode;
	}


	/// <summary>
	/// Sets the path node ti busy or not busy, meaning whether the references character is currently walking towards it.
	/// </summary>
	/// <param name="c">Character performing the action.</param>
	/// <param name="node">Node index</param>
	/// <param name="busy">Whether we want to make the node busy or not busy.</param>
	public void setPathNodeBusy( Character c, int node, bool busy ) {
		if( node < 0 || node >= _passengerNodes.Count ) return;

		if( busy ) {
			Pair<Character, float> p = _passengerNodes[node].moveTargetOfPassengers.Find( x => x.first == c );
			if( p != null ) {
				// Refreshing the timestamp keeps an active walker from being purged by the
				// five-second expiry in isPathNodeFree.
				p.second = Time.time;
			} else {
				p = new Pair<Character, float>( c, Time.time );
				_passengerNodes[node].moveTargetOfPassengers.Add( new Pair<Character, float>( c, Time.time ) );
			}
		} else {
			_passengerNodes[node].moveTargetOfPassengers.RemoveAll( x => x.first == c );
		}
	}


	/// <summary>
	/// Determines whether a targeted tree node is free to go to.
	/// </summary>
	/// <returns><c>true</c> if the node pointed to is not already occupied or has someone currently on its way to it; otherwise, <c>false</c>.</returns>
	/// <param name="c">Character making the check.</param>
	/// <param name="toNode">Node.</param>
	public bool isPathNodeFree( Character c, int toNode, int fromNode = -1 ) {
		if( toNode < 0 || toNode >= _passengerNodes.Count ) return false;
		// A character already registered for this node always finds it free, so its own entry
		// never blocks it. Below, entries older than five seconds or whose character was destroyed
		// are purged, so a stalled walker stops blocking the node.
		if( _passengerNodes[toNode].moveTargetOfPassengers.Find( x => x.first == c ) != null ) return true;

		// remove invalid assignments
		_passengerNodes[toNode].moveTargetOfPassengers.RemoveAll( x => ( x.first == null || x.second < Time.time - 5.0f ) );

		// free
		if( _passengerNodes[toNode].moveTargetOfPassengers.Count == 0 ) return true;
		// Without a valid fromNode, a node someone is already walking to is never shared.
		if( fromNode < 0 || fromNode >= _passengerNodes.Count ) return false;
		// One walker is allowed per half metre between the two nodes, counted against those
		// already heading to the target. Example: nodes 1.6 m apart give 3.2, so a fourth walker
		// may join while three are registered, but a fifth may not.
		float allowed = ( _passengerNodes[toNode].node.position - _passengerNodes[fromNode].node.position ).magnitude / PassengerNode.minDistBetweenPassengers;

		// also check if the node is near enough for this number of passengers
		return ( _passengerNodes[toNode].moveTargetOfPassengers.Count < allowed );
	}


	/// <summary>
	/// Calculates an estimate for the distance in m the character is to stand in line to get to the node.
	/// </summary>
	/// <returns>The waiting distance.</returns>
	/// <param name="node">Node to query.</param>
	/// <param name="forChar">Char to adjust.</param>
	public float getWaitingDistance( int node, CharacterNPC forChar ) {
		if( node < 0 || node >= _passengerNodes.Count ) return -1.0f;
		if( _passengerNodes[node].moveTargetOfPassengers.Find( x => x.first == forChar ) == null ) {
			Debug.LogError( "Char not registered at its target node!", forChar );
			return -1.0f;
		}
		Vector3 pos = _passengerNodes[node].node.position;
		// This reorders the shared registration list by squared distance to the node, so the
		// nearest walker gets index 0 and waits 0 m. Example: the third closest gets index 2,
		// which is 1.0 m.
		_passengerNodes[node].moveTargetOfPassengers.Sort( ( Pair<Character, float> a, Pair<Character, float> b ) => { float d = ( a.first.getPosition() - pos ).sqrMagnitude; return d.CompareTo( ( b.first.getPosition() - pos ).sqrMagnitude ); } );
		return _passengerNodes[node].moveTargetOfPassengers.FindIndex( x => x.first == forChar ) * PassengerNode.minDistBetweenPassengers;
	}


	/// <summary>
	/// Gets the seat node assigned for this passenger.
	/// </summary>
	/// <returns>The seat node for this passenger.</returns>
	/// <param name="c">Character asking.</param>
	public int getSeatNode( Character c ) {
		return _passengers[c].seatNode;
	}


	/// <summary>
	/// Gets the target node where the passenger is to move towards to. Usually the seat node, but the root node of the move tree when unboarding.
	/// </summary>
	/// <returns>The target node.</returns>
	/// <param name="c">Character asking.</param>
	public int getTargetNode(Character c) {
		return _passengers[c].targetNode;
	}


	/// <summary>
	/// Determines whether the specified index points to a seat node.
	/// </summary>
	/// <returns><c>true</c> if this /node is a seat node; otherwise, <c>false</c>.</returns>
	/// <param name="index">Index to check.</param>
	public bool isSeatNode( int index ) {
		return _passengerNodes[index].seat;
	}


	/// <summary>
	/// Determines whether the given passenger is currently leaving the bus.
	/// </summary>
	/// <returns><c>true</c> if this passenger is leaving; otherwise, <c>false</c>.</returns>
	/// <param name="c">Character to check.</param>
	public bool isPassengerLeaving( Character c ) {
		return _passengers[c].leaving;
	}


	/// <summary>
	/// Gets a collection of all passengers that are assigned to positions inside this bus.
	/// </summary>
	/// <returns>The all passengers.</returns>
	public IEnumerable<Character> getAllPassengers() {
		// This is the live key collection. slowUpdate and unboardingCo copy it before use.
		return _passengers.Keys;
	}


	/// <summary>
	/// Gets the current bus stop in front of which this bus stands or null if not at one.
	/// </summary>
	/// <returns>The current bus stop.</returns>
	public SmartBusstop getCurrentBusStop() {
		return _currBusstop;
	}


	/// <summary>
	/// Gets the most recent bus stop this bus has been stopping at. This value is not reset after the bus left the bus stop again.
	/// </summary>
	/// <returns>The last reached stop.</returns>
	public SmartBusstop getLastReachedStop() {
		return _lastReachedBusstop;
	}


	/// <summary>
	/// Gets the most recent bus stop this bus has opened its doors at. This value is not reset after the bus left the bus stop again.
	/// </summary>
	/// <returns>The last halted stop.</returns>
	public SmartBusstop getLastHaltedBusstop() {
		return _lastHaltedBusstop;
	}




	protected override void onAwake() {
		_bus = GetComponent<Bus>();
		_passengerAI = new BusPassengerAI( this );
		_cashierInitialized = false;
	}


	protected override void onStart() {
		_aiDirector = GARRETRASingleton<GameSessionManager>.inst.getIngameController().aiDirector;
		if( _aiDirector == null ) {
			Debug.LogWarning( "AIDirector could not be found!", gameObject );
		}
		foreach( Transform root in _bus.getPassengerMoveTreeRoots() ) {
			addPassengerTree( root );
		}
		// The door mapping is built only after all trees exist, because findClosestRoot considers
		// only _rootNodes. getRootNodeFromDoor needs this dictionary, so it cannot be used before
		// onStart.
		cacheDoorToRootNodeDictionary();
	}


	protected override void onEnable() {
		InvokeRepeating( slowUpdate, 1.0f );
	}

	private void slowUpdate() {
		// occasionally, a npc should notice the open door
		if( getPassengerCount() > 0 && getBus().areAnyDoorsOpen() && HelperFunctions.abs( getBus().getForwardSpeed() ) > 2.0f ) {
			// Each call adds one, so the counter counts consecutive calls that meet the condition.
			// The reaction fires on the ninth such call, the first above 8.0. Speed is compared by
			// magnitude, so reversing counts too.
			++_timeDrivingWithOpenDoor;
			if( _timeDrivingWithOpenDoor > _penaltyAfterDrivingInInvalidState ) {
				CharacterNPC doorTester = HelperFunctions.getRandom( new List<Character>( getAllPassengers() ), false ) as CharacterNPC;
				// If no NPC was picked, the counter is kept and the check retries on the next
				// call.
				if( doorTester != null ) {
					doorTester.triggerNoteDoorOpen();
					Messenger<GameObject>.Invoke( MsgEvent.onDrivingWithOpenDoor, gameObject, gameObject );
					_timeDrivingWithOpenDoor = 0;
				}
			}
		} else {
			_timeDrivingWithOpenDoor = 0;
		}

		// oocasionally, a npc should notice the kneeling bus
		if( getBus().isKneeling() && HelperFunctions.abs( getBus().getForwardSpeed() ) > 2.0f ) {
			// Unlike the open door check, this one also fires with an empty bus.
			++_timeDrivingWhileKneeling;
			if( _timeDrivingWhileKneeling > _penaltyAfterDrivingInInvalidState ) {
				Messenger<GameObject>.Invoke( MsgEvent.onDrivingWhileKnelt, gameObject, gameObject );
				_timeDrivingWhileKneeling = 0;
			}
		} else {
			_timeDrivingWhileKneeling = 0;
		}
	}


	protected override void onDestroy() {
		if( _cashier != null ) {
			_cashier.unregisterOnPassengerHandled( onCashierPassengerHandled );
		}

		// Passengers are destroyed together with the bus.
		foreach( var pax in _passengers ) {
			if( pax.Key != null ) Destroy( pax.Key.gameObject );
		}
	}


	/// <summary>
	/// These scratch buffers are shared by all buses and cleared before each use.
	/// </summary>
	private static Queue<Transform> _bfsQueue = new Queue<Transform>();
	private static Stack<int> _dfsStack = new Stack<int>( 128 );


	private void addPassengerTree( Transform root ) {
		// A tree's nodes are appended contiguously starting at this index, with the root first, so
		// the root index is the tree's first node index.
		int currRootIndex = _passengerNodes.Count;
		_rootNodes.Add( currRootIndex );
		Dictionary<Transform, int> parents = new Dictionary<Transform, int>( 128 );

		// create all nodes
		_bfsQueue.Clear();
		// Breadth-first order adds a parent before its children, so the parent's index and depth
		// are known when a child is dequeued.
		_bfsQueue.Enqueue( root );
		while( _bfsQueue.Count > 0 ) {
			PassengerNode p = new PassengerNode();
			p.node = _bfsQueue.Dequeue();
			p.root = currRootIndex;
			_passengerNodes.Add( p );
			int currNodeIndex = _passengerNodes.Count - 1;

			if( parents.TryGetValue( p.node, out p.parent ) ) {
				_passengerNodes[p.parent].children.Add( currNodeIndex ); // inform the parent that this node is their new child
				p.depth = _passengerNodes[p.parent].depth + 1;
				parents.Remove( p.node );
			} else {
				p.parent = -1;
				p.depth = 0;
			}
			
			// setup seat nodes
			p.seat = p.node.name.Contains( "_Seat" );
			// "_Seat" is matched case-sensitively, while "_guide" and "_wheelchair" are matched in
			// lower case. Only the first match across all trees is kept. Guides come only from
			// seat nodes and wheelchair places only from non-seat nodes.
			if( p.seat ) {
				// Moving a transform moves its children with it. The children are shifted back by
				// the same offset, so only the seat node itself moves onto the seat.
				Vector3 offset = BUSHelper.extractSeatPosition( p.node ) - p.node.position;
				p.node.position += offset;
				foreach( Transform child in p.node ) {
					child.position -= offset;
				}

				// check if its a guide seat
				if( _guideNode == -1 && p.node.name.ToLower().Contains( "_guide" ) ) {
					_guideNode = currNodeIndex;
				}
			} else {
				if( _wheelChairNode == -1 && p.node.name.ToLower().Contains( "_wheelchair" ) ) {
					_wheelChairNode = currNodeIndex;
				}
			}

			// enqueue the child nodes
			foreach( Transform child in p.node ) {
				parents[child] = currNodeIndex;
				_bfsQueue.Enqueue( child );
			}
		}
		
		
		// cache leaf nodes
		{
			List<int> leafNodes = new List<int>();
			_leafNodes[currRootIndex] = leafNodes;
			// Scanning from currRootIndex to the end covers exactly this tree, because its nodes
			// are the last ones appended.
			for( int i = currRootIndex; i < _passengerNodes.Count; ++i ) {
				if( _passengerNodes[i].isLeaf() ) leafNodes.Add( i );
			}
		}
	}


	/// <summary>
	/// Informs the controller that the bus is now entering the given stop.
	/// </summary>
	/// <param name="busstop">Busstop.</param>
	public void busEnteredStop( SmartBusstop busstop ) {
		_currBusstop = _lastReachedBusstop = busstop;
	}


	/// <summary>
	/// Informs the controller that the bus has now opened its doors at a new bus stop.
	/// </summary>
	public void openedDoorAtNewStop( SmartBusstop busstop ) {
		if( busstop == null ) {
			return;
		}
		_currBusstop = _lastHaltedBusstop = busstop;
		// Halting at a different stop forgets the last unboarding stop, so a later visit there can
		// unboard again. Reopening the doors at the same stop cannot.
		if( _lastHaltedBusstop != _lastUnboardingBusstop ) _lastUnboardingBusstop = null;
		Messenger<GameObject>.Invoke( MsgEvent.onBusOpenedDoorAtNewStop, gameObject, busstop.gameObject );
	}


	/// <summary>
	/// Informs the controller that the bus has now left the given bus stop.
	/// </summary>
	/// <param name="busstop">Busstop.</param>
	public void leftBusStop( SmartBusstop busstop ) {
		// busstop must not be null, because its gameObject is sent with the message.
		if( _currBusstop == busstop ) _currBusstop = null;
		Messenger<GameObject>.Invoke( MsgEvent.onBusLeavesStop, gameObject, busstop.gameObject );

		// Only one stop request is pending at a time, and each departure restarts the random
		// delay.
		CancelInvoke( requestStop );
		Invoke( requestStop, UnityEngine.Random.Range( Config.data.stopRequestAfterLeftBusstopMinMax.x, Config.data.stopRequestAfterLeftBusstopMinMax.y ) );
	}


	private void requestStop() {
		if( Registry.Session.routeCompleted ) return;
		if( getPassengerCount() <= 0 ) return;
		if( _bus != null ) _bus.setBusstopSignal( true );
	}


	/// <summary>
	/// Gets the number of passengers still leaving the bus.
	/// </summary>
	/// <returns>The unboarding passenger count.</returns>
	public int getUnboardingPassengerCount() {
		// The temporary list keeps its contents after the routine ends, so it only counts while
		// unboarding.
		return isUnboarding() ? _tmpUnboardingPassengers.Count : 0;
	}


	/// <summary>
	/// Starts the unboarding process at a new bus stop.
	/// </summary>
	public void startUnboarding( SmartBusstop busstop ) {
		if( _unboarding ) {
			Debug.LogWarning( "Already unboarding! Why is this called again?", gameObject );
			return;
		}
		// A stop that was already unboarded is skipped unless it is an end station.
		if( busstop == _lastUnboardingBusstop && !busstop.isEndStation() ) {
			Debug.LogWarning( "Unboarding was already done at this busstop and therefore is not triggered again." );
			return;
		}
		_unboardingRoutine = unboardingCo( busstop );
		StartCoroutine( _unboardingRoutine );
	}


	private List<Character> _tmpUnboardingPassengers = new List<Character>( 64 );
	private List<Character> _tmpPassengers = new List<Character>( 64 );
	private Queue<Character> _tmpNextPassengerToTry = new Queue<Character>( 64 );
	private IEnumerator unboardingCo( SmartBusstop busstop ) {
		_unboarding = true;
		// The stop is recorded at once, so startUnboarding refuses a second run here even if this
		// run is stopped early.
		_lastUnboardingBusstop = busstop;

		// Integer Random.Range excludes its upper bound, so at a regular stop one to count minus
		// one passengers leave. Example: 1 to 4 of 5 leave, so someone stays aboard when there are
		// at least two. At an end station everyone leaves.
		int unboardingPassengerCount = ( !busstop.isEndStation() ) ? UnityEngine.Random.Range( 1, getPassengerCount() ) : getPassengerCount();
		// With an empty bus the count must be zero, or the selection loop below would run with
		// nothing to pick.
		if( getPassengerCount() <= 0 ) unboardingPassengerCount = 0;
		
		_tmpUnboardingPassengers.Clear();
		_tmpPassengers.Clear();
		_tmpPassengers.AddRange( _passengers.Keys );
		_tmpNextPassengerToTry.Clear();
		while( unboardingPassengerCount > _tmpUnboardingPassengers.Count ) {
			Character p = null;
			if( _tmpNextPassengerToTry.Count > 0 ) p = _tmpNextPassengerToTry.Dequeue();
			else p = _tmpPassengers[UnityEngine.Random.Range( 0, _tmpPassengers.Count )];
			PassengerInfo info;
			if( !_passengers.TryGetValue( p, out info ) ) {
				Debug.LogWarning( name + ": this should not happen! Ever!", gameObject );
				_tmpPassengers.Remove(p);
				--unboardingPassengerCount;
				continue;
			}
			// Passengers already leaving count toward the target without being picked again.
			if ( info.leaving ) {
				Debug.Log( "passenger left on his own or by higher power!" );
				_tmpPassengers.Remove( p );
				if( !_tmpUnboardingPassengers.Contains( p ) ) _tmpUnboardingPassengers.Add( p );
				continue;
			}
			// A passenger may only leave when its current node is a root, its parent node is
			// empty, or the parent's occupant is already leaving. Otherwise that blocking occupant
			// is queued as the next candidate, so people nearer the door clear the way first.
			int parent = _passengerNodes[info.currNextNode].parent;
			if( parent == -1 || _passengerNodes[parent].assignedPassenger == null || _passengers[_passengerNodes[parent].assignedPassenger].leaving ) {
				makePassengerLeave( info );
				_tmpPassengers.Remove( p );
				_tmpUnboardingPassengers.Add( p );
			} else {
				_tmpNextPassengerToTry.Enqueue( _passengerNodes[parent].assignedPassenger ); // go for the parent of the passenger we tried bvefore
			}
		}
		// The routine stays active until every selected passenger has been removed from
		// _passengers, polling every quarter second.
		while( true ) {
			// check if passengers still present in the bus
			// dont use removePassenger because that would change _unboardingPassengers during iteration
			for( int i = 0; i < _tmpUnboardingPassengers.Count; ++i ) {
				if( !_passengers.ContainsKey( _tmpUnboardingPassengers[i] ) ) {
					_tmpUnboardingPassengers.RemoveAt( i );
					--i;
				}
			}

			if( _tmpUnboardingPassengers.Count <= 0 ) break;

			yield return new WaitForSeconds( 0.25f );
		}

		_unboarding = false;
	}


	/// <summary>
	/// Cancels the unboarding process.
	/// </summary>
	public void stopUnboarding() {
		// _lastUnboardingBusstop stays set, and passengers already marked as leaving keep walking
		// out.
		if( _unboardingRoutine != null ) StopCoroutine( _unboardingRoutine );
		_unboardingRoutine = null;
		_unboarding = false;
	}


	/// <summary>
	/// Informs the controller that a new passenger has boarded. Some internal counting statistics and triggers are updated here.
	/// </summary>
	public void onPassengerBoarded( CharacterNPC c, Bus.DoorType doorType, int moveTreeParent ) {
		// try handing the passenger over to the cashier
		bool handedToCashier = false;
		// The cashier handoff is decided first, because it determines whether the flat fare is
		// reported here or later by the cashier.
		if( doorType == Bus.DoorType.Front ) handedToCashier = trySettingCashierPassanger( c );

		// add callbacks
		_boardingBusyRoots.Remove( moveTreeParent );
		// Subscribers see the boarding before any ticket sale.
		if( _onPassengerBoarded != null ) _onPassengerBoarded( c, doorType );
		Messenger<GameObject>.Invoke( MsgEvent.onPassengerBusBoarding, gameObject, c.gameObject );

		// report the ticket sale
		if( !handedToCashier && _onTicketSold != null ) _onTicketSold( 2.2f );
	}


	private void onCashierPassengerHandled( CharacterNPC passenger, float moneyReceived, float returnMoney ) {
		// Cashier sales report money received minus change returned. Example: 5.0 received and 2.8
		// returned gives 2.2. Passengers not handed to the cashier are reported with a flat 2.2 in
		// onPassengerBoarded.
		if( _onTicketSold != null ) _onTicketSold( moneyReceived - returnMoney );
		if( _cashierPassenger == passenger ) _cashierPassenger = null;
	}


	/// <summary>
	/// Marks the move tree root of the given door as busy with a boarding passenger.
	/// </summary>
	/// <param name="doorIndex">Door index.</param>
	public void setDoorBusyBoarding( int doorIndex ) {
		_boardingBusyRoots.Add( getRootNodeFromDoor( doorIndex ) );
	}


	public void setRootNodeBusyUnboarding( int root ) {
		// A later call overwrites the window instead of extending it.
		_unboardingRootBusyUntil[root] = Time.time + 0.5f;
	}


	/// <summary>
	/// Returns the unique free NPC guide node. Or none if this is a player bus.
	/// </summary>
	/// <returns>The NPC guide node.</returns>
	public int getNPCGuideNode() {
		if( _guideNode >= 0 ) return _guideNode;
		Debug.LogWarning( "NPCGuide node was not found on this bus! Returning a node close to the driver seat." );
		// Without a guide seat, the leaf nearest the cashier or the player is used. This is -1
		// when there are no trees.
		if( _bus.hasCashier() ) return findClosestLeafNode( getCashierPos() );
		return findClosestLeafNode( Registry.player.getPosition() );
	}


	/// <summary>
	/// Gets the wheel chair node or -1 if none exists in this bus.
	/// </summary>
	/// <returns>The wheel chair node.</returns>
	public int getWheelChairNode() {
		return _wheelChairNode;
	}


	/// <summary>
	/// Determines whether the wheel chair node this bus is free or not.
	/// </summary>
	/// <returns><c>true</c> if the wheel chair node is free; otherwise, <c>false</c>.</returns>
	public bool isWheelChairNodeFree() {
		int index = getWheelChairNode();
		PassengerNode wcNode = null;
		// A -1 from getWheelChairNode fails this check, so a bus without a wheelchair node never
		// reports it free.
		if( index >= 0 && _passengerNodes != null && index < _passengerNodes.Count ) {
			wcNode = _passengerNodes[index];
		}
		return ( wcNode != null && wcNode.assignedPassenger == null );
	}


	private bool isFreeNonWheelChairNode( int index ) {
		if( index == getWheelChairNode() ) return false;
		return isFreeNode( index );
	}


	private bool isFreeNode( int index ) {
		return ( _passengerNodes[index].assignedPassenger == null );
	}


	private int findClosestLeafNode( Vector3 pos ) {
		int closestRoot = findClosestRoot( pos );
		if( closestRoot == -1 ) {
			Debug.LogWarning( "No root node found!", gameObject );
			return -1;
		}
		List<int> leaves = _leafNodes[closestRoot];
		int closest = -1;
		float minDist = float.MaxValue;
		foreach( int l in leaves ) {
			float sqrDist = ( _passengerNodes[l].node.position - pos ).sqrMagnitude;
			if( sqrDist < minDist ) {
				closest = l;
				minDist = sqrDist;
			}
		}
		return closest;
	}


	/// <summary>
	/// Determines which passenger move tree is assigned to which door (usually the closest)
	/// </summary>
	private void cacheDoorToRootNodeDictionary() {
		if( _doorToRootNode != null ) return;

		_doorToRootNode = new Dictionary<int, int>( _bus.getDoorCount() );
		for( int i = 0; i < _bus.getDoorCount(); ++i ) {
			getRootNodeFromDoor( i );
		}

	}


	public int getRootNodeFromDoor( int doorIndex ) {
		// check if cached value exists
		int rootNode;
		// Results are cached per door, including -1, so a missing tree is logged once per door.
		// Several doors may map to the same root.
		if( _doorToRootNode.TryGetValue( doorIndex, out rootNode ) ) return rootNode;

		rootNode = findClosestRoot( getBus().getDoorBottomPos( doorIndex ) );
		if( rootNode < 0 ) Debug.LogError( string.Format( "Nor passenger move tree root found for door {0}!", doorIndex ), gameObject );
		_doorToRootNode[doorIndex] = rootNode;
		return rootNode;
	}


	public int getDoorFromRootNode( int root ) {
		int doorIndex = HelperFunctions.FindKey<int, int>( _doorToRootNode, x => x.Value == root, -1 );
		if( doorIndex < 0 ) Debug.LogError( string.Format( "Did not find door for root node {0}!", root ) );
		return doorIndex;
	}


	private int findClosestRoot( Vector3 pos ) {
		int closestNode = -1;
		float minDist = 0.0f;
		for( int i = 0; i < _rootNodes.Count; ++i ) {
			float dist = Vector3.SqrMagnitude( _passengerNodes[_rootNodes[i]].node.position - pos );
			// The first root is always taken initially, and ties keep the earlier root. With no
			// roots the result is -1.
			if( closestNode < 0 || minDist > dist ) {
				minDist = dist;
				closestNode = _rootNodes[i];
			}
		}
		return closestNode;
	}


	/// <summary>
	/// Sees if a passenger move tree is either completely free already or at least has one free node somewhere in the tree.
	/// </summary>
	/// <returns><c>true</c> if at least one free node exists; otherwise, <c>false</c>.</returns>
	/// <param name="root">Root to traverse.</param>
	public bool rootHasFreeNode( int root ) {
		// Only the root's descendants are checked, not the root itself.
		return nodeHasFreeChild( root );
	}


	/// <summary>
	/// Sees if one of a passenger move tree node's children has a free node somewhere in the below tree.
	/// </summary>
	/// <returns><c>true</c> if at least one free node exists in this node's subtree; otherwise, <c>false</c>.</returns>
	/// <param name="node">Node to traverse.</param>
	private bool nodeHasFreeChild( int node ) {
		PassengerNode pn = _passengerNodes[node];
		if( pn == null ) return false;
		foreach( int ch in pn.children ) {
			if( isFreeNode( ch ) || nodeHasFreeChild( ch ) ) return true;
		}
		return false;
	}


	/// <summary>
	/// Looks for a free non-wheel chair leaf node, then for a free inner node via depth first search. Returns the wheel chair node if nothing else is free.
	/// </summary>
	/// <returns>The free child node or -1 if none exists.</returns>
	private int findRandomTravelingNode( int root ) {
		List<int> leaves = _leafNodes[root];
		int node = -1;
		
		// fast find the first 3 free nodes (likely the nearest ones)
		int tryCount;
		// Three random leaf picks come first. The wheelchair node is never handed out by any
		// search before the last resort below.
		for( tryCount = 0; tryCount < 3; ++tryCount ) {
			node = leaves[UnityEngine.Random.Range( 0, leaves.Count )];
			if( isFreeNonWheelChairNode( node ) ) {
				return node;
			}
		}

		// the first few isnt working. Just pick the first one that is free
		int start = node;
		// The scan wraps around the leaf list, so every leaf is checked exactly once.
		for( int i = 0; i < leaves.Count; ++i ) {
			node = leaves[( start + i ) % leaves.Count];
			if( isFreeNonWheelChairNode( node ) ) {
				return node;
			}
		}

		// No free leaf found. Now we need to find a parent to any leaf node. Do a DFS for:
		//   1) free node
		//   2) of whom no child node is free
		_dfsStack.Clear();
		// The search only descends through free nodes. It returns a free node none of whose
		// children is free, so passengers fill a tree from the leaves inward.
		_dfsStack.Push( root );
		while( _dfsStack.Count > 0 ) {
			node = _dfsStack.Pop();
			if( !isFreeNonWheelChairNode( node ) ) continue;

			// see if all children are unoccuapied
			bool allChildrenFree = true;
			for( int i = 0; i < _passengerNodes[node].children.Count; ++i ) {
				int child = _passengerNodes[node].children[i];
				// A free child clears the flag, so the flag stays true only for a leaf or when
				// every child is occupied.
				if( isFreeNode( child ) ) {
					allChildrenFree = false;
					_dfsStack.Push( child );
				}
			}

			// if the selected one was a leaf node, we won't find any children here anyways
			if( allChildrenFree ) return node;
		}

		// if we are running out of nodes in every passenger tree we insert the wheel chair node into the travelling node list.
		// as the wheel chair node is a node with no leaf attached, this won't erase whole passenger move trees, but allows for
		// more passengers to be placed in the bus
		if( isWheelChairNodeFree() ) {
			// The wheelchair node is used only when the leaf scan and the tree search above found
			// nothing.
			return getWheelChairNode();
		}

		Debug.Log(name + ": Entire passenger move tree does not contain a single free travel position anymore!", gameObject);
		return -1;
	}



	/// <summary>
	/// Adds a new passenger to the bus. Assigns the passenger a seat and adds the passenger behavior to it.
	/// </summary>
	/// <param name="c">Character to add to the bus.</param>
	/// <param name="busDoor">Bus door index the passenger got in from.</param>
	public void addPassenger( Character c, int busDoor ){
		if( c == null ) return;
		if( _passengers.ContainsKey( c ) ) return;
		if( isFull() ) return;
		
		PassengerInfo info = new PassengerInfo();
		// The passenger starts at the root of its door's tree, and its seat is searched only
		// within that tree.
		info.currNextNode = getRootNodeFromDoor( busDoor );
		if( c is WheelChairNPC ) {
			info.seatNode = getWheelChairNode();
		} else {
			info.seatNode = findRandomTravelingNode( info.currNextNode );
		}

		info.leaving = false;
		// Without a seat the passenger is not added and gets no behavior.
		if( info.seatNode < 0 ) {
			Debug.LogWarning( name + ": No free spot in the bus could be found for root: " + info.currNextNode, gameObject );
			return;
		}
		// The node is claimed at once, so later seat searches skip it. removePassenger releases it
		// only on removal, not when the passenger starts leaving.
		_passengerNodes[info.seatNode].assignedPassenger = c;
		info.targetNode = info.seatNode; // move out towards the root when leaving and the root will be set later

		_passengers[c] = info;

		c.addBehavior( _passengerAI );
	}


	/// <summary>
	/// Forces the given passenger to get out and walk towards the bus door.
	/// </summary>
	/// <param name="pax">Pax.</param>
	public void forcePassengerToGetOut( Character pax ) {
		if( pax == null ) return;
		PassengerInfo info;
		if( _passengers.TryGetValue( pax, out info ) ) {
			makePassengerLeave( info );
		}
	}


	/// <summary>
	/// Force a passenger to move away from the given assigned node indirectly.
	/// </summary>
	/// <param name="info">Info.</param>
	private void makePassengerLeave( PassengerInfo info ) {
		if( info == null ) return;
		if( !info.leaving ) {
			// A passenger leaves toward the root of the tree it currently stands in. A second call
			// keeps the first target.
			info.targetNode = _passengerNodes[info.currNextNode].root; // the closest root is the door we will take to leave
			info.leaving = true;
		}
	}


	/// <summary>
	/// exclusively for tutorial - manually sets a seat for the player
	/// </summary>
	/// <param name="node">passenger node</param>
	/// <param name="c">character</param> 
	public void setNodeOccupiedManually(int node, Character c)
	{
		if( node >= 0 && node < _passengerNodes.Count && _passengerNodes[node] != null )
		{
			if( _passengerNodes[node].assignedPassenger != null )
			{
				Debug.LogError( "Passenger node " + node + " already has a passenger assigned!", gameObject );
				return;
			}

			// The character is not entered in _passengers, so it gets no passenger behavior and no
			// passenger count.
			_passengerNodes[node].assignedPassenger = c;
		}
		else
		{
			Debug.LogWarning( "Passenger node " + node + " not found!", gameObject );
		}
	}

	/// <summary>
	/// Removes a passenger from the bus and removes the passenger behavior from it.
	/// </summary>
	/// <param name="c">Character to remove.</param>
	public void removePassenger( Character c ) {
		if( c == null ) return;
		if( !_passengers.ContainsKey( c ) ) {
			Debug.LogWarning( name + ": Trying to unboard a passenger that never boarded!", gameObject );
			return;
		}
		PassengerInfo info = _passengers[c];
		// Only a seat still owned by this passenger is released.
		if( _passengerNodes[info.seatNode].assignedPassenger != c ) {
			Debug.LogWarning( "A passenger left a seat that was occupied by someone else...??" );
		} else {
			_passengerNodes[info.seatNode].assignedPassenger = null;
		}
		_passengers.Remove( c );
		c.removeBehavior( _passengerAI );

		Messenger<GameObject>.Invoke( MsgEvent.onPassengerBusUnboarding, gameObject, c.gameObject );
	}


	private bool trySettingCashierPassanger( CharacterNPC c ) {
		if( isCashierOutOfOrder() ) return false;

		if( isCashierBusy() ) {
			Debug.LogWarning( "The cashier is still busy, cannot handle another cashier passenger! This should not happen." );
			return false;
		}

		// Drunk passengers skip the director's approval. With no director, every request is
		// granted.
		if( ( ! ( c is DrunkCharacterNPC ) ) && _aiDirector && !_aiDirector.grantCashierRequest() )
			return false;

		_cashierPassenger = c;
		c.addBehavior( _passengerCashierAI );
		return true;
	}



}
