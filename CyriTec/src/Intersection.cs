/*
 * Models one road intersection for traffic AI: it maps connected streets to lanes and their turn
 * targets, precomputes spline lengths for driving through it, and decides which lane connections
 * must yield to which. Awake registers the intersection in static lookups keyed by street end,
 * start builds the length and yield tables, and the public sampling and length queries read those
 * tables afterwards. NPC vehicles are queued through add and remove calls and handed the shared
 * VehicleIntersectionAI behavior on a short repeating update. The player's approach is registered
 * on a lane connection chosen from its indicator, and child renderers are switched off or on as
 * the LOD level crosses a threshold.
 */
using UnityEngine;
using System.Collections.Generic;
using RootMotion;

[SelectionBase]
public class Intersection : GARRETRAMonoBehaviour, ISASLodIgnoreParent, ISASLodObject, GARRETRAFriendSingleton<GARRETRALodSystemBase>.Friend
{
	#region Settings
	/// <summary>
	/// Multiplier applied to a street's selection weight when it is among the player's close
	/// streets, scaled again by how near it ranks.
	/// </summary>
	private const float closeToPlayerSelectionWeightFactor = 3f;
	#endregion

	[System.Serializable]
	public class StreetInfo : WeightedSet.IBaseType
	{
		public Street street;
		[HideInInspector]
		public RoadLinkGenerator linkGenerator;
		[HideInInspector]
		public float outgoingForwardFactor = 1f;
		[HideInInspector]
		public Vector3 streetStartPos;
		[HideInInspector]
		public Vector3 streetStartDir;
		[HideInInspector]
		public Vector3 connectionStartPos;
		[HideInInspector]
		public Vector3 connectionStartDir;
		/// <summary>
		/// Scales the tangents of the short spline between the street start and the connection
		/// point of each lane.
		/// </summary>
		public float connectionTangentScale;
		public int selectionWeight = 1;
		[HideInInspector]
		public List<int> incomingLanes = new List <int> ();
		[HideInInspector]
		public List<int> outgoingLanes = new List <int> ();
		[HideInInspector]
		public List<LaneConnections> connectionsPerLane = new List <LaneConnections> ();
		[System.NonSerialized]
		public Dictionary<int, float> connSplineLengthPerLane;
		[System.NonSerialized]
		public Dictionary<StreetInfo, Dictionary<int, float>> interSplineLength;
		[System.NonSerialized]
		public StreetInfo[] otherStreets = new StreetInfo[3];
		[System.NonSerialized]
		public SmartCrosswalkOnIntersection crosswalk;
		[HideInInspector]
		public float lastJumpedRedLightTime;
		public bool priorityStreet;

		/// <summary>
		/// Returns 0 when the street leaves the intersection from its start, otherwise a point just
		/// before the street's end, so the sample always stays on the street.
		/// </summary>
		public float getSampleDistance()
		{
			return outgoingForwardFactor > 0 ? 0 : street.getLength() - 0.001f;
		}

		public bool isIncomingOneWay()
		{
			// A negative product means the street's one-way direction points toward the
			// intersection, so traffic can only arrive from it.
			return (street.getOneWayForwardFactor() * outgoingForwardFactor) < 0;
		}

		/// <summary>
		/// Close streets are ranked by index: index 0 gives 3 * 3 * selectionWeight, so a weight of
		/// 1 becomes 9, and index 2 gives 3. Streets not near the player are capped at 1, and the
		/// plain weight is used when no session or close list exists.
		/// </summary>
		public float getDistributionWeight()
		{
			if(GARRETRASingleton<GameSessionManager>.inst != null)
			{
				var closeStreets = GARRETRASingleton<GameSessionManager>.inst.getIngameController().getPlayerCloseStreets();
				if(closeStreets != null)
				{
					int closeIndex = closeStreets.FindIndexOf( x=> x.Contains(street) );

					if(closeIndex >= 0)
					{
						return (3 - closeIndex) * closeToPlayerSelectionWeightFactor * selectionWeight;
					}
					else
					{
						return Mathf.Min(1, selectionWeight);
					}
				}
			}
			return selectionWeight;
		}
	}

	[System.Serializable]
	public class LaneConnections
	{
		public int fromLane;
		public List <LaneTargets> targets = new List<LaneTargets>();
	}

	[System.Serializable]
	public class LaneTargets
	{
		public Street toStreet;
		public bool priorityConnection;
		public TurnDir turnDir;
		public List <int> toLanes = new List <int> ();
	}

