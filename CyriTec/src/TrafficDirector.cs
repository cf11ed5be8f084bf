using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using GARRETRA;

public class TrafficDirector : BaseDirector
{
	#region properties

	public List<VehicleTypeInfo> vehiclePool = new List<VehicleTypeInfo>();

	public int maxTotalVehicleCount = 30;
	public int initialSpawnCount = 8;
	public float spawnInterval = 5.0f; //time between vehicle spawns
	public float spawnIntervalVariance = 0.3f; //+/-interval*variance
	public float playerProximityRadius = 300f; //don't spawn vehicles out of this radius

	/// <summary>
	/// With defaults and a 300 m radius these are 30, 90 and 225 m.
	/// </summary>
	[Tooltip("Vehicles are never spawned closer than x*playerProximityRadius, and never in sight when closer than y*playerProximityRadius.")]
	public Vector3 closeMidFarDistanceFactors = new Vector3(0.1f, 0.3f, 0.75f);

	#endregion properties

	protected override void onAwake()
	{
		_aiDirector = GetComponentInParent<AIDirector>();
		// Cached once. Weight changes to vehiclePool after Awake do not reach getRandomVehicle's
		// sum.
		_totalWeightSum = WeightedSet.getTotalWeight( vehiclePool.ConvertAll( x => (WeightedSet.IBaseType)x ) );

		//We want all VehicleDespawner objects in the scene
		foreach( VehicleDespawner despawner in FindObjectsOfType<VehicleDespawner>() )
		{
			if( despawner == null ) continue;
			RigidbodyFinder finder = despawner.GetComponent<RigidbodyFinder>();
			if( finder != null )
				_despawner.Add( finder );
		}

		//Clear out empty listings for destroyed special traffic jams.
		spawnedAccidentPrefabs.RemoveAll( x => x == null );

		//Clear out empty listings for destroyed vehicle emergency NPCs.
		_emergencyVehiclePool.RemoveAll( x => x == null );

		_carBlockingStopAI = new VehicleBlockingStopAI();

		//Subscribe to vehicle change event, which includes spawning and despawning
		Messenger<GameObject>.AddAnonymousListener( MsgEvent.onPlayerVehicleChanged, onPlayerVehicleChanged );

		// Inspector values captured here are what resetParametersToDefault restores.
		_defaultMaxTotalVehicleCount = maxTotalVehicleCount;
		_defaultSpawnInterval = spawnInterval;
		_defaultPlayerProximityRadius = playerProximityRadius;
		_defaultMinTimeBetweenSpawnedAccidents = minTimeBetweenSpawnedAccidents;
		_defaultSpawnedAccidentsProbability = spawnedAccidentProbability;
	}

	protected override void onStart()
	{
		base.onStart();

		_passengerDirector = _aiDirector.getPassengerDirector();
	}
	protected override void onEnable()
	{
		// Adding minTimeBetweenSpawnedAccidents to float.MinValue still falls below Time.time, so
		// the accident gate is open right after enabling.
		_lastAccidentSpawnTime = float.MinValue;

		_vehicleNearbyRangeSq = HelperFunctions.squared( Config.data.vehicleNearbyRange );
		StartCoroutine( despawnProcess() );
		InvokeRepeating( updateNearbyVehicles, 0.1f );
		InvokeRepeating( slowUpdate, 1.0f );

		startProcess();
	}
	protected override void onDisable()
	{
		despawnAllVehicles();
		despawnAccident();
	}
	protected override void onDestroy()
	{
		//Unsubscribe
		Messenger<GameObject>.RemoveAnonymousListener( MsgEvent.onPlayerVehicleChanged, onPlayerVehicleChanged );
		base.onDestroy();
	}

	#region other vehicles

	public int getVehicleCount()
	{
		return _vehicles.Count;
	}

	public void resetParametersToDefault()
	{
		maxTotalVehicleCount = _defaultMaxTotalVehicleCount;
		spawnInterval = _defaultSpawnInterval;
		playerProximityRadius = _defaultPlayerProximityRadius;

		minTimeBetweenSpawnedAccidents = _defaultMinTimeBetweenSpawnedAccidents;
		spawnedAccidentProbability = _defaultSpawnedAccidentsProbability;
		currMaxSpeedFactor = 1.0f;
	}


