/*
 * Coordinates one bus route's difficulty: it finds the traffic, passenger, in-bus event and NPC
 * dialogue directors among its children and holds the tuning values that passenger and cashier
 * logic read. initNewRoute resets those values to their defaults, may activate one special event
 * that changes them, and then sets how many passengers wait at each stop. grantCashierRequest
 * rations ticket requests with a per-stop and a per-drive budget. The per-stop budget is renewed
 * whenever the bus opens its doors at a new stop, and the per-drive budget is renewed on the next
 * route. enableDirectors switches the whole group on or off, and switching it off also ends any
 * active event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Implements the Friend interface of the UISoundController friend singleton so that
/// causeSpecialEvent can pass itself to instance(this) when it plays the notification sound.
/// </summary>
public class AIDirector : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<UISoundController>.Friend
{
	/// <summary>
	/// These defaults are copied into the working tactic fields by resetParametersToDefault at the
	/// start of every route, and a holiday event then scales those copies.
	/// </summary>
	[SerializeField]
	private float defaultAvgMinPassengersPerStop = 2.5f;
	[Tooltip( "The probability that a passenger boarding the bus through the front door will require a ticket." )]
	[SerializeField]
	private float defaultCashierProbability = 0.75f;
	[SerializeField]
	private int defaultMaxCashierRequestsPerStop = 3;
	[SerializeField]
	private int defaultMaxCashierRequestsPerDrive = 20;

    /// <summary>
    /// causeSpecialEvent compares this against Random.value once per route, so 0.3 gives a rolled
    /// event on about three routes in ten. setSpecialEventProbability can overwrite it at runtime.
    /// </summary>
    [SerializeField, Tooltip("The probability that any SpecialEvent will be active during a tick")]
    private float probabilityForSpecialEvents = 0.3f;

	//Tactic parameters
	
	private float _avgMinPassengersPerStop; //mean number of passengers that board a bus at a stop
	/// <summary>
	/// Working copies of the defaults, which a special event may change for the current route only.
	/// </summary>
	private float _cashierProbability;
	private int _maxCashierRequestsPerStop;
	/// <summary>
	/// Requests granted since the doors last opened at a new stop. onBusArrivedAtStop sets it back
	/// to zero.
	/// </summary>
	private int _cashierReqThisStopCount;
	private int _maxCashierRequestsPerDrive;
	/// <summary>
	/// Requests granted on the whole route. Only resetParametersToDefault sets it back to zero.
	/// </summary>
	private int _cashierReqThisDriveCount;

	//data structs
	private TrafficDirector _trafficDirector;
	private PassengerDirector _passengerDirector;
	private InBusEventDirector _inBusEventDirector;
	private NPCDialogueDirector _npcDialogueDirector;

	private List<SpecialEventBase> _specialEventHandlers;
	private SpecialEventBase _activeSpecialEvent;
	private SpecialEventBase _cheatScheduledSpecialEvent; // assigned by cheat code only
    /// <summary>
    /// Kept so that enableDirectors(false) can close the event's dialog together with the event.
    /// </summary>
    private DialogueManager.DialogueReference _specialEventDialog;

    public TrafficDirector getTrafficDirector()
    {
        return _trafficDirector;
    }

    public PassengerDirector getPassengerDirector()
    {
        return _passengerDirector;
    }

    public InBusEventDirector getInBusEventDirector()
    {
        return _inBusEventDirector;
    }

    public NPCDialogueDirector getNPCDialogueDirector()
    {
        return _npcDialogueDirector;
    }

    public IList<SpecialEventBase> getAllSpecialEvents()
    {
        // Returns a read-only view of the live list, so callers cannot add or remove handlers.
        return _specialEventHandlers.AsReadOnly();
    }

    public SpecialEventBase getActiveSpecialEvent()
    {
        return _activeSpecialEvent;
    }

    public void setSpecialEventProbability(float prob)
    {
        probabilityForSpecialEvents = prob;
    }

	/// <summary>
	/// Once either counter reaches its limit, the matching factor becomes zero and the probability
	/// drops to zero, so the budget cannot be exceeded. A granted request counts against both
	/// budgets.
	/// </summary>
	public bool grantCashierRequest()
	{
		if( _cashierReqThisStopCount > _maxCashierRequestsPerStop ||
			_cashierReqThisDriveCount > _maxCashierRequestsPerDrive )
		{
			return false;
		}

		// The base probability is scaled by the share left of each budget. For example, with
		// probability 0.75, 1 of 3 stop requests used and 5 of 20 drive requests used: (1 - 1/3) *
		// (1 - 5/20) = 0.5, so the chance is 0.375.
		float prob = Mathf.Lerp( 0.0f, _cashierProbability, 
		                         ( 1.0f - _cashierReqThisStopCount / ( float )_maxCashierRequestsPerStop ) * 
		                         ( 1.0f - _cashierReqThisDriveCount / ( float )_maxCashierRequestsPerDrive ) );

		if( UnityEngine.Random.value < prob )
		{
			_cashierReqThisStopCount++;
			_cashierReqThisDriveCount++;
			return true;
		}

		return false;
	}

    /// <summary>
    /// Toggles this component and all four child directors together. Enabling does not bring back
    /// an event that was ended earlier.
    /// </summary>
    public void enableDirectors( bool enable )
    {
        enabled = enable;
        _trafficDirector.enabled = enable;
        _passengerDirector.enabled = enable;
        _inBusEventDirector.enabled = enable;
        _npcDialogueDirector.enabled = enable;
        // Disabling ends the running event and clears it, so the next causeSpecialEvent starts
        // from nothing.
        if( !enable && _activeSpecialEvent )
        {
            _activeSpecialEvent.deactivate();
            _activeSpecialEvent = null;
            if( _specialEventDialog != null )
            {
                _specialEventDialog.requestClose();
                _specialEventDialog = null;
            }
        }
    }
    
    /// <summary>
    /// The scheduled event wins over the random roll on the next initNewRoute and is consumed there
    /// once.
    /// </summary>
    public void cheatScheduleEvent( SpecialEventBase evt )
    {
        _cheatScheduledSpecialEvent = evt;
    }

    public SpecialEventBase cheatGetScheduledEvent()
    {
        return _cheatScheduledSpecialEvent;
    }

	protected override void onAwake()
	{
		base.onAwake();

        // The directors are looked up once, in children, and must exist: later calls use them
        // without null checks.
        _trafficDirector = GetComponentInChildren<TrafficDirector>();
        _passengerDirector = GetComponentInChildren<PassengerDirector>();
        _inBusEventDirector = GetComponentInChildren<InBusEventDirector>();
        _npcDialogueDirector = GetComponentInChildren<NPCDialogueDirector>();
        _specialEventHandlers = new List<SpecialEventBase>( GetComponentsInChildren<SpecialEventBase>() );

		// Every door opening at a new stop renews the per-stop cashier budget. The listener is
		// removed in onDestroy.
		Messenger<GameObject>.AddGlobalListener( MsgEvent.onBusOpenedDoorAtNewStop, onBusArrivedAtStop );
	}

	protected override void onDestroy()
	{
		Messenger<GameObject>.RemoveGlobalListener( MsgEvent.onBusOpenedDoorAtNewStop, onBusArrivedAtStop );
		
		base.onDestroy();
	}

	/// <summary>
	/// Also resets the drive and stop counters and the traffic and passenger directors, so no event
	/// effect carries over from the previous route.
	/// </summary>
	private void resetParametersToDefault()
	{
		_avgMinPassengersPerStop = defaultAvgMinPassengersPerStop;
		_cashierProbability = defaultCashierProbability;
		_maxCashierRequestsPerStop = defaultMaxCashierRequestsPerStop;
		_maxCashierRequestsPerDrive = defaultMaxCashierRequestsPerDrive;

		_cashierReqThisDriveCount = 0;
		_cashierReqThisStopCount = 0;
        _trafficDirector.resetParametersToDefault();
        _passengerDirector.resetParametersToDefault();
    }

	/// <summary>
	/// Parameters must be reset before causeSpecialEvent, because events scale the freshly reset
	/// values. In the other order, multipliers would stack from one route to the next.
	/// </summary>
	public void initNewRoute( BusRouteRuntime route )
	{
		resetParametersToDefault();

        // Operator has a probability for encountering one of the special events during his career
		causeSpecialEvent();
        
		//initialize the amount of people waiting at each stop in the route (increasing toward the last stop)
		for( int i = 0; i < route.getStopCount() - 1; ++i )
		{
			// t falls from 1 at the first stop to 0 at the second-to-last stop, so the weight
			// falls from 2.0 to 0.75. With 5 stops, i runs from 0 to 3 over 3: i=0 gives 2.0 and
			// i=3 gives 0.75. With an average of 2.5 and a random factor of 1.0, stop 0 gets a
			// minimum of 5.
			float t = 1.0f - Mathf.Clamp01( i / ( route.getStopCount() - 2.0f ) );
			int minCount = Mathf.RoundToInt( _avgMinPassengersPerStop *
			                                 UnityEngine.Random.Range( 0.75f, 2.0f ) *
			                                 Mathf.Lerp( 0.75f, 2.0f, t ) );
			// The final stop is left out of the loop. Every other stop allows up to five
			// passengers above its minimum.
			route.getStop( i ).busstop.setMinMaxPassenger( minCount, minCount+5 );
		}
	}

	private void onBusArrivedAtStop( GameObject obj )
	{
		// Runs on every door opening at a new stop, giving each stop a fresh per-stop cashier
		// budget.
		_cashierReqThisStopCount = 0;
	}

	/// <summary>
	/// Picks at most one event per route and applies its parameter changes before activating it.
	/// The dialog and sound follow only if activate reports success.
	/// </summary>
	private void causeSpecialEvent()
	{
        // In the tutorial no event is chosen and _activeSpecialEvent is left as it is.
        if( Registry.Tutorial.doingTutorial )
        {
            return;
        }

		//roll for special event type:	
		_activeSpecialEvent = null;
        // A cheat-scheduled event skips the probability roll and is cleared, so it applies to one
        // route only.
        if( _cheatScheduledSpecialEvent )
        {
            _activeSpecialEvent = _cheatScheduledSpecialEvent;
            _cheatScheduledSpecialEvent = null;
        }
        else if( UnityEngine.Random.value < probabilityForSpecialEvents )
		{
            // WeightedSet.selectRandom picks among all child handlers by their weights. An empty
            // list, or a null entry, leads to the error log below.
            _activeSpecialEvent = ( SpecialEventBase )WeightedSet.selectRandom(_specialEventHandlers.ConvertAll( x => ( WeightedSet.IBaseType )x ));
        }
        else
        {
            return;
        }

		//apply the event effects
        if( _activeSpecialEvent == null )
        {
            UnityEngine.Debug.LogError( "List of special event handlers was empty or contained a null element!" );
            return;
        }
        else if( _activeSpecialEvent is SpecialEventHeavyTraffic )
		{
            // Caps the vehicle count, scales the current spawn interval by the event factor, sets
            // the accident timing and probability, and raises the passenger limit per district.
            SpecialEventHeavyTraffic heavyTrafficEvent = ( SpecialEventHeavyTraffic )_activeSpecialEvent;
            _trafficDirector.maxTotalVehicleCount = heavyTrafficEvent.maxTotalVehicleCount;
            _trafficDirector.spawnInterval *= heavyTrafficEvent.spawnIntervalFactor;
            _trafficDirector.minTimeBetweenSpawnedAccidents = heavyTrafficEvent.minTimeBetweenAccidents;
            _trafficDirector.setAccidentProbability( heavyTrafficEvent.accidentProbability );
            _passengerDirector.setMaxPassengerFactorPerDistrict( heavyTrafficEvent.maxPassengerMultiplierPerDistrict );
		}
        else if( _activeSpecialEvent is SpecialEventHoliday )
        {
	        SpecialEventHoliday holidayEvent = ( SpecialEventHoliday )_activeSpecialEvent;
	        // Scales the reset defaults. For example, a factor of 2 turns an average of 2.5 into
	        // 5, and a count factor of 2 turns the 3-per-stop and 20-per-drive limits into 6 and
	        // 40.
	        _avgMinPassengersPerStop = defaultAvgMinPassengersPerStop * holidayEvent.minAvgPassengersAtStopFactor;
	        _cashierProbability = holidayEvent.cashierProbabilityOverride;
	        _maxCashierRequestsPerDrive = Mathf.RoundToInt( _maxCashierRequestsPerDrive * holidayEvent.cashierRequestsCountFactor );
	        _maxCashierRequestsPerStop = Mathf.RoundToInt( _maxCashierRequestsPerStop * holidayEvent.cashierRequestsCountFactor );
        }

        // Keeping the dialog reference lets the event and its dialog be closed together later.
        if( _activeSpecialEvent.activate( this ) )
        {
            _specialEventDialog = GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue( null, GeneralDialogue.DialogueMode.Ok, _activeSpecialEvent.getDialogTitle(), _activeSpecialEvent.getDialogText(), null, 600 );
            GARRETRAFriendSingleton<UISoundController>.instance( this ).play( UISoundEvent.onNotification );
        }
	}
}