	public enum TurnDir
	{
		Straight,
		Left,
		Right
	}

	[System.Serializable]
	public struct ConnectionID
	{
		public int fromStreet;
		public int fromLane;
		public int toStreet;

		public ConnectionID(int fromStreet, int fromLane, int toStreet = -1)
		{
			this.fromStreet = fromStreet;
			this.fromLane = fromLane;
			this.toStreet = toStreet;
		}
	}

	public class IncomingVehicleInfo
	{
		public Vehicle vehicle;
		public ConnectionID connection;
	}

	#region Static ------------------------------------------------------------
	/// <summary>
	/// Static lookups from a street to the intersection at its start or end, filled in by every
	/// intersection's onAwake; a later registration for the same street end replaces the earlier
	/// one.
	/// </summary>
	private static Dictionary<Street, Intersection> _intersectionsAttachedToStart = new Dictionary<Street, Intersection>();
	private static Dictionary<Street, Intersection> _intersectionsAttachedToEnd = new Dictionary<Street, Intersection>();
	private static List <Intersection> _allIntersections = new List<Intersection>();

	public static IList<Intersection> getAllIntersections()
	{
		return _allIntersections.AsReadOnly();
	}

	/// <summary>
	/// A negative driving factor means the vehicle drives toward the street's start, so the start
	/// lookup is used.
	/// </summary>
	public static Intersection getAttachedIntersection(Street street, float forwardDrivingFactor)
	{
		return getAttachedIntersection(street, forwardDrivingFactor < 0);
	}

	public static Intersection getAttachedIntersection(Street street, bool attachedToStart)
	{
		Dictionary<Street, Intersection> target = attachedToStart ? _intersectionsAttachedToStart : _intersectionsAttachedToEnd;
		Intersection inter = null;
		if(target.TryGetValue(street, out inter))
		{
			return inter;
		}
		else
		{
			return null;
		}
	}
	#endregion

	#region Public ------------------------------------------------------------
	public List<StreetInfo> connectedStreets = new List<StreetInfo>();
	public float splineTangentScale = 1;
	public float closingInSpeedFactor = 0.85f;

	#region Vehicles
	private HashSet<Vehicle> _vehiclesOnIntersection = new HashSet<Vehicle>();

	/// <summary>
	/// Returns the set itself, so callers see later changes from the control list update.
	/// </summary>
	public HashSet<Vehicle> getVehiclesOnIntersection()
	{
		return _vehiclesOnIntersection;
	}
	#endregion

	#region Player logic
	/// <summary>
	/// Held separately from the player so that an active emergency vehicle blocks player
	/// registration in setIncomingPlayerInfo.
	/// </summary>
	IncomingVehicleInfo _emergenyVehicleInfo = new IncomingVehicleInfo();
	IncomingVehicleInfo _incomingPlayerInfo = new IncomingVehicleInfo();