	static Behavior _basicVehicleBehavior = new VehicleIdleAI();
	static Behavior _emergencyVehicleBehavior = new EmergencyVehicleAI();
	private float _vehicleNearbyRangeSq = -1f;

	public float currMaxSpeedFactor = 1.0f; //slows down all basic vehicles (for example when the player is driving in a specific vehicle)

	[SerializeField] private List<SmartTrafficJam> spawnedAccidentPrefabs = new List<SmartTrafficJam>();
	private List<CharacterNPC> _accidentCharacters = new List<CharacterNPC>();
	public float minTimeBetweenSpawnedAccidents = 250.0f;
	[SerializeField] private float spawnedAccidentProbability = 0.005f; //the probability of an accident spawning per second.
	[SerializeField] private float _minDistForAccidentSpawnDespawn = 150f;
	private float _lastAccidentSpawnTime = -float.MaxValue;

	[Tooltip( "The pool of emergency vehicles." )]
	[SerializeField]
	private List<VehicleEmergencyNPC> _emergencyVehiclePool = new List<VehicleEmergencyNPC>();		//The list of all emergency vehicles, used for selecting a random one.
	[SerializeField]
	private float _minTimeBetweenEmergencyVehicles = 120.0f;											//The amount of time between emergency vehicle spawn events.
	private float _lastEmergencyVehicleSpawn = -1.0f;												//The last time an emergency vehicle spawn event occured.
	[SerializeField, Tooltip("The probability that an emergency vehicle is spawned (per second).")]
	private float _emergencyVehicleProbability = 0.01f;
	[Tooltip("The probability that a car blocks the next busstop the player will arrive at.")]
	[SerializeField] private float _carBlocksBusstopProbability = 0.05f;

	private List<VehicleNPC> _vehicles = new List<VehicleNPC>();
	private List<RigidbodyFinder> _despawner = new List<RigidbodyFinder>();

	private int _defaultMaxTotalVehicleCount;
	private float _defaultSpawnInterval;
	private float _defaultPlayerProximityRadius;

	private SmartTrafficJam _accidentInstance;

	private float _defaultMinTimeBetweenSpawnedAccidents;
	private float _defaultSpawnedAccidentsProbability;

	private VehicleNPC _activeEmergencyVehicle;

	private Vehicle _carBlockingBusstop;
	private VehicleBlockingStopAI _carBlockingStopAI;

	private AIDirector _aiDirector;
	private PassengerDirector _passengerDirector;

	private float _totalWeightSum;

	public void setEmergencyVehicleProbability( float prob )
	{
		_emergencyVehicleProbability = prob;
	}

	public void setAccidentProbability( float prob )
	{
		spawnedAccidentProbability = prob;
	}

	void updateNearbyVehicles()
	{
		// Each pair is visited once (j > i), and both vehicles are linked or unlinked together.
		// Null entries are removed with the index stepped back.
		for( int i = 0; i < _vehicles.Count; i++ )
		{
			VehicleNPC basicVehicle = _vehicles[i];
			if( basicVehicle == null )
			{
				_vehicles.RemoveAt( i-- );
				continue;
			}

			Vector3 pos = basicVehicle.getPosition();
			for( int j = i + 1; j < _vehicles.Count; j++ )
			{
				VehicleNPC other = _vehicles[j];
				if( other == null )
				{
					_vehicles.RemoveAt( j-- );
					continue;
				}

				Vector3 delta = other.getPosition() - pos;
				float distSq = delta.sqrMagnitude;
				if( distSq < _vehicleNearbyRangeSq )
				{
					basicVehicle.addNearbyVehicle( other );
					other.addNearbyVehicle( basicVehicle );
				}
				else if( distSq > _vehicleNearbyRangeSq * 1.1f ) //10% margin prevents array removal adding again
				{
					basicVehicle.removeNearbyVehicle( other );
					other.removeNearbyVehicle( basicVehicle );
				}
			}

			//Find busses in range for all basic vehicles
			var allBusses = Bus.getAllBusses();
			for( int y = 0; y < allBusses.Count; y++ )
			{
				var bus = allBusses[y];
				if( bus == null ) continue;

				float distSq = (bus.getPosition() - pos).sqrMagnitude;
				if( distSq < _vehicleNearbyRangeSq )
					basicVehicle.addNearbyVehicle( bus );
				else if( distSq > _vehicleNearbyRangeSq * 1.1f ) //10% margin prevents array removal adding again
					basicVehicle.removeNearbyVehicle( bus );
			}
		}
	}

