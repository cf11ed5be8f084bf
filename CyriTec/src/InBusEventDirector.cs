/*
 * Randomly triggers five kinds of in-bus events around the player's bus: door jams, late-running
 * passengers, air-conditioning (AC) temperature requests, a troublemaking passenger and a
 * passenger blocking a door. Each event is gated by a configurable probability, and door jams and
 * late runners also need a minimum interval since the last one. Global messages registered in
 * onEnable drive the handlers, and onPlayerVehicleChanged then attaches the boarding and
 * door-closing listeners to the current SmartBus. A repeating slowUpdate runs the AC request
 * timer, and coroutines handle the waiting phases. During the tutorial onEnable registers nothing,
 * so no events fire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InBusEventDirector : BaseDirector, GARRETRAFriendSingleton<VoiceOverSystem>.Friend, GARRETRAFriendSingleton<HintSequenceSystem>.Friend
{
	public enum InBusEvent
	{
		DoorJam,
		LateRunningPassenger,
		ACChangeRequest,
		TroubleMaker,
		PassengerBlocksDoor
	}

	private enum ACChange
	{
		None = 0,
		Raise = 1,
		Lower = -1
	}

	/// <summary>
	/// Per-event force flag with a key for every enum value, so indexer lookups never throw. When a
	/// flag is true, the handler skips the probability and interval checks, and the flag is reset
	/// once that event actually triggers.
	/// </summary>
	private Dictionary<InBusEvent, bool> _cheatScheduled = new Dictionary<InBusEvent, bool>
	{
		{
			InBusEvent.DoorJam,
			false
		},
		{
			InBusEvent.LateRunningPassenger,
			false
		},
		{
			InBusEvent.ACChangeRequest,
			false
		},
		{
			InBusEvent.TroubleMaker,
			false
		},
		{
			InBusEvent.PassengerBlocksDoor,
			false
		}
	};

	/// <summary>
	/// Set only by onPlayerVehicleChanged; null while the player drives something without a
	/// SmartBus.
	/// </summary>
	private SmartBus _playerBus;

	[SerializeField]
	private float doorJamProbability = 0.01f;

	[SerializeField]
	private float minDoorJamInterval = 600f;

	/// <summary>
	/// Time.time of the last scheduled jam, compared with minDoorJamInterval in onPreDoorClosing.
	/// </summary>
	private float _lastDoorJam;

	[Tooltip("The Probability for a late running passenger to be triggered (every time you leave a bus stop).")]
	[SerializeField]
	private float lateRunningPassengerProbability = 0.1f;

	[SerializeField]
	private float minLateRunningPassengerInterval = 120f;

	private float _lastLateRunningPassenger;

	[Tooltip("List of loca keys requesting higher AC temperature.")]
	[SerializeField]
	private List<GARRETRALocaKey> acChangeRaiseRequests;

	[Tooltip("List of loca keys requesting lower AC temperature.")]
	[SerializeField]
	private List<GARRETRALocaKey> acChangeLowerRequests;

	private PassengerDirector _passengerDirector;

	[Tooltip("The probability that a temperature change will be requested during this tick.")]
	[SerializeField]
	private float ACRequestProbabilityPerDrive = 0.2f;

	[Tooltip("The delay before the first change request is performed.")]
	[SerializeField]
	private Vector2 timeBeforeFirstACreqMinMax = default(Vector2);

	[Tooltip("Min/max time between two requests for changing the temperature.")]
	[SerializeField]
	private Vector2 timeUntilACRequestFails = new Vector2(50f, 70f);

	/// <summary>
	/// Time.time at which slowUpdate next calls triggerACchangeRequest; -1 disarms the timer.
	/// </summary>
	private float _timeForNextACchangeReq = -1f;

	private int _initialACLevel = -1;

	/// <summary>
	/// Handle returned by NotificationSystem.addNotification for the on-screen request, or -1 when
	/// none is shown.
	/// </summary>
	private int _acRequestMesage = -1;

	private ACChange _acChangeRequested;

	[Tooltip("The probability that a passenger boarding the bus will be a trouble maker.")]
	[SerializeField]
	private float troubleMakerProbability = 0.05f;

	[Tooltip("Prefab containing a PassengerInteracor, together with a proper Collider.")]
	[SerializeField]
	private PassengerInteractor troubleMakerInteractor;

	[Tooltip("The delay between the last passenger boarding the bus, and the passenger starting.")]
	[SerializeField]
	private Vector2 troubleMakingDelayMinMax = new Vector2(10f, 45f);

	private PassengerTroubleMakerAI _troubleMakerAI;

	/// <summary>
	/// Re-armed each drive session and cleared on recruitment, so there is at most one troublemaker
	/// per session unless causeTrouble loses the recruit and sets this back.
	/// </summary>
	private bool _waitingForFirstAndOnlyTroubleMaker;

	[SerializeField]
	[Tooltip("The probability that the last passenger entering through the center door will block the door.")]
	private float passengerBlocksDoorProbability = 0.04f;

	[Tooltip("Prefab containing a PassengerInteracor, together with a proper Collider.")]
	[SerializeField]
	private PassengerInteractor doorBlockerInteractor;

	private PassengerDoorBlockAI _doorBlockAI;

	private IEnumerator _processAirConditionChangeCo;

	private IEnumerator _causeTroubleCo;

	public bool cheatIsEventScheduled(InBusEvent evt)
	{
		return _cheatScheduled[evt];
	}

	public void cheatScheduleEvent(InBusEvent evt, bool schedule)
	{
		_cheatScheduled[evt] = schedule;
	}

	public void setDoorJamProbability(float prob)
	{
		doorJamProbability = prob;
	}

	public void setLateRunningPassengerProbability(float prob)
	{
		lateRunningPassengerProbability = prob;
	}

	public void setChangeACProbability(float prob)
	{
		ACRequestProbabilityPerDrive = prob;
	}

	public void setTroublemakerProbability(float prob)
	{
		troubleMakerProbability = prob;
	}

	public void setPassengerBlocksDoorProbability(float prob)
	{
		passengerBlocksDoorProbability = prob;
	}

	protected override void onAwake()
	{
		// Timestamps start one interval in the past, so the `last + interval < Time.time` checks
		// pass as soon as Time.time is above zero.
		_lastDoorJam = 0f - minDoorJamInterval;
		_lastLateRunningPassenger = 0f - minLateRunningPassengerInterval;
		_troubleMakerAI = new PassengerTroubleMakerAI(troubleMakerInteractor);
		_doorBlockAI = new PassengerDoorBlockAI(doorBlockerInteractor);
		_passengerDirector = GetComponentInParent<PassengerDirector>();
	}

	protected void OnDriveSessionStart()
	{
		_acChangeRequested = ACChange.None;
		// The AC request is rolled once per drive session. For example, with probability 0.2 and
		// Random.value 0.15, the timer is armed at Time.time plus a random delay from
		// timeBeforeFirstACreqMinMax.
		if (!Registry.Tutorial.doingTutorial && Random.value < ACRequestProbabilityPerDrive)
		{
			_timeForNextACchangeReq = Time.time + Random.Range(timeBeforeFirstACreqMinMax.x, timeBeforeFirstACreqMinMax.y);
		}
		else
		{
			_timeForNextACchangeReq = -1f;
		}
		_waitingForFirstAndOnlyTroubleMaker = true;
	}

	protected override void onEnable()
	{
		if (!Registry.Tutorial.doingTutorial)
		{
			InvokeRepeating(slowUpdate, 1f);
			// Listeners for the current bus are attached later in onPlayerVehicleChanged, because
			// they need a specific bus object.
			Messenger<GameObject>.AddGlobalListener(MsgEvent.onPassengerBusBoarding, recruitTroubleMaker);
			Messenger<GameObject>.AddGlobalListener(MsgEvent.onBusstopHandledBus, onBusstopHandledBus);
			Messenger<GameObject>.AddGlobalListener(MsgEvent.onAirConditionChanged, onAirConditionChanged);
			Messenger<GameObject>.AddGlobalListener(MsgEvent.onPlayerVehicleChanged, onPlayerVehicleChanged);
		}
	}

	protected override void onDisable()
	{
		Messenger<GameObject>.RemoveGlobalListener(MsgEvent.onPassengerBusBoarding, recruitTroubleMaker);
		Messenger<GameObject>.RemoveGlobalListener(MsgEvent.onBusstopHandledBus, onBusstopHandledBus);
		Messenger<GameObject>.RemoveGlobalListener(MsgEvent.onAirConditionChanged, onAirConditionChanged);
		Messenger<GameObject>.RemoveGlobalListener(MsgEvent.onPlayerVehicleChanged, onPlayerVehicleChanged);
	}

	private void slowUpdate()
	{
		// Runs when forced or when the armed timer has passed. On success the timer is re-armed,
		// and the next due call finds the request still open if the player did nothing. If the
		// trigger fails while the timer is armed, it is retried 5 s later; for example, while the
		// doors are open it is checked again every 5 s. After an ignored request, stopACRequest
		// sets the timer to -1, so no retry is added.
		if (_cheatScheduled[InBusEvent.ACChangeRequest] || (_timeForNextACchangeReq >= 0f && _timeForNextACchangeReq < Time.time))
		{
			if (triggerACchangeRequest())
			{
				_cheatScheduled[InBusEvent.ACChangeRequest] = false;
				_timeForNextACchangeReq = Time.time + Random.Range(timeUntilACRequestFails.x, timeUntilACRequestFails.y);
			}
			else if (_timeForNextACchangeReq >= 0f)
			{
				_timeForNextACchangeReq += 5f;
			}
		}
	}

	private void onPlayerVehicleChanged(GameObject vehicle)
	{
		// Unhook from the previous bus first so its boarding and door-closing events stop reaching
		// this director.
		if ((bool)_playerBus)
		{
			_playerBus.unregisterOnPassengerBoarded(onPassengerBoarded);
			Messenger<GameObject>.RemoveListener(MsgEvent.onPreDoorClosing, _playerBus.gameObject, onPreDoorClosing);
		}
		_playerBus = ((!(vehicle != null)) ? null : vehicle.GetComponent<SmartBus>());
		if ((bool)_playerBus)
		{
			_playerBus.registerOnPassengerBoarded(onPassengerBoarded);
			Messenger<GameObject>.AddListener(MsgEvent.onPreDoorClosing, _playerBus.gameObject, onPreDoorClosing);
		}
	}

	private void onPreDoorClosing(GameObject bus)
	{
		// Ignores door closings from any object other than the current player bus.
		if (!_playerBus || _playerBus.gameObject != bus)
		{
			return;
		}
		// Example: with a 600 s interval and the last jam at 100, no jam can happen before
		// Time.time 700; after that, each door closing has a doorJamProbability chance.
		if (_cheatScheduled[InBusEvent.DoorJam] || (_lastDoorJam + minDoorJamInterval < Time.time && Random.value < doorJamProbability))
		{
			_playerBus.getBus().scheduleDoorJam();
			_lastDoorJam = Time.time;
			_cheatScheduled[InBusEvent.DoorJam] = false;
		}
	}

	private void onBusstopHandledBus(GameObject busObject)
	{
		if (busObject == null)
		{
			return;
		}
		// Continues only when forced, or when the roll is at most lateRunningPassengerProbability
		// and the interval since the last late runner has elapsed. The force flag is cleared even
		// if the checks below then prevent spawning.
		if (!_cheatScheduled[InBusEvent.LateRunningPassenger] && (Random.value > lateRunningPassengerProbability || _lastLateRunningPassenger + minLateRunningPassengerInterval > Time.time))
		{
			return;
		}
		_cheatScheduled[InBusEvent.LateRunningPassenger] = false;
		SmartBus smartBus = busObject.GetComponent<SmartBus>();
		SmartBusstop smartBusstop = ((!(smartBus != null)) ? null : smartBus.getLastHaltedBusstop());
		// No late runner at the route's final stop, meaning the last ID of the active raw route,
		// or at stops that have no late-running spawn area.
		if (smartBusstop != null && smartBusstop.getBusstopID().getID() != HelperFunctions.last(Registry.Session.activeRoute.getRawRoute(), dispose: false) && smartBusstop.getLateRunningSpawnArea() != null)
		{
			_lastLateRunningPassenger = Time.time;
			StartCoroutine(lateRunningPassengerCo(smartBus, smartBusstop));
		}
	}

	private IEnumerator lateRunningPassengerCo(SmartBus bus, SmartBusstop stop)
	{
		// Waits until the cashier has been idle for eight consecutive checks taken 0.2 s apart,
		// because each busy check resets the counter to zero and 8 × 0.2 is the first total above
		// 1.5.
		float timeAfterLastPassenger = 0f;
		while (true)
		{
			if (bus.isCashierBusy())
			{
				timeAfterLastPassenger = 0f;
			}
			else
			{
				timeAfterLastPassenger += 0.2f;
			}
			if (timeAfterLastPassenger > 1.5f)
			{
				break;
			}
			yield return new WaitForSeconds(0.2f);
		}
		// Spawns only if the bus is still within half of busStopDistForAbortingHandling of the
		// stop; otherwise the bus is treated as having left.
		if (!(bus == null) && !(stop == null) && !((bus.getBus().getPosition() - stop.getPosition()).sqrMagnitude > HelperFunctions.squared(0.5f * Config.data.busStopDistForAbortingHandling)))
		{
			Character passenger = _passengerDirector.spawnPassenger(stop.getLateRunningSpawnArea(), ignorePassengerLimits: true);
			if (!(passenger == null))
			{
				passenger.addBehavior(new PassengerLateRunningAI(stop));
			}
		}
	}

	/// <summary>
	/// Also resolves an open request. The order is: clear the previous notification; return false
	/// without a SmartBus; drop the request on an empty bus; report a still-open request as
	/// ignored; refuse while doors are open or at a stop, so slowUpdate retries. Only then does it
	/// pick a passenger and a direction.
	/// </summary>
	private bool triggerACchangeRequest()
	{
		GARRETRASingleton<NotificationSystem>.inst.removeNotification(_acRequestMesage);
		_acRequestMesage = -1;
		Bus bus = Registry.player.getDrivenVehicle() as Bus;
		SmartBus smartBus = ((!(bus != null)) ? null : bus.GetComponent<SmartBus>());
		if (smartBus == null)
		{
			return false;
		}
		if (smartBus.getPassengerCount() <= 0)
		{
			_acChangeRequested = ACChange.None;
			return false;
		}
		if (_acChangeRequested != 0)
		{
			Messenger<GameObject>.Invoke(MsgEvent.onAirConditionIgnored, bus.gameObject, base.gameObject);
			stopACRequest();
			return false;
		}
		if (bus.areAnyDoorsOpen() || smartBus.getCurrentBusStop() != null)
		{
			return false;
		}
		List<Character> passengers = new List<Character>(smartBus.getAllPassengers());
		Character randomPassenger = HelperFunctions.getRandom(passengers);
		if (randomPassenger == null)
		{
			return false;
		}
		_initialACLevel = bus.getAirConditioningLevel();
		// Even split between Raise and Lower; _initialACLevel is the baseline that
		// processAirConditionChangeCo compares against.
		_acChangeRequested = ((!(Random.value > 0.5f)) ? ACChange.Lower : ACChange.Raise);
		_acRequestMesage = GARRETRASingleton<NotificationSystem>.inst.addNotification((_acChangeRequested != ACChange.Raise) ? BUSLocaKeys.message_ACRequest_Lower : BUSLocaKeys.message_ACRequest_Raise, NotificationSystem.symbols.info, -1f, NotificationType.Message, NotificationSystem.colors.info);
		if (_acChangeRequested == ACChange.Raise)
		{
			GARRETRAFriendSingleton<VoiceOverSystem>.instance<InBusEventDirector>(this).enqueue(randomPassenger.gameObject, HelperFunctions.getRandom(acChangeRaiseRequests));
		}
		else if (_acChangeRequested == ACChange.Lower)
		{
			GARRETRAFriendSingleton<VoiceOverSystem>.instance<InBusEventDirector>(this).enqueue(randomPassenger.gameObject, HelperFunctions.getRandom(acChangeLowerRequests));
		}
		return true;
	}

	private void onAirConditionChanged(GameObject vehicleObject)
	{
		if (_acChangeRequested == ACChange.None)
		{
			return;
		}
		if (vehicleObject == Registry.player.getDrivenVehicle().gameObject)
		{
			// Restarting on every change means only the latest adjustment is judged, 0.5 s after
			// it happens.
			if (_processAirConditionChangeCo != null)
			{
				StopCoroutine(_processAirConditionChangeCo);
			}
			_processAirConditionChangeCo = processAirConditionChangeCo();
			StartCoroutine(_processAirConditionChangeCo);
		}
	}

	private IEnumerator processAirConditionChangeCo()
	{
		yield return new WaitForSeconds(0.5f);
		Bus bus = Registry.player.getLastDrivenVehicle() as Bus;
		if (bus == null)
		{
			yield break;
		}
		int level = bus.getAirConditioningLevel();
		// Example: initial level 2 with Raise requested; setting 3 grants the request. If the
		// level stays at 2 or drops, the request is denied 3 s later unless another change
		// restarts this coroutine first.
		if ((_acChangeRequested == ACChange.Raise && level > _initialACLevel) || (_acChangeRequested == ACChange.Lower && level < _initialACLevel))
		{
			Messenger<GameObject>.Invoke(MsgEvent.onAirConditionGranted, bus.gameObject, base.gameObject);
			stopACRequest();
			yield break;
		}
		yield return new WaitForSeconds(3f);
		stopACRequest();
		Messenger<GameObject>.Invoke(MsgEvent.onAirConditionDenied, bus.gameObject, base.gameObject);
	}

	/// <summary>
	/// Also disarms the timer, so after a grant, denial or ignore no new request comes this session
	/// unless one is forced or the next session's roll arms it.
	/// </summary>
	private void stopACRequest()
	{
		_acChangeRequested = ACChange.None;
		_timeForNextACchangeReq = -1f;
		GARRETRASingleton<NotificationSystem>.inst.removeNotification(_acRequestMesage);
		_acRequestMesage = -1;
	}

	private void recruitTroubleMaker(GameObject passengerObject)
	{
		// Continues when forced, or while this session still waits for its troublemaker and the
		// roll is at most troubleMakerProbability.
		if (!_cheatScheduled[InBusEvent.TroubleMaker] && (!_waitingForFirstAndOnlyTroubleMaker || Random.value > troubleMakerProbability))
		{
			return;
		}
		CharacterNPC pax = ((!(passengerObject != null)) ? null : passengerObject.GetComponent<CharacterNPC>());
		if (pax == null)
		{
			return;
		}
		Vehicle lastDrivenVehicle = Registry.player.getLastDrivenVehicle();
		SmartBus smartBus = ((!(lastDrivenVehicle != null)) ? null : lastDrivenVehicle.GetComponent<SmartBus>());
		// The boarding message is global, so only passengers actually listed in the player's last
		// driven SmartBus qualify.
		if (smartBus == null || !HelperFunctions.Contains(smartBus.getAllPassengers(), (Character x) => x == pax))
		{
			return;
		}
		Transform passengerNode = smartBus.getPassengerNode(smartBus.getTargetNode(pax));
		// Requires a standing passenger whose target node is not a seat and who is within 8 m (64
		// = 8²) of the driver's seat.
		if (passengerNode == null || (lastDrivenVehicle.getDriverSeatPosition() - passengerNode.position).sqrMagnitude > 64f || smartBus.isSeatNode(smartBus.getTargetNode(pax)))
		{
			return;
		}
		_cheatScheduled[InBusEvent.TroubleMaker] = false;
		_waitingForFirstAndOnlyTroubleMaker = false;
		// Only one causeTrouble coroutine runs at a time.
		if (_causeTroubleCo != null)
		{
			StopCoroutine(_causeTroubleCo);
		}
		_causeTroubleCo = causeTrouble(pax);
		StartCoroutine(_causeTroubleCo);
	}

	private IEnumerator causeTrouble(CharacterNPC pax)
	{
		Bus bus = Registry.player.getDrivenVehicle() as Bus;
		// Polls every 0.5 s until the player drives a Bus whose forward speed is at least 5.
		for (; bus == null || bus.getForwardSpeed() < 5f; bus = (Registry.player.getDrivenVehicle() as Bus))
		{
			yield return new WaitForSeconds(0.5f);
		}
		SmartBus sbus = bus.GetComponent<SmartBus>();
		if (sbus == null || !HelperFunctions.Contains(sbus.getAllPassengers(), (Character x) => x == pax))
		{
			// If the recruit is no longer aboard, eligibility reopens so another boarding
			// passenger can be chosen this session.
			_waitingForFirstAndOnlyTroubleMaker = true;
			yield break;
		}
		yield return new WaitForSeconds(Random.Range(troubleMakingDelayMinMax.x, troubleMakingDelayMinMax.y));
		if (pax != null)
		{
			pax.addBehavior(_troubleMakerAI);
		}
		// The pattern check fills in passenger and mirror only when the returned sequence is the
		// TroubleMaker hint.
		if (GARRETRAFriendSingleton<HintSequenceSystem>.instance<InBusEventDirector>(this).showSequence<HintSequenceSystem.InteractThroughMirror.TroubleMaker>() is HintSequenceSystem.InteractThroughMirror.TroubleMaker troubleMaker)
		{
			troubleMaker.passenger = pax;
			VehicleMirrorInteractor mirrorInteractor = bus.GetComponentInChildren<VehicleMirrorInteractor>();
			if ((bool)mirrorInteractor)
			{
				troubleMaker.mirror = mirrorInteractor.getTargetTransform();
			}
		}
	}

	private void onPassengerBoarded(CharacterNPC c, Bus.DoorType doorType)
	{
		// Continues when forced or when the roll is at most passengerBlocksDoorProbability. The
		// door must then be Mid, or Rear on a bus with no Mid door (getFirstDoorOfType < 0), and
		// no door may already be jammed or blocked.
		if (!_cheatScheduled[InBusEvent.PassengerBlocksDoor] && Random.value > passengerBlocksDoorProbability)
		{
			return;
		}
		if (_playerBus == null)
		{
			return;
		}
		Bus bus = _playerBus.getBus();
		if (!bus.areAnyDoorsJammed() && !bus.areAnyDoorsBlocked() && (doorType == Bus.DoorType.Mid || (doorType == Bus.DoorType.Rear && bus.getFirstDoorOfType(Bus.DoorType.Mid) < 0)))
		{
			SmartBusstop lastHaltedBusstop = _playerBus.getLastHaltedBusstop();
			if (lastHaltedBusstop == null)
			{
				return;
			}
			BusstopPassengerAI waitingBehavior = lastHaltedBusstop.getWaitingBehavior();
			if (waitingBehavior == null)
			{
				return;
			}
			// If any waiting passenger at the stop still targets a door of the same type, this
			// boarder is not the last one through it, so no block happens.
			Dictionary<Puppet, BusstopPassengerAI.Data>.Enumerator enumerator = waitingBehavior.getTargetData().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<Puppet, BusstopPassengerAI.Data> waitingEntry = enumerator.Current;
					if (waitingEntry.Key != null && waitingEntry.Value != null && waitingEntry.Value.busDoor >= 0 && bus.getDoorType(waitingEntry.Value.busDoor) == doorType)
					{
						return;
					}
				}
			}
			finally
			{
				enumerator.Dispose();
			}
			_cheatScheduled[InBusEvent.PassengerBlocksDoor] = false;
			_doorBlockAI.addPuppet(c, _playerBus);
			bus.setDoorBlocked(doorType);
			if (GARRETRAFriendSingleton<HintSequenceSystem>.instance<InBusEventDirector>(this).showSequence<HintSequenceSystem.InteractThroughMirror.DoorBlocker>() is HintSequenceSystem.InteractThroughMirror.DoorBlocker doorBlocker)
			{
				doorBlocker.passenger = c;
				VehicleMirrorInteractor mirrorInteractor = bus.GetComponentInChildren<VehicleMirrorInteractor>();
				if ((bool)mirrorInteractor)
				{
					doorBlocker.mirror = mirrorInteractor.getTargetTransform();
				}
			}
		}
	}
}