	/// <summary>
	/// Any earlier player lane registration is dropped first, so at most one connection is held for
	/// the player. The new vehicle is stored before the green check, so on red the player is
	/// tracked but no connection is registered until a later call finds green.
	/// </summary>
	public void setIncomingPlayerInfo(Vehicle veh, StreetInfo street = null, List<int> lanes = null)
	{
		if(_incomingPlayerInfo.vehicle)
		{
			_vehIntersectionAI.unregisterFromLaneConnection(_incomingPlayerInfo.vehicle, _incomingPlayerInfo.connection);
		}
		if(_emergenyVehicleInfo.vehicle != null)
		{
			_incomingPlayerInfo.vehicle = null;
			return;
		}
		if(_incomingPlayerInfo.vehicle != veh)
		{
			if(veh == null)
			{
				Debug.Log("player unregistered from intersection", gameObject);
			}
			else
			{
				Debug.Log("player registered on intersection", gameObject);
			}
			_incomingPlayerInfo.vehicle = veh;
		}
		if(veh == null)
		{
			return;
		}
		if(street != null && !hasGreen(street))
		{
			return;
		}
		int ind = veh.getIndicatorState();
		// A negative indicator state maps to a right turn and a positive one to a left turn; zero
		// means straight.
		TurnDir turnDir = ind < 0 ? TurnDir.Right : ind > 0 ? TurnDir.Left : TurnDir.Straight;

		// Without a street or lanes the connection is marked as having no source street, and
		// nothing is registered.
		if(street == null || lanes == null || lanes.Count == 0)
		{
			_incomingPlayerInfo.connection.fromStreet = -1;
			return;
		}
		_incomingPlayerInfo.connection.fromStreet = street.street.ID;
		_incomingPlayerInfo.connection.toStreet = -1;
		Vector3 vehPos = veh.getPosition();
		Vector3 vehDir = veh.getForwardDirection();
		// If any vehicle waiting on the same lanes and not in the Drive state lies ahead of the
		// player, measured by a non-negative dot product with the player's heading, the player is
		// not registered and keeps queuing behind it.
		foreach(int lane in lanes)
		{
			HashSet<VehicleIntersectionAI.VehicleInfo> vehicles = _vehIntersectionAI.getIncomingVehicles(new ConnectionID(street.street.ID, lane));
			if(vehicles == null)
				continue;
			foreach(VehicleIntersectionAI.VehicleInfo vInfo in vehicles)
			{
				if(vInfo == null || vInfo.vehicle == null)
					continue;

				if(vInfo.vehicle.getYieldState() != VehicleNPC.YieldState.Drive)
				{
					if(HelperFunctions.dot(vInfo.vehicle.getPosition() - vehPos, vehDir) >= 0)
						return;
				}
			}
		}
		// Registers the first target on one of the given lanes whose turn direction matches the
		// indicator; if none matches, the connection keeps the source street but no registration
		// happens.
		foreach(var conn in street.connectionsPerLane)
		{
			foreach(int lane in lanes)
			{
				if(conn == null || conn.fromLane != lane || conn.targets == null)
					continue;

				foreach(var target in conn.targets)
				{
					if(target == null || target.turnDir != turnDir)
						continue;

					_incomingPlayerInfo.connection.fromLane = lane;
					_incomingPlayerInfo.connection.toStreet = target.toStreet.ID;

					_vehIntersectionAI.registerOnLaneConnection(veh, _incomingPlayerInfo.connection);
					return;
				}
			}
		}
	}

	public IncomingVehicleInfo getIncomingPlayerInfo()
	{
		return _incomingPlayerInfo;
	}
	#endregion

	#region Yield behavior
	private Dictionary <ConnectionID, HashSet<ConnectionID>> _connectionsToYieldOn = new Dictionary<ConnectionID, HashSet<ConnectionID>>();

	/// <summary>
	/// Returns null when the connection has no entry, which happens for connections not built by
	/// updateYieldConnections.
	/// </summary>
	public HashSet<ConnectionID> getConnectionsToYieldOn(ConnectionID connection)
	{
		HashSet<ConnectionID> outSet;
		_connectionsToYieldOn.TryGetValue(connection, out outSet);
		return outSet;
	}
	#endregion

	#region Paths/Splines
	public ConnectionID getConnectionID(StreetInfo from, int fromLane, StreetInfo to = null)
	{
		return getConnectionID(from.street, fromLane, to == null ? null : to.street);
	}

	public ConnectionID getConnectionID(Street from, int fromLane, Street to = null)
	{
		ConnectionID c = new ConnectionID();
		// Without a street system or source street the default struct is returned, with every
		// field zero rather than toStreet set to -1.
		if(GARRETRASingleton<StreetSystem>.inst == null || from == null)
		{
			return c;
		}

		c.fromStreet = from.ID;
		c.fromLane = fromLane;
		if(to != null)
		{
			c.toStreet = to.ID;
		}
		else
		{
			c.toStreet = -1;
		}
		return c;
	}

	/// <summary>
	/// Packs an ordered lane pair into one key with laneB in the upper 16 bits; lanes 2 and 1 give
	/// 2 + 65536 = 65538, while 1 and 2 give 131073.
	/// </summary>
	private int getDoubleLaneIndex(int laneA, int laneB)
	{
		return laneA + (laneB << 16);
	}

	public float getConnectionSplineLength(StreetInfo street, int lane)
	{
		return street.connSplineLengthPerLane[lane];
	}

	/// <summary>
	/// Same-street pairs have no crossing spline and report 0; other lookups need onStart to have
	/// filled the tables and throw on unknown lane pairs.
	/// </summary>
	public float getIntersectionSplineLength(StreetInfo from, int fromLane, StreetInfo to, int toLane)
	{
		if(from == to)
		{
			return 0;
		}
		return from.interSplineLength[to][getDoubleLaneIndex(fromLane, toLane)];
	}