	private void slowUpdate()
	{
		//Find all destroyed vehicles
		for( int i = 0; i < _vehicles.Count; i++ )
		{
			if( _vehicles[i] == null )
			{
				_vehicles.RemoveAt( i );
				i--;
			}
		}

		if( Registry.Tutorial.doingTutorial ) return;

		if( ( _lastEmergencyVehicleSpawn + _minTimeBetweenEmergencyVehicles ) < Time.time )	//Make sure that a certain amount of time has passed since the last emergency vehicle spawn.
		{
			// Returning here also leaves handleSpawnedAccident out of this tick. Because
			// slowUpdate runs every second, the value is a per-second chance.
			if( UnityEngine.Random.value > _emergencyVehicleProbability ) return;

			//Spawn a new emergency vehicle?
			if( _activeEmergencyVehicle != null && _activeEmergencyVehicle.isActiveAndEnabled ) return;
			
			spawnEmergencyVehicle();
		}

		handleSpawnedAccident();
	}

	[ContextMenu("Spawn Emergency Vehicle")]
	void spawnEmergencyVehicle()
	{
		if( _activeEmergencyVehicle != null && _activeEmergencyVehicle.isActiveAndEnabled )
		{
			Debug.LogWarning("Emergency Vehicle already spawned, despawning it!", _activeEmergencyVehicle);
			despawnVehicle(_activeEmergencyVehicle, true);
		}

		_lastEmergencyVehicleSpawn = Time.time;

		if( _emergencyVehiclePool.Count == 0 )
		{
			Debug.Log("No Emergency Vehicle in pool!", this);
			return;
		}
		
		//Select a random emergency vehicle from the pool
		var emergencyVehicle = HelperFunctions.getRandom(_emergencyVehiclePool, false);

		_activeEmergencyVehicle = spawnVehicle(emergencyVehicle, getRandomSpawnNode());
	}

