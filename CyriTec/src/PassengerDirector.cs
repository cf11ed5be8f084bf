/*
 * Keeps a population of ambient passengers around the player, spawning them from weighted prefab
 * pools and despawning them once they leave the proximity radius. A coroutine started on enable
 * does the spawning: it fills the bus stops on the active route, then spreads passengers over
 * spawn areas in three distance bands, yielding between bands and waiting a randomised interval
 * each round. A repeating slowUpdate rebuilds the per-band lists that the coroutine reads to
 * decide which bands still need passengers. The district limit, scaled down in rain, caps ordinary
 * spawns, while bus stop spawns bypass it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PassengerDirector : BaseDirector, GARRETRAFriendSingleton<WeatherSystem>.Friend
{
	#region Sub-Classes
	[System.Serializable]
	public class PassengerTypeInfo : WeightedSet.BaseType
	{
		public List<Character> prefabs;
	}
	#endregion

	//------------------------ constants ----------------------------
	private const int densityAreas = 3;


	//------------------------ static -------------------------------
	private static Behavior _basicPassengerBehavior = new PassengerIdleAI(-1000);


	//-------------------------- public --------------------------
	private readonly float[] _defaultMaxPassengerFactors = { 0.6f, 0.8f, 0.8f, 0.25f, 1f };

	/// <summary>
	/// Indexed by the player's district cast to int and multiplied by maxPassengerCount; with
	/// factor 0.8 and a count of 50, the limit is 40.
	/// </summary>
	public float[] maxPassengerFactors = { 0.6f, 0.8f, 0.8f, 0.25f, 1f };
	public List<PassengerTypeInfo> passengerPool = new List<PassengerTypeInfo>();
	public int maxPassengerCount = 50;
    public float maxPassengerRainyWeatherModifier = 0.7f;
	public float spawnInterval = 5f; // in seconds
	public float spawnIntervalVariance = 0.3f; // in seconds
	public float playerProximityRadius = 100;
	/// <summary>
	/// Only x and y are read in this class: x sets the minimum spawn distance and y the range of
	/// the in-front-of-camera rejection.
	/// </summary>
	[Tooltip("Passengers are never spawned closer than x*playerProximityRadius, and never in sight when closer than y*playerProximityRadius.")]
	public Vector3 closeMidFarDistanceFactors = new Vector3(0.1f, 0.3f, 0.75f);

	public int maxSittingPassengersCount = 50;
	public List<GameObject> sittingPassengerPrefabs = new List<GameObject>();


	//------------------------- private --------------------------
	private List<Character> _passengers = new List<Character>();
	/// <summary>
	/// Rebuilt on every slowUpdate and also appended to on each spawn, so band counts can run
	/// slightly ahead between refreshes.
	/// </summary>
	private List<Character>[] _passengersAtDistance = new List<Character>[densityAreas];
	/// <summary>
	/// Holds maxPassengerCount as it was in onAwake, so each weather adjustment starts from the
	/// same base instead of compounding.
	/// </summary>
	private int _defaultPassengerCount = -1;
	private float _totalWeightSum = 0;
	private IEnumerator _process;
	private Vector2[] __densityAreaSqrDist = null;


	// a lazily initialized getter for the density area boundaries
	private Vector2[] _densityAreaSqrDist
	{
		get
		{
			if (__densityAreaSqrDist == null)
			{
				__densityAreaSqrDist = new Vector2[densityAreas];
				// The squared radius is split into equal squared steps, so the bands are not
				// equally wide: for a radius of 100 the bounds are about 0–57.7, 57.7–81.6 and
				// 81.6–100.
				float stepSqr = HelperFunctions.squared(playerProximityRadius) / densityAreas;
				for (int i = 0; i < densityAreas; ++i)
				{
					ref Vector2 arr_ref = ref __densityAreaSqrDist[i];
					arr_ref = new Vector2(i * stepSqr, (i+1)*stepSqr);
				}
			}
			// Computed once, so later changes to playerProximityRadius do not move the band
			// bounds.
			return __densityAreaSqrDist;
		}
	}


    ////////////////////////////////////////////////// methods //////////////////////////////////////////////////////////////

	public int getCurrDistrictPassengerLimit()
	{
		return Mathf.RoundToInt(maxPassengerFactors[(int)DistrictVolume.getPlayerDistrict()]*maxPassengerCount);
	}

	public void setMaxPassengerFactorPerDistrict(float[] factors)
	{
		// Copies only as many entries as both arrays share, so extra factors are ignored and
		// missing ones keep their current values.
		for (int i = 0; i < factors.Length && i < maxPassengerFactors.Length; ++i)
		{
			maxPassengerFactors[i] = factors[i];
		}
	}

	public void resetParametersToDefault()
	{
		_defaultMaxPassengerFactors.CopyTo(maxPassengerFactors, 0);
	}

	protected override void onAwake()
	{
		// store total weight sum
		_totalWeightSum = WeightedSet.getTotalWeight(passengerPool.ConvertAll(x=> (WeightedSet.IBaseType)x));
		// Captured here, before onEnable applies the weather scaling.
		_defaultPassengerCount = maxPassengerCount;

		// make sure the passenger lists are all initialized
		for (int i = 0; i < densityAreas; ++i)
		{
			if (_passengersAtDistance[i] == null)
			{
				_passengersAtDistance[i] = new List<Character>(maxPassengerCount);
			}
		}
	}

	protected override void onEnable()
	{
		// add optimization check every 1 second
		InvokeRepeating(()=> slowUpdate(), 1f);

        if(GARRETRAFriendSingleton<WeatherSystem>.instance<PassengerDirector>(this) != null)
        {
            // With 50 passengers and a modifier of 0.7, rain gives (int)35; any other weather
            // restores the stored base.
            maxPassengerCount = (GARRETRAFriendSingleton<WeatherSystem>.instance<PassengerDirector>(this).getCurrentWeather() == WeatherSystem.Weather.Rain
                ? (int)(_defaultPassengerCount * maxPassengerRainyWeatherModifier)
                : _defaultPassengerCount);
		}
		
		startProcess();
    }

	protected override void onDisable()
	{
		despawnAllPassenger();

	}

	private void slowUpdate()
	{
		// refresh spawn and despawn state
		for (int i = 0; i < densityAreas; ++i)
		{
			// Each band list is cleared and refilled from scratch by assignToDensityArea below.
			_passengersAtDistance[i].Clear();
		}

		Vector3 pPos = Registry.player.getPosition();
		for (int i = 0; i < _passengers.Count; ++i)
		{
			Character pax = _passengers[i];
			if (pax == null)
			{
				// Stepping i back keeps the loop from skipping the element that moves into this
				// slot.
				_passengers.RemoveAt(i);
				--i;
				continue;
			}

			// bus passengers must be ignored as they are handled elsewhere
			if (pax.hasBehavior<BusPassengerAI>())
			{
				// These passengers stay tracked but are placed in no band and never despawned
				// here.
				continue;
			}

			int densityArea = assignToDensityArea(pax, pPos);
			// A passenger is removed when it is outside every band, or when it is scheduled for
			// despawn and already sits in the outermost band.
			if (densityArea < 0 || (pax.isScheduledForDespawn() && densityArea >= densityAreas - 1))
			{
				despawnPassenger(pax);
				// despawnPassenger removes pax from _passengers, so the index steps back as it
				// does for null entries.
				--i;
			}
		}
	}

	private int assignToDensityArea(Character pax, Vector3 playerPos)
	{
		// calculate distance
		float sqrD = (pax.getPosition() - playerPos).sqrMagnitude;

		// see to which distance bracket this one belongs
		for (int d = 0; d < densityAreas; ++d)
		{
			// Only upper bounds are tested, in increasing order, so the first band that fits wins;
			// a passenger 70 units away has a squared distance of 4900 and lands in band 1 when
			// the radius is 100.
			if (sqrD < _densityAreaSqrDist[d].y)
			{
				_passengersAtDistance[d].Add(pax);
				return d;
			}
		}

		// A result of -1 means the passenger is beyond playerProximityRadius and is added to no
		// list.
		return -1;
	}

	public void startProcess()
	{
		// Stopping first ensures that at most one spawn coroutine is running at a time.
		stopProcess();

		_process = spawnProcess();
		StartCoroutine(_process);
	}

	public void stopProcess()
	{
		if (_process != null)
		{
			StopCoroutine(_process);
		}

		_process = null;
	}

	private IEnumerator spawnProcess()
	{
		yield return null;

		// spawn passengers at the bus stops along the route in the beginning,
		// if a route has already been started while the spawn director is enabled
		if(Registry.Session.activeRoute != null)
		{
			for (int i = 0; i < Registry.Session.activeRoute.getStopCount(); ++i)
			{
				BusRouteRuntime.RouteStop stop = Registry.Session.activeRoute.getStop(i);
				if (stop != null && stop.busstop != null)
				{
					if (Vector3.SqrMagnitude(stop.busstop.getPosition() - Registry.player.getPosition()) < (playerProximityRadius * playerProximityRadius))
					{
						spawnBusstopPassengers(stop.busstop.getBusstopID());
					}
				}
				else
				{
					Debug.LogWarning("No stops found on active route!");
				}
			}
		}

		// iteratively add passengers until target number is reached
		// always spawn some initial passengers near the player
		List<PassengerSpawnArea> validSpawnAreas = getValidSpawnAreas(false);
		foreach (PassengerSpawnArea passArea in validSpawnAreas)
		{
			// Random.Range with ints excludes its upper bound, so an area with capacity of at
			// least 1 gets either 0 or 1 passengers, and one with capacity 0 gets none.
			int nPassengers = Random.Range(0, Mathf.Min(passArea.getCapacity(), 1) + 1);
			for (int i = 0; i < nPassengers; ++i)
			{
				spawnPassenger(passArea);
			}
		}

		yield return null;


		//-------------------------
		// main loop
		while (true)
		{
			// spawn passengers at the bus stops along the route
			if (Registry.Session.activeRoute != null)
			{
				Vector3 pPos = Registry.player.getPosition();
				Vehicle v = Registry.player.getLastDrivenVehicle();
				SmartBus sv = (v == null) ? null : v.GetComponent<SmartBus>();
				// Route stops are refilled only inside 75% of the radius and from the next stop
				// onward, skipping the stop the bus is currently at.
				float sqrProxRad = HelperFunctions.squared(playerProximityRadius * 0.75f);
				for (int i = Registry.Session.activeRoute.getNextStopIndex(); i < Registry.Session.activeRoute.getStopCount(); ++i)
				{
					BusRouteRuntime.RouteStop stop = Registry.Session.activeRoute.getStop(i);
					if (stop != null && stop.busstop != null)
					{
						if (sv == null || sv.getCurrentBusStop() != stop.busstop)
						{
							float sqrD = Vector3.SqrMagnitude(stop.busstop.getPosition() - pPos);
							if (sqrD < sqrProxRad)
							{
								spawnBusstopPassengers(stop.busstop.getBusstopID());
							}
						}
					}
				}
			}


			// get spawn locations sorted by distance
			var densityAreaLists = _passengersAtDistance;
			for (int i = 0; i < densityAreaLists.Length; ++i)
			{
				List<Character> paxList = densityAreaLists[i];
				// With a limit of 40, integer division gives (1 + 13) * 1.1 = 15.4, so a band
				// holding 16 or more passengers is skipped; the second test limits a band to about
				// half of the total population.
				if (paxList == null || paxList.Count > (1 + getCurrDistrictPassengerLimit() / 3) * 1.1f || paxList.Count > (1+_passengers.Count/3)*1.5f)
				{
					continue;
				}

				validSpawnAreas = getValidSpawnAreas(true, i);
				if (validSpawnAreas.Count > 0)
				{
					spawnPassenger(validSpawnAreas[Random.Range(0, validSpawnAreas.Count)]);
				}
				
				// delay for each density area, so that we don't have to wait for one spawn / despawn cycle, when multiple density areas shall receive more passenger
				yield return null;
			}

			// With the defaults this waits between 3.5 and 6.5 seconds.
			yield return new WaitForSeconds(spawnInterval * (1 + Random.Range(-spawnIntervalVariance, spawnIntervalVariance)));
		}
	}

	private List<PassengerSpawnArea> getValidSpawnAreas(bool performVisibilityCheck, int densityArea = -1)
	{
		Vector2 densityArea2;
		if (densityArea < 0 || densityArea >= densityAreas)
		{
			// Without a valid band index, the search covers everything from the minimum spawn
			// distance out to the full radius.
			densityArea2 = new Vector2(closeMidFarDistanceFactors.x * playerProximityRadius, playerProximityRadius);
		}
		else
		{
			// the boundaries are stored squared, but the area lookup expects plain distances
			Vector2 sqrBounds = _densityAreaSqrDist[densityArea];
			densityArea2 = new Vector2(Mathf.Sqrt(sqrBounds.x), Mathf.Sqrt(sqrBounds.y));
		}
		// Raises the lower bound of band 0 from 0 up to the minimum spawn distance, which is 10
		// with the defaults.
		densityArea2.x = Mathf.Max(densityArea2.x, closeMidFarDistanceFactors.x * playerProximityRadius);

		// get all spawn areas in given density bracket
		List<PassengerSpawnArea> spawnAreas = PassengerSpawnArea.getAreasCloseBy(Registry.player.getPosition(), densityArea2.x, densityArea2.y);

		// filter by visibility
		Vector3 camPos, camDir;
		if (GARRETRACamera.main)
		{
			camPos = GARRETRACamera.main.transform.position;
            camDir = GARRETRACamera.main.transform.forward;
        }
        else
        {
			// Falls back to the player's position and facing when there is no main camera.
			camPos = Registry.player.getPosition();
			camDir = Registry.player.getForwardDirection();
		}

		if(performVisibilityCheck)
		{
            for(int i = 0; i < spawnAreas.Count; ++i)
			{
				Vector3 vFromCamToArea = spawnAreas[i].transform.position - camPos;
				// Rejects areas nearer than y * radius (30 by default) that lie anywhere in the
				// half-space in front of the view direction, not just inside the view frustum.
				if (vFromCamToArea.magnitude < closeMidFarDistanceFactors.y * playerProximityRadius
					&& Vector3.Dot(camDir, vFromCamToArea) > 0 )
				{
					// The post-decrement leaves the index pointing at the element that moved into
					// the removed slot.
					spawnAreas.RemoveAt(i--);
				}
			}
		}
		
		return spawnAreas;

	}

	private void spawnBusstopPassengers(BusStopID bsID)
	{
		if (bsID == null)
		{
			return;
		}

		SmartBusstop bs = bsID.getSmartBusstop();
		// Tops the stop up from its current waiting count to its minimum, bypassing the district
		// limit; failed spawns are simply not registered.
		for (int i = bs.getWaitingPassengerCount(false); i < bs.getMinPassengers(); ++i)
		{
			Character pax = spawnPassenger(bs.waitingArea, true);
			if (pax != null)
			{
				bs.addWaitingPassenger(pax, false);
			}
		}
	}

	public Character spawnPassenger(PassengerArea area, bool ignorePassengerLimits = false)
	{
		if (area == null)
		{
			return null;
		}

		// Ordinary spawns stop once the tracked count reaches the district limit, including bus
		// passengers still held in the list.
		if (!ignorePassengerLimits && _passengers.Count >= getCurrDistrictPassengerLimit())
		{
			return null;
		}

		Vector3 pos;
        Vector3 rotation;
        // Returns null when the area reports no free point.
        if (area.getFreePoint(out pos, out rotation))
        {
			return spawnPassenger(pos, rotation, ignorePassengerLimits);
        }

		return null;
	}

	public Character spawnPassenger(Vector3 pos, Vector3 forward, bool ignorePassengerLimits = false, bool addToList = true)
	{
		// any character
		PassengerTypeInfo typeInfo = WeightedSet.selectRandom(passengerPool.ConvertAll(x=> (WeightedSet.IBaseType)x), _totalWeightSum) as PassengerTypeInfo;
		if(typeInfo == null)
		{
			return null;
		}

		return spawnPassenger(typeInfo.prefabs[Random.Range(0, typeInfo.prefabs.Count)], pos, forward);
	}

	public Character spawnPassenger(Character prefab, Vector3 pos, Vector3 forward)
	{
		// spawn any character from pool at given position
		GameObject clone = ObjectPoolController.Instantiate(prefab.gameObject, pos, Quaternion.LookRotation(forward));

		// initialize character
		Character ch = clone.GetComponent<Character>();
		// Every passenger gets the same static behaviour instance.
		ch.addBehavior(_basicPassengerBehavior);

		// store new character
		_passengers.Add(ch);
		
		// need to update these lists immediately for the sorting for bus boarding
		assignToDensityArea(ch, Registry.player.getPosition());

		return ch;
	}

	public List<Character> getAllPassengers()
	{
		// Returns the live internal list, so any change a caller makes to it also affects the
		// director's tracking.
		return _passengers;
	}

	public void despawnPassenger(Character c)
	{
		if (HelperFunctions.refNull(c))
		{
			return;
		}

		// remove from internal list
		if (!_passengers.Contains(c))
		{
			return;
		}
		_passengers.Remove(c);

		// After removal, Unity's null check lets a destroyed character be dropped from tracking
		// without being touched.
		if (c == null)
		{
			return;
		}

		// remove basic behavior
		c.removeBehavior(_basicPassengerBehavior);

		// return to pool
		ObjectPoolController.Destroy(c.gameObject);
	}

	private void despawnAllPassenger()
	{
		// destroy all characters
		for (int i = 0; i < _passengers.Count; ++i)
		{
			if (_passengers[i] == null)
			{
				continue;
			}

			Character passenger = _passengers[i];

			// remove basic behavior
			passenger.removeBehavior(_basicPassengerBehavior);

			// destroy
			GameObject.Destroy(passenger.gameObject);
		}

		_passengers.Clear();
	}
}