	/// <summary>
	/// Full path length: approach spline on the source lane, crossing spline, then the connection
	/// spline on the target lane.
	/// </summary>
	public float getTotalSplineLength(StreetInfo from, int fromLane, StreetInfo to, int toLane)
	{
		return getConnectionSplineLength(from, fromLane) + getConnectionSplineLength(to, toLane) + getIntersectionSplineLength(from, fromLane, to, toLane);
	}
	#endregion

	#region Traffic Lights
	/// <summary>
	/// Child renderers are hidden when updateObject receives a level at or above this value.
	/// </summary>
	[SerializeField]
	[Tooltip("All child renderers are deactivated at this LOD.")]
    private int deactivateOnLODLevel = 3;
	private IntersectionSemaphores _trafficLights;

	public bool hasTrafficLights()
	{
		return _trafficLights != null;
	}

	/// <summary>
	/// Without an IntersectionSemaphores component every street counts as green, never yellow or
	/// red, and red duration is 0.
	/// </summary>
	public bool hasGreen(StreetInfo street)
	{
		if(!hasTrafficLights())
		{
			return true;
		}
		return _trafficLights.hasGreen(street.linkGenerator);
	}

	public bool hasYellow(StreetInfo street)
	{
		if(!hasTrafficLights())
		{
			return false;
		}
		return _trafficLights.hasYellow(street.linkGenerator);
	}

	public bool hasRed(StreetInfo street, float timeRemaining = 0)
	{
		if(!hasTrafficLights())
		{
			return false;
		}
		return _trafficLights.hasRed(street.linkGenerator, timeRemaining);
	}

	public float getTotalRedDuration(RoadLinkGenerator linkGenerator)
	{
		if(!hasTrafficLights())
		{
			return 0;
		}
		return _trafficLights.getTotalRedDuration(linkGenerator);
	}

	public void forceGreen(StreetInfo street)
	{
		if(!hasTrafficLights())
		{
			return;
		}
		if(street == null)
		{
			return;
		}
		_trafficLights.forceGreen(street.linkGenerator);
	}
	#endregion

	#region EmergencyService
    public IncomingVehicleInfo getEmergencyVehicleInfo()
	{
		return _emergenyVehicleInfo;
	}

	public bool hasEmergencyVehicle()
	{
		return _emergenyVehicleInfo != null && _emergenyVehicleInfo.vehicle != null;
	}
	#endregion
	#endregion

	#region Private ------------------------------------------------------------
	private VehicleIntersectionAI _vehIntersectionAI;
	private HashSet<Renderer> _renderers;
	private bool _currentlyActive;

	/// <summary>
	/// Runs before onStart, so the static street lookups and the traffic light reference exist
	/// before the length and yield tables are built.
	/// </summary>
	protected override void onAwake()
	{
		_vehiclesOnIntersection.Clear();
		_vehIntersectionAI = new VehicleIntersectionAI(this);
		_trafficLights = GetComponent<IntersectionSemaphores>();
		_allIntersections.Add(this);

		//Find crosswalks on intersection
		int prioCount = 0;
		foreach(var info in connectedStreets)
		{
			// A positive outgoing factor means traffic leaves along the street's forward
			// direction, so the intersection sits at the street's start.
			if(info.outgoingForwardFactor > 0)
			{
				_intersectionsAttachedToStart[info.street] = this;
			}
			else
			{
				_intersectionsAttachedToEnd[info.street] = this;
			}
			if(info.linkGenerator)
			{
				info.crosswalk = info.linkGenerator.GetComponentInChildren<SmartCrosswalkOnIntersection>();
			}

			// Counts priority streets; the third one found triggers a warning and has its priority
			// flag cleared.
			if(prioCount <= 2 && info.priorityStreet)
			{
				prioCount++;
				if(prioCount > 2)
				{
					Debug.LogWarning("Too many priority streets on this intersection, must be exactly 2!", gameObject);
					info.priorityStreet = false;
				}
			}
		}

		// Only intersections without traffic lights need priority streets, because the yield table
		// in updateYieldConnections relies on them to settle right of way.
		if(_trafficLights == null && prioCount < 2)
		{
			Debug.LogError("Interseciton without traffic lights has no priority street, AI will not be able to behave correctly!", gameObject);
		}
	}