	[ContextMenu("Spawn Accident")]
	void handleSpawnedAccident()
	{
		//Special event checks.
		var activeSpecEvent = _aiDirector.getActiveSpecialEvent();

		// No accidents during construction special events.
		if(activeSpecEvent is SpecialEventConstructions) return;

		if( ( _lastAccidentSpawnTime + minTimeBetweenSpawnedAccidents ) < Time.time )	//Make sure that a certain amount of time has passed since the last accident spawn.
		{
			//Despawn accident if player is far
			if( _accidentInstance )
			{
				// Compares squared distances. An existing accident is removed only once the player
				// is more than 150 m away.
				if( ( _accidentInstance.transform.position - Registry.player.getPosition() ).sqrMagnitude > _minDistForAccidentSpawnDespawn * _minDistForAccidentSpawnDespawn )
				{
					despawnAccident();
				}
			}

			if( _accidentInstance == null && UnityEngine.Random.value < spawnedAccidentProbability )
			{
				// At most one search coroutine runs; a new roll stops any earlier one.
				if( _spawnAccident != null ) StopCoroutine( _spawnAccident );
				_spawnAccident = spawnAccident();
				StartCoroutine( _spawnAccident );
			}
		}
	}
	/// <summary>
	/// Retries until a jam spot is found or the route state ends the search, then places bystanders
	/// at the prefab's NPC markers.
	/// </summary>
	private IEnumerator spawnAccident()
	{
		bool first = true;
		while( true )
		{
			// The first attempt runs immediately; later retries wait 0.5 s.
			if( !first ) yield return new WaitForSeconds( 0.5f );
			first = false;

			Vector3? jamPos = null;
			Quaternion jamRot = Vector.IdentityQuat;
			Street jamStreet = null;

			BusRouteRuntime route = Registry.Session.activeRoute;
			if( route == null || Registry.Session.routeCompleted ) yield break;

			if( !route.isNextStopAvailable() ) yield break; //only spawns accidents when arrived or en-route to a stop

			// Directly after arrival this is the idle stop. En route it is the last stop passed.
			int currIndex = route.getNextStopIndex() - 1; //directly after arrival, this is the index of the current idle stop. en route, this is the index of the last crossed stop.
			if( currIndex < 0 || currIndex >= route.getStopCount() ) yield break;

			// This is stamped on every attempt, before the bus checks. Each 0.5 s retry resets it,
			// so the minTimeBetweenSpawnedAccidents gate counts from the latest attempt, not from
			// a successful spawn.
			_lastAccidentSpawnTime = Time.time;

			Bus bus = Registry.player.getDrivenVehicle() as Bus;
			if( bus == null ) continue;

			Street onStreet = !bus.isOffRoad() ? bus.getOnStreet() : null;
			if( onStreet == null ) continue;

			float onStreetFwdFactor = bus.getOnStreetForwardFactor();
			Vector3 pos = bus.getPosition();

			var currStop = route.getStop( currIndex );
			if( currStop == null ) continue;

			var path = currStop.pathToNext;
			if( path == null ) continue;

			// FindIndex gives -1 when the bus's street, in the same driving direction, is not on
			// the path, so the search then starts at index 0. Otherwise it starts at the street
			// after the bus's.
			int startStreet = path.FindIndex( x => x.street == onStreet && ( x.forwardFactor * onStreetFwdFactor ) > 0.0f ) + 1;
			// Lerp clamps its factor: an empty path never skips, 10 streets skip 20%, and 25 or
			// more skip 50%.
			float streetSkipProbability = Mathf.Lerp( 0.0f, 0.5f, path.Count / 25.0f );

			// Stops one short so the last path entry, next to the stop, is never used.
			for( int i = startStreet; i < path.Count - 1; i++ ) //'-1' -> we don't want to spawn right at a stop
			{
				if( UnityEngine.Random.value < streetSkipProbability ) continue;

				// Spreads the street scan over frames, one street per frame.
				yield return null;

				var node = path[i];
				if( node == null ) continue;

				if( node.street == onStreet ) continue; //too close - skip street. Initial search should have already found a valid starting point

				if( node.street.isOneWay() ) continue; //one-way roads would expose accidents to other drivers

				float streetLen = node.street.getLength();
				float dStart = node.forwardFactor > 0 ? 0 : streetLen;
				float straight = 50.0f * node.forwardFactor; //length of straight segment in which there are no curves or intersections (approx)
				float step = 10.0f * node.forwardFactor;

				dStart += UnityEngine.Random.value * step; //introduce some variability in where segments are tested.
				// The sign of d's direction follows forwardFactor. Example with a 120 m street:
				// forward runs from d in [0,10) while d+50 < 120; backward starts at d in
				// (110,120] and runs while d-50 > 0. The window [d, d+straight] always stays on
				// the street.
				for( float d = dStart; d + straight > 0 && d + straight < streetLen; d += step * UnityEngine.Random.value ) //note d's sign is iteration direction (not 'fwd factor of street node')
				{
					if( UnityEngine.Random.value < 0.2f ) continue; //introduce some more variability

					var tan0 = Vector3.zero;
					Vector3 pos0 = node.street.sampleLanePosition( d, node.street.getRightMostLane( node.forwardFactor ), out tan0 );
					tan0 *= node.forwardFactor; //flip according to iteration direction

					var tan1 = Vector3.zero;
					Vector3 pos1 = node.street.sampleLanePosition( d + straight, node.street.getRightMostLane( node.forwardFactor ), out tan1 );
					tan1 *= node.forwardFactor; //flip according to iteration direction

					// Both ends must be at least _minDistForAccidentSpawnDespawn (150 m by
					// default) from the bus.
					if( (pos0 - pos).sqrMagnitude < _minDistForAccidentSpawnDespawn * _minDistForAccidentSpawnDespawn )
						continue; //too close to player

					if( ( pos1 - pos ).sqrMagnitude < _minDistForAccidentSpawnDespawn * _minDistForAccidentSpawnDespawn )
						continue; //too close to player
	
					//The street curvature will exclude intersections and parts with high curvature
					if( Vector3.Dot( tan0, tan1 ) < 0.98f ) continue;

					var tan01 = ( pos1 - pos0 ).normalized;
					if( Vector3.Dot( tan0, tan01 ) < 0.98f ) continue;
					if( Vector3.Dot( tan1, tan01 ) < 0.98f ) continue;

					//success!
					jamPos = pos1;
					jamRot = Quaternion.LookRotation( tan01 );
					jamStreet = node.street;
					break;
				}

				if( jamPos.HasValue ) break;
			}

			//spawn
			if( jamPos.HasValue )
			{
				_accidentInstance = null;
				SmartTrafficJam prefab = HelperFunctions.getRandom( spawnedAccidentPrefabs, false );
				var go = ObjectPoolController.Instantiate( prefab.gameObject, jamPos.Value, jamRot );
				if( go )
				{
					_accidentInstance = go.GetComponent<SmartTrafficJam>();
					if( _accidentInstance == null )
					{
						Debug.LogError( "Spawned traffic accident has no SmartTrafficJam component!", go );
						ObjectPoolController.Destroy( go );
					}
					else
					{
						_accidentInstance.trafficDirector = this;
						_accidentInstance.onStreet = jamStreet;
					}
				}
				else
					Debug.LogError( "Error spawning traffic accident." );

				break; //done.
			}
		}



		//When done: spawn characters waiting around the traffic jam
		if( _accidentInstance != null )
			if( _accidentInstance.getNpcPositionsParent() )
			{
				foreach( Transform pos in _accidentInstance.getNpcPositionsParent() )
				{
					CharacterNPC pax = _passengerDirector.spawnPassenger( pos.position, pos.forward, true, false ) as CharacterNPC;
					if( pax != null )
					{
						// Parented to the marker and frozen. Not distance-despawnable, so only
						// despawnAccident removes them.
						pax.transform.parent = pos;
						pax.setTalking( true );
						pax.setDistanceDespawnable( false );
						pax.enabled = false;

						CharMotor agent = pax.GetComponent<CharMotor>();
						if(agent != null)
						{
							agent.setEnabled(false);
						}

						_accidentCharacters.Add( pax );
					}
				}
				Debug.Break();
			}


		yield break;
	}