	protected override void onEnable()
	{
		// Only renderers active at this moment are collected, minus those carrying
		// HideRendererOnAwake, so the LOD toggle never turns those back on.
		_renderers = new HashSet<Renderer>(GetComponentsInChildren<Renderer>(false));
		_renderers.RemoveWhere(x => x.GetComponent<HideRendererOnAwake>());
		_currentlyActive = true;

		if(GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<Intersection>(this))
		{
			GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<Intersection>(this).registerObject(this);
		}

		// The AI cleanup is scheduled with 1 and the control list flush with 0.1, so queued
		// vehicles reach the AI much sooner than stale entries are cleaned.
		InvokeRepeating(slowUpdate, 1f);
		InvokeRepeating(fastSlowUpdate, 0.1f);
	}

	private void fastSlowUpdate()
	{
		updateControlledVehicleList();
	}

	/// <summary>
	/// Stops all repeating calls if the AI was never created.
	/// </summary>
	private void slowUpdate()
	{
		if(_vehIntersectionAI == null)
		{
			CancelInvoke();
			return;
		}
		_vehIntersectionAI.cleanUpVehiclesList();
	}

	protected override void onDisable()
	{
		// Turns renderers back on if the LOD system had hidden them, so the object is disabled in
		// a visible state consistent with the flag onEnable sets.
		if(!_currentlyActive && _renderers != null)
		{
			foreach(var r in _renderers)
			{
				r.enabled = true;
			}
			_currentlyActive = true;
		}
		if(GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<Intersection>(this))
		{
			GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance<Intersection>(this).unregisterObject(this);
		}
	}

	protected override void onStart()
	{
		// Visits each unordered street pair once (t > i) and stores the crossing length under both
		// orders, with the lane key swapped to match.
		for(int i = 0; i < connectedStreets.Count; i++)
		{
			var currentInfo = connectedStreets[i];

			if(currentInfo.interSplineLength == null)
			{
				currentInfo.interSplineLength = new Dictionary<StreetInfo, Dictionary<int, float>>();
			}

			for(int t = i + 1; t < connectedStreets.Count; t++)
			{
				var targetInfo = connectedStreets[t];

				if(targetInfo.interSplineLength == null)
				{
					targetInfo.interSplineLength = new Dictionary<StreetInfo, Dictionary<int, float>>();
				}

				currentInfo.interSplineLength[targetInfo] = new Dictionary<int, float>();
				targetInfo.interSplineLength[currentInfo] = new Dictionary<int, float>();

				for(int laneIndexFrom = 0; laneIndexFrom < currentInfo.street.getLaneCount(); laneIndexFrom++)
				{
					Vector3 startPos;
					Vector3 endPos;
					Vector3 startTangent;
					Vector3 endTangent;

					getLaneSamplePoints(currentInfo, false, laneIndexFrom, out startPos, out startTangent, out endPos, out endTangent);

					for(int laneIndexTo = 0; laneIndexTo < targetInfo.street.getLaneCount(); laneIndexTo++)
					{
						Vector3 startPosTarget;
						Vector3 startTangentTarget;
						getLaneSamplePoints(targetInfo, true, laneIndexTo, out startPos, out startTangent, out startPosTarget, out startTangentTarget);

						float length = 0;
						// Length is approximated by summing straight distances between consecutive
						// points the segment iterator reports, using 0.5 as its step argument.
						PathInterpolator.iterateBicubicSplineBySegment(startPosTarget, startTangentTarget * splineTangentScale,
                                                                   endPos, endTangent * splineTangentScale, 
								(a, b)=>
								{
									length += Vector3.Distance(a, b);
								}, 
								0.5f);
						currentInfo.interSplineLength[targetInfo][getDoubleLaneIndex(laneIndexFrom, laneIndexTo)] = length;
						targetInfo.interSplineLength[currentInfo][getDoubleLaneIndex(laneIndexTo, laneIndexFrom)] = length;
					}
				}
			}

			// Connection spline per lane, from the street sample point to the connection point,
			// using the street's own tangent scale.
			currentInfo.connSplineLengthPerLane = new Dictionary<int, float>();

			for(int laneIndex = 0; laneIndex < currentInfo.street.getLaneCount(); laneIndex++)
			{
				float length = 0;
				Vector3 startPos;
				Vector3 endPos;
				Vector3 startTangent;
				Vector3 endTangent;
				getLaneSamplePoints(currentInfo, true, laneIndex, out startPos, out endTangent, out endPos, out startTangent);
				PathInterpolator.iterateBicubicSplineBySegment(startPos, endTangent * currentInfo.connectionTangentScale,
						endPos, startTangent * currentInfo.connectionTangentScale, 
						(a, b)=>
						{
							length += Vector3.Distance(a, b);
						}, 
						0.5f);
				currentInfo.connSplineLengthPerLane[laneIndex] = length;
			}
		}

		// Built last; it reads only lane connections and street directions, not the spline
		// lengths.
		updateYieldConnections();
	}

	protected override void onDestroy()
	{
		_allIntersections.Remove(this);
	}

	private enum CardinalDir
	{
		South,
		East,
		North,
		West
	}

	private class ConnectionInfo
	{
		public Intersection.TurnDir turnDir;
		public CardinalDir fromDir;
		public bool priorityConnection;
		public ConnectionID connectionID;
		public bool toSingleLane;
	}

	private static Dictionary<CardinalDir, StreetInfo> _tmpConnectionsA = new Dictionary<CardinalDir, StreetInfo>();
	private static Dictionary<CardinalDir, StreetInfo> _tmpConnectionsB = new Dictionary<CardinalDir, StreetInfo>();
	/// <summary>
	/// Shared temporaries cleared at the start of every yield rebuild. ConnectionInfo is a
	/// reference type, so each target adds an entry even if its connection ID repeats, and repeats
	/// merge into one yield set.
	/// </summary>
	private static HashSet<ConnectionInfo> _tmpConnections = new HashSet<ConnectionInfo>();
	/// <summary>
	/// For each lane connection, collects the connections from other approach directions it must
	/// wait for. Directions are relative to the first connected street, which counts as South.
	/// </summary>
	private void updateYieldConnections()
	{
		_connectionsToYieldOn.Clear();
		_tmpConnectionsA.Clear();
		_tmpConnectionsB.Clear();
		_tmpConnections.Clear();

		StreetInfo firstInfo = null;
		foreach(var streetInfo in connectedStreets)
		{
			if(firstInfo == null)
			{
				firstInfo = streetInfo;
			}
			foreach(var conns in streetInfo.connectionsPerLane)
			{
				if(conns.targets == null)
					continue;
				foreach (var target in conns.targets)
				{
					var newConn = new ConnectionInfo();
					newConn.turnDir = target.turnDir;
					newConn.fromDir = getCardinalDir(firstInfo, streetInfo);
					newConn.priorityConnection = streetInfo.priorityStreet;
					newConn.connectionID = getConnectionID(streetInfo.street, conns.fromLane, target.toStreet);
					newConn.toSingleLane = target.toStreet.getLaneCount() <= 2;
					_tmpConnections.Add(newConn);
				}
			}
		}

		foreach(var conn in _tmpConnections)
		{
			if(!_connectionsToYieldOn.ContainsKey(conn.connectionID))
			{
				_connectionsToYieldOn[conn.connectionID] = new HashSet<ConnectionID>();
			}

			foreach(var toYield in _tmpConnections)
			{
				if(conn == toYield || conn.fromDir == toYield.fromDir)
				{
					continue;
				}

				bool shouldYield = false;
				// Approach of the other connection relative to this one: from South (0) against
				// East (1) gives (1 - 0 + 4) % 4 = 1, East, while North (2) against South gives 2,
				// the opposite side.
				var relDir = getRelCardinalDir(conn.fromDir, toYield.fromDir);

				// incomingWins holds unless this connection has priority and the other does not;
				// currentConnGivesWay holds only when this one lacks priority and the other has
				// it.
				bool incomingWins = !conn.priorityConnection || toYield.priorityConnection;
				bool currentConnGivesWay = !conn.priorityConnection && toYield.priorityConnection;

				switch (conn.turnDir) 
				{
					// Right turns wait only when giving way: for straight traffic from the West
					// side or left turns from the opposite side.
					case TurnDir.Right:
					{
						if(currentConnGivesWay)
						{
							if(relDir == CardinalDir.West && toYield.turnDir == TurnDir.Straight)
							{
								shouldYield = true;
							}
							else if(relDir == CardinalDir.North && toYield.turnDir == TurnDir.Left)
							{
								shouldYield = true;
							}
						}
					}
					break;
					// Straight traffic yields to the East side unless it alone has priority. When
					// giving way, it also yields to the West side unless that side turns right,
					// and to opposite left turns.
					case TurnDir.Straight:
					{
						if(incomingWins && relDir == CardinalDir.East)
						{
							shouldYield = true;
						}
						else if(currentConnGivesWay)
						{
							if(relDir == CardinalDir.West && toYield.turnDir != TurnDir.Right)
							{
								shouldYield = true;
							}
							else if(relDir == CardinalDir.North && toYield.turnDir == TurnDir.Left)
							{
								shouldYield = true;
							}
						}
					}
					break;
					// Left turns yield to the East side unless that side turns right. They also
					// yield to opposite straight traffic, or opposite right turns into a target
					// with two lanes or fewer. When giving way they yield to the West side unless
					// it turns right.
					case TurnDir.Left:
					{
						if(incomingWins && relDir == CardinalDir.East)
						{
							if(toYield.turnDir != TurnDir.Right)
							{
								shouldYield = true;
							}
						}
						else if(incomingWins && relDir == CardinalDir.North)
						{
							if(toYield.turnDir == TurnDir.Straight || (toYield.toSingleLane && toYield.turnDir == TurnDir.Right))
							{
								shouldYield = true;
							}
						}
						else if(currentConnGivesWay && relDir == CardinalDir.West && (toYield.turnDir != TurnDir.Right))
						{
							shouldYield = true;
						}
					}
					break;
				}

				if(shouldYield)
				{
					_connectionsToYieldOn[conn.connectionID].Add(toYield.connectionID);
				}
			}
		}
	}