	private void onPlayerArrivedAtStop( GameObject busstop )
	{
		// Only one blocking car exists at a time.
		if( _carBlockingBusstop ) return; //car already spawned!
		if( UnityEngine.Random.value > _carBlocksBusstopProbability ) return; //no car will block

		var route = Registry.Session.activeRoute;
		if( route == null || Registry.Session.routeCompleted ) return;

		//find next busstop (the one the player is heading for now): that's where we block the way
		var currStop = route.getNextStop();
		if( currStop == null || currStop.busstop == null || currStop.busstop.busBayCenter == null ) return; //next busstop invalid / has no position

		//Block only unseen busstops
		if( posVisibleByViewer( currStop.busstop.busBayCenter.position, Registry.player.getPosition(), Registry.player.getHeadDirection() ) ) return;

		var randomVehiclePrefab = getRandomVehicle();
		if( randomVehiclePrefab == null ) return;

		Street street = currStop.busstop.getOnStreet();
		if( street == null ) return;

		int rightLane = street.getRightMostLane( currStop.busstop.getOnStreetForwardFactor() );

		_carBlockingBusstop = spawnVehicleInternal( randomVehiclePrefab, currStop.busstop.busBayCenter.position, currStop.busstop.busBayCenter.forward, rightLane, street.getLaneWidth() );
		if( _carBlockingBusstop )
		{
			// despawnProcess skips vehicles with this tag, so the car stays until removed some
			// other way.
			_carBlockingBusstop.tag = "VehicleAlwaysActive"; //must never despawn while blocking busstop
			// A single VehicleBlockingStopAI instance is reused for every blocking car. setBusStop
			// changes that shared object.
			_carBlockingStopAI.setBusStop( currStop.busstop ); //set busstop individually and keep the same ai component in the new car
			_carBlockingBusstop.addBehavior( _carBlockingStopAI );
		}
		else Debug.LogError("Spawning car blocking the busstop failed!");
	}

	void onPlayerVehicleChanged( GameObject vehicle )
	{
		// Moves the stop listener from the previous bus to the new one. With no SmartBus, the old
		// reference is kept.
		if( _playerBus != null )
			Messenger<GameObject>.RemoveListener( MsgEvent.onBusOpenedDoorAtNewStop, _playerBus.gameObject, onPlayerArrivedAtStop );

		if( vehicle )
			_playerBus = vehicle.GetComponent<SmartBus>();

		if( _playerBus != null )
			Messenger<GameObject>.AddListener( MsgEvent.onBusOpenedDoorAtNewStop, _playerBus.gameObject, onPlayerArrivedAtStop );
	}

	#endregion other vehicles

	#region spawning/despawning

	private IEnumerator _process;
	private SmartBus _playerBus;
	private IEnumerator _spawnAccident;

	/// <summary>
	/// Restarts spawning from scratch, including the initial batch.
	/// </summary>
	public void startProcess()
	{
		stopProcess();
		_process = spawnProcess();
		StartCoroutine( _process );
	}
	public void stopProcess()
	{
		if( _process != null )
			StopCoroutine( _process );
		_process = null;
	}

	IEnumerator spawnProcess()
	{
		//Wait for objects to initialize
		yield return null;
		
		//Maximum amount of vehicles to spawn initially
		initialSpawnCount = Mathf.Min( initialSpawnCount, maxTotalVehicleCount );

		//Initial batch of vehicles (attempts limited to 3 times the number of cars we need to spawn)
		for( int i = 0; i < initialSpawnCount * 3; i++ )
		{
			spawnVehicle( getRandomSpawnNode() );
			if( getVehicleCount() >= initialSpawnCount ) break;
		}

		//Spawn vehicles regularly around player
		while( true )
		{
			spawnVehicle( getRandomSpawnNode() );

			//wait for spawnInterval +/- spawnIntervalVariance
			yield return new WaitForSeconds( spawnInterval * (1f + UnityEngine.Random.Range( -spawnIntervalVariance, spawnIntervalVariance )) );
		}
	}

	SpawnNode getRandomSpawnNode()
	{
		var sessionManager = GARRETRASingleton<GameSessionManager>.inst;
		var playerController = sessionManager != null ? sessionManager.getIngameController() : null;
		if( !playerController || !playerController.hasPlayerCloseNodes() ) return null;

		//Select a random distance from player (not too close, larger range far away, smaller near)
		int distIndex = UnityEngine.Random.Range( 0, 3 );

		//Select random node from selected distance list
		List<SpawnNode> cache = playerController.getPlayerCloseNodes()[distIndex];
		if( cache == null || cache.Count == 0 ) return null;

		int maxIterations = cache.Count;
		// A random start plus the modulo wraps over the cache, so each node is tried at most once
		// per call.
		int offset = UnityEngine.Random.Range( 0, maxIterations );

		int iterations = 0;
		Vector3 cameraPos, cameraHeadDir;
		if( GARRETRACamera.main )
		{
			cameraPos = GARRETRACamera.main.transform.position;
			cameraHeadDir = GARRETRACamera.main.transform.forward;
		}
		else
		{
			cameraPos = Registry.player.getPosition();
			cameraHeadDir = Registry.player.getForwardDirection();
		}

		while( iterations < maxIterations )
		{
			SpawnNode pickedNode = cache[( offset + iterations++ ) % maxIterations];
			if( posVisibleByViewer( GARRETRASingleton<StreetSystem>.inst.getStreetNode( pickedNode ), cameraPos, cameraHeadDir ) == true ) continue;

			return pickedNode;
		}

		return null;
	}

	/// <summary>
	/// Returns true both for points inside the close radius, in any direction, and for points in
	/// front of the viewer inside the mid radius. With defaults these radii are 30 and 90. Points
	/// behind within 90, or anything beyond 90, count as unseen.
	/// </summary>
	public bool posVisibleByViewer( Vector3 pos, Vector3 viewerPos, Vector3 viewerHeadDir )
	{
		float closeRadius = closeMidFarDistanceFactors.x * playerProximityRadius;
		float midRadius = closeMidFarDistanceFactors.y * playerProximityRadius;

		//Ignore vehicles very close to player (always)
		float distSq = Vector3.SqrMagnitude( pos - viewerPos );
		if( distSq < closeRadius * closeRadius ) return true;

		//Ignore vehicle nodes not in sight
		if( distSq < midRadius * midRadius && ( Vector3.Dot( pos - viewerPos, viewerHeadDir ) > 0.0f ) ) return true;
		return false;
	}