	/// <summary>
	/// Classifies a street by the signed angle between connection directions around the up axis:
	/// under 45 degrees is South, over 135 is North, otherwise 90 gives West and -90 gives East.
	/// </summary>
	private CardinalDir getCardinalDir(StreetInfo southStreet, StreetInfo street)
	{
		float angle = HelperFunctions.signedAngle(southStreet.connectionStartDir, street.connectionStartDir, Vector.Up);
		if(HelperFunctions.abs(angle) < 45)
		{
			return CardinalDir.South;
		}
		else if(HelperFunctions.abs(angle) > 135)
		{
			return CardinalDir.North;
		}
		else
		{
			if(angle > 0)
			{
				return CardinalDir.West;
			}
			else
			{
				return CardinalDir.East;
			}
		}
	}

	private CardinalDir getRelCardinalDir(CardinalDir refDir, CardinalDir otherDir)
	{
		return (CardinalDir) (((int)otherDir - (int)refDir + 4) % 4);
	}

	/// <summary>
	/// Returns a lane's point at the street start and at the connection point, each shifted
	/// sideways by the lane offset. The sideways direction is the cross product of up and the
	/// street direction, flipped by the outgoing factor; incoming flips both tangents, and a
	/// negative lane index gives no offset.
	/// </summary>
	private void getLaneSamplePoints(StreetInfo info, bool incoming, int laneIndex, out Vector3 streetSample, out Vector3 streetTangent, out Vector3 connSample, out Vector3 connTangent)
	{
		float incomingFactor = incoming ? -1 : 1;
		float laneOffset = laneIndex >= 0 ? info.street.getLaneOffset(laneIndex) : 0;

		streetTangent = info.streetStartDir * incomingFactor;
		Vector3 offsetDir = Vector3.Cross(Vector.Up, info.streetStartDir).normalized * info.outgoingForwardFactor;
		streetSample = info.streetStartPos + offsetDir * laneOffset;

		connTangent = info.connectionStartDir * incomingFactor;
		Vector3 connOffsetDir = Vector3.Cross(Vector.Up, info.outgoingForwardFactor * info.connectionStartDir).normalized;
		connSample = info.connectionStartPos + connOffsetDir * laneOffset;
	}