	IEnumerator despawnProcess()
	{
		// Yields after every two despawners to spread the work over frames.
		int checksPerFrameLeft = 2; //despawner
		while( true )
		{
			for( int i = 0; i < _despawner.Count; i++ )
			{
				for( int k = 0; k < _despawner[i].foundRigidbodies().Count; k++ )
				{
					//Skip empty references
					if( _despawner[i].foundRigidbodies()[k] == null ) continue;
					VehicleNPC v = _despawner[i].foundRigidbodies()[k].GetComponent<VehicleNPC>();
					if( v == null ) continue;

					//Despawn all npc vehicles that passed the despawner, except for input-controlled vehicles like emergency vehicles.
					bool isInputControlled = false;
					for( int j = 0; j < v.getBehaviorCount(); j++ )
					{
						if( v.getBehavior( j ).isInputBehavior() )
						{
							isInputControlled = true;
							break;
						}
					}

					// Vehicles with an input behavior, such as emergency vehicles, are left to
					// their own logic.
					if( isInputControlled ) continue;

					despawnVehicle( v, true );
				}

				checksPerFrameLeft--;
				if( checksPerFrameLeft <= 0 ) //yield return null regularly
				{
					yield return null;
					checksPerFrameLeft = 2;
				}
			}

			Vector3 playerPos = Registry.player.getPosition();
			//Despawn if too far away (keep a bit of a distance so cars don't appear to despawn suddenly)
			//Read the despawn distance, and also keep vehicles a little longer when they're in view (but also not beyond the spawning distance)
			float despawnDistSq = HelperFunctions.squared( playerProximityRadius );
			// Four times the squared distance is twice the distance: 300 becomes 600.
			float despawnVisibleDistSq = despawnDistSq * 4;
			for( int i = 0; i < _vehicles.Count; i++ )
			{
				VehicleNPC veh = _vehicles[i];
				if( veh == null )
				{
					_vehicles.RemoveAt( i-- );
					continue;
				}

				if( veh.tag == "VehicleAlwaysActive" ) continue; //never despawn 'always active' vehicles!

				Vector3 delta = veh.getPosition() - playerPos;
				float distSqr = delta.sqrMagnitude;
				if( distSqr > despawnDistSq )
				{
					//In any case: despawn when no longer visible!
					bool vehVisible = distSqr <= despawnVisibleDistSq;

					//If visible: only despawn if not facing away from player!
					if( !vehVisible || HelperFunctions.dot( GARRETRACamera.main.transform.forward, delta ) < 0.0f )
					{
						// Passes false and removes by index here, so that i stays in step with the
						// list being iterated.
						despawnVehicle( veh, false );
						_vehicles.RemoveAt( i-- );
					}
				}
			}

			//sync with spawning later
			if( _despawner.Count <= 0 )
				yield return new WaitForSeconds( 1.0f );
		}
	}

	private VehicleNPC getRandomVehicle()
	{
		VehicleTypeInfo selectedType = WeightedSet.selectRandom(vehiclePool.ConvertAll(x => (WeightedSet.IBaseType)x), _totalWeightSum) as VehicleTypeInfo;
		if(selectedType == null)
		{
			return null;
		}
		if(selectedType.prefabs.Count <= 0)
		{
			return null;
		}
		// Within a type, each prefab is equally likely.
		return selectedType.prefabs[UnityEngine.Random.Range( 0, selectedType.prefabs.Count )];
	}

	public VehicleNPC spawnVehicle( SpawnNode node )
	{
		if( node == null ) return null;
		if( getVehicleCount() >= maxTotalVehicleCount ) return null;

		VehicleNPC randomPrefab = getRandomVehicle();
		if( randomPrefab == null ) return null;

		return spawnVehicle( randomPrefab, node );
	}

	public VehicleNPC spawnVehicle( VehicleNPC prefab, SpawnNode node )
	{
		//Error check
		if( prefab == null ) return null;
		if( node == null ) return null;

		//Get node info
		Street street = GARRETRASingleton<StreetSystem>.inst.getStreet( node.streetID );
		Vector3 start = node.getPosition();
		Vector3 direction = node.getTangent();

		//Get random side of the road (driving on right side is 80% chance)
		float fwdToPlayer = node.fwdToPlayer;
		// A magnitude below 0.5 means the node gives no direction. Mathf.Sign returns 1 for 0, so
		// a zero roll counts as forward.
		if( HelperFunctions.abs( fwdToPlayer ) < 0.5f )
		{
			fwdToPlayer = Mathf.Sign( UnityEngine.Random.Range( -1.0f, 1.0f ) ); //random

			//Slightly less likely to randomly drive towards player at some distance
			if( ( Vector3.Distance( start, Registry.player.getPosition() ) > closeMidFarDistanceFactors.z * playerProximityRadius ) && UnityEngine.Random.value < 0.8f )
				fwdToPlayer = Vector3.Dot( direction, start - Registry.player.getPosition() ) > 0.0f ? -1.0f : 1.0f; //opposite
		}

		// One-way streets override any direction chosen above.
		if( street.isOneWay() )
			fwdToPlayer = street.getOneWayForwardFactor(); //no choice

		// 80% of cars take the rightmost lane for their direction; the rest take any lane in that
		// direction.
		int assignToLane = UnityEngine.Random.value < 0.8f ? street.getRightMostLane( fwdToPlayer ) : street.getRandomLaneInDirection( fwdToPlayer );
		// Shifts the spawn point sideways onto the chosen lane, because the node position does not
		// carry one.
		start += street.calcBitangent( direction ) * street.getLaneOffset( assignToLane ); //for spawning, overwrite lane to match driving direction we selected
		Vector3 dir = direction * fwdToPlayer;

		return spawnVehicleInternal( prefab, start, dir, assignToLane, street.getLaneWidth() );
	}

	private VehicleNPC spawnVehicleInternal( VehicleNPC prefab, Vector3 pos, Vector3 forward, int assignToLane, float laneWidth )
	{
		//If spawned near a corner or something, there may be cars that we should avoid spawning in!
		Vector3 colliderOffset = forward * 2.0f; //attempt to still collide if spawning close to intersection
		// Capsule from 2 m behind to 2 m in front of pos, with a radius of half a lane. Any
		// vehicle or static collider there cancels the spawn, and nothing is counted.
		if( Physics.CheckCapsule( pos - colliderOffset, pos + colliderOffset, laneWidth * 0.5f, ( Layers.Start() ).AddVehicles().AddStatic() ) ) return null;

		//Create the object
		var go = ObjectPoolController.Instantiate( prefab.gameObject, pos, Quaternion.LookRotation( forward ) );

		//Add idle driving behavior
		VehicleNPC vehicle = go.GetComponent<VehicleNPC>();
		// These behavior instances are static and shared by all spawned vehicles. They are removed
		// again before the object goes back to the pool.
		vehicle.addBehavior( _basicVehicleBehavior );
		if(vehicle is VehicleEmergencyNPC)
		{
			vehicle.addBehavior( _emergencyVehicleBehavior );
		}

		//Set lane info to rightmost
		vehicle.setLaneIndex( assignToLane );

		//Apply speed factor (used in special events)
		vehicle.maxSpeedFactor *= currMaxSpeedFactor;

		//Add to list
		_vehicles.Add( vehicle );

		return vehicle;
	}

	public void despawnVehicle( VehicleNPC v, bool removeFromList )
	{
		if( v == null ) return;
		// Vehicles not tracked in _vehicles are ignored.
		if( !_vehicles.Contains( v ) ) return;

		v.removeBehavior( _basicVehicleBehavior );
		v.removeBehavior( _emergencyVehicleBehavior );
		if( removeFromList )
			_vehicles.Remove( v );

		ObjectPoolController.Destroy( v.gameObject );
	}

	public void despawnAllVehicles()
	{
		for( int i = 0; i < _vehicles.Count; i++ )
		{
			if( _vehicles[i] == null ) continue;
			_vehicles[i].removeBehavior( _basicVehicleBehavior );
			_vehicles[i].removeBehavior( _emergencyVehicleBehavior );
			Destroy( _vehicles[i].gameObject );
		}
		_vehicles.Clear();
	}

	private void despawnAccident()
	{
		if( _accidentInstance ) ObjectPoolController.Destroy( _accidentInstance.gameObject );
		_accidentInstance = null;

		if( _accidentCharacters != null )
		{
			foreach( CharacterNPC pax in _accidentCharacters )
			{
				if( pax ) ObjectPoolController.Destroy( pax.gameObject );
			}
			_accidentCharacters.Clear();
		}
	}

	#endregion

	#region vehicle types

	[Serializable]
	public class VehicleTypeInfo : WeightedSet.BaseType
	{
		public List<VehicleNPC> prefabs;
	}

	#endregion vehicle types
}