	/// <summary>
	/// Maps a distance along the full path to one of three segments: approach, crossing and leave.
	/// With lengths 4, 10 and 5, a distance of 9 lands in the crossing at (9 - 4) / 10 = 0.5.
	/// Beyond the end the leave segment is clamped at 1, and invalid lanes or the same street
	/// return zero position and tangent.
	/// </summary>
	public Vector3 sampleIntersectionSpline(StreetInfo from, int fromLane, StreetInfo to, int toLane, float sampleDistance, out Vector3 tangent)
	{
		tangent = Vector.Zero;
		if(from == to)
			return Vector.Zero;

		if(fromLane < 0 || fromLane >= from.street.getLaneCount())
			return Vector.Zero;
		
		if(toLane < 0 || toLane >= to.street.getLaneCount())
			return Vector.Zero;

		float oldConnSplineLen = getConnectionSplineLength(from, fromLane);
		float newConnSplineLen = getConnectionSplineLength(to, toLane);
		float interSplineLen = getIntersectionSplineLength(from, fromLane, to, toLane);
		Vector3 startPos;
		Vector3 endPos;
		Vector3 startTangent;
		Vector3 endTangent;

		float tangentFactor = 1;

		float sample = 0;
		if(sampleDistance < oldConnSplineLen)
		{
			sample = Mathf.Clamp01(sampleDistance / oldConnSplineLen);
			getLaneSamplePoints(from, true, fromLane, out startPos, out startTangent, out endPos, out endTangent);
			tangentFactor = from.connectionTangentScale;
		}
		else if(sampleDistance < oldConnSplineLen + interSplineLen)
		{
			sample = Mathf.Clamp01((sampleDistance - oldConnSplineLen) / interSplineLen);
			Vector3 x, y;
			getLaneSamplePoints(from, true, fromLane, out x, out y, out startPos, out startTangent);
			getLaneSamplePoints(to, false, toLane, out x, out y, out endPos, out endTangent);
			tangentFactor = splineTangentScale;
		}
		else
		{
			sample = Mathf.Clamp01((sampleDistance - oldConnSplineLen - interSplineLen) / newConnSplineLen);
			getLaneSamplePoints(to, false, toLane, out endPos, out endTangent, out startPos, out startTangent);
			tangentFactor = to.connectionTangentScale;
		}

		return PathInterpolator.cubicHermiteSpline(startPos, startTangent * tangentFactor, endPos, endTangent * tangentFactor, sample, out tangent);
	}
	#endregion

	#region Control list
	/// <summary>
	/// Vehicles queue here and are applied only in updateControlledVehicleList, so the behavior
	/// changes happen on the repeating update rather than during the caller's call.
	/// </summary>
	private HashSet<VehicleNPC> _vehiclesToAdd = new HashSet<VehicleNPC>();
	private HashSet<VehicleNPC> _vehiclesToRemove = new HashSet<VehicleNPC>();

	private void updateControlledVehicleList()
	{
		foreach(var v in _vehiclesToAdd)
		{
			if(v == null)
				continue;
			if(_vehiclesOnIntersection.Contains(v))
				continue;
			// The shared intersection AI is added as a behavior once per stay; a vehicle already
			// in the set is skipped, so it never gets the behavior twice.
			v.addBehavior(_vehIntersectionAI);
			_vehiclesOnIntersection.Add(v);
		}
		_vehiclesToAdd.Clear();

		foreach(var v in _vehiclesToRemove)
		{
			if(v == null)
				continue;
			v.removeBehavior(_vehIntersectionAI);
			_vehiclesOnIntersection.Remove(v);
		}
		_vehiclesToRemove.Clear();
	}

	/// <summary>
	/// Cancels any pending removal, so the last add or remove call before the flush wins.
	/// </summary>
	public void addVehicleNPC(VehicleNPC v)
	{
		_vehiclesToRemove.Remove(v);
		_vehiclesToAdd.Add(v);
	}

	public void removeVehicleNPC(VehicleNPC v)
	{
		_vehiclesToAdd.Remove(v);
		_vehiclesToRemove.Add(v);
	}
    #endregion

	#region Lod System
	/// <summary>
	/// Renderers change only when the level crosses deactivateOnLODLevel in either direction, so
	/// repeated calls at the same side do nothing.
	/// </summary>
	public void updateObject(int lodLevel)
	{
		if(_currentlyActive)
		{
			if(lodLevel >= deactivateOnLODLevel)
			{
				foreach(var r in _renderers)
				{
					r.enabled = false;
				}
				_currentlyActive = false;
			}
		}
		else
		{
			if(lodLevel < deactivateOnLODLevel)
			{
				foreach(var r in _renderers)
				{
					r.enabled = true;
				}
				_currentlyActive = true;
			}
		}
	}

	public Vector3 getPosition()
	{
		return transform.position;
	}

	/// <summary>
	/// Union of the collected renderers' bounds; with no renderers an empty default Bounds is
	/// returned. Relies on onEnable having filled the renderer set.
	/// </summary>
	public Bounds getAABB()
	{
		Bounds? aabb = null;
		foreach(var r in _renderers)
		{
			if(aabb == null)
				aabb = r.bounds;
			else
			{
				var tmp = aabb.Value;
				tmp.Encapsulate(r.bounds);
				aabb = tmp;
			}
		}
		return aabb ?? new Bounds();
	}
	#endregion
}
