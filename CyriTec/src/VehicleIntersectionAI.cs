using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/// <summary>
/// Per-intersection behavior. It picks a route for each NPC vehicle entering the junction and
/// drives it along the junction spline. It also tracks which vehicles wait on each incoming
/// connection and which occupy each lane connection.
/// </summary>
public class VehicleIntersectionAI : Behavior
{
	public class VehicleInfo
	{
		public bool isEmergencyVehicle;
		public VehicleNPC vehicle;
		public Intersection.StreetInfo fromStreet;
		public int fromLane;
		public Intersection.StreetInfo toStreet;
		public int toLane;
		public int indicatorTurnInput;
		
		public Intersection.ConnectionID incomingIndex;
		public Intersection.ConnectionID connectionIndex;
		
		public float totalSplineLength;
		public float interStartLength;
		public float interCenter;
		public float interEndPieceStartDist;
		
		public float currDistance;
		public Vector3 currWaypoint;
		public Vector3 currWaypointTangent;
		public Vector3 currWaypointBiTangent;
		
		public VehicleInfo(VehicleNPC veh)
		{
			vehicle = veh;
			isEmergencyVehicle = veh is VehicleEmergencyNPC;
		}
		
		/// <summary>
		/// With dst 0 this only samples the waypoint and leaves the vehicle's road state untouched,
		/// which is how addedToPuppet initialises it.
		/// </summary>
		public void setSplineDistance(float dst, Intersection inter)
		{
			currDistance = dst;
			currWaypoint = inter.sampleIntersectionSpline(fromStreet, fromLane, toStreet, toLane, currDistance, out currWaypointTangent);
			currWaypointTangent.Normalize();
			currWaypointBiTangent = HelperFunctions.cross(Vector.Up, currWaypointTangent);

			if (dst > 0)
			{
				vehicle.setOnRoadSpline(false);
				// Off-road only strictly inside the middle piece, between the entry piece end and
				// the exit piece start.
				vehicle.setOffRoad(dst > interStartLength && dst < interEndPieceStartDist);
			
				// Before interCenter the vehicle reports the from-street and lane, with tangents
				// negated; after it, the to-street.
				int onStreetID = dst < interCenter ? fromStreet.street.ID : toStreet.street.ID;
				Vector3 tangent = currWaypointTangent * (dst < interCenter ? -fromStreet.outgoingForwardFactor : toStreet.outgoingForwardFactor);
				Vector3 biTangent = currWaypointBiTangent * (dst < interCenter ? -fromStreet.outgoingForwardFactor : toStreet.outgoingForwardFactor);
				int onStreetLaneIndex = (dst < interCenter) ? fromLane : toLane;
				vehicle.updateSplineInfo(currWaypoint, tangent, biTangent, onStreetID, onStreetLaneIndex);
			}
		}

		/// <summary>
		/// Both streets must be priority streets. A turn from a priority street onto a side street
		/// does not count.
		/// </summary>
		public bool isPriorityCar()
		{
			return fromStreet.priorityStreet && toStreet.priorityStreet;
		}
	}
	
	private const float impatientHonkingCooldown = 7f;
	private const float impatientHonkingProbability = 0.1f;

	private Intersection _parent;
	private Dictionary<Puppet, VehicleInfo> _infos = new Dictionary<Puppet, VehicleInfo>();
	
	private Dictionary<Intersection.ConnectionID, HashSet<VehicleInfo>> _incomingInfos = new Dictionary<Intersection.ConnectionID, HashSet<VehicleInfo>>();
	private Dictionary<Intersection.ConnectionID, HashSet<Vehicle>> _vehiclesOnLaneConnections = new Dictionary<Intersection.ConnectionID, HashSet<Vehicle>>();
	
	private List<WeightedSet.IBaseType> _tmpWeightedSet = new List<WeightedSet.IBaseType>(8);

	public VehicleIntersectionAI(Intersection parent) : base(0)
	{
		_parent = parent;
	}

	/// <summary>
	/// Returns a vehicle registered on any connection this one must yield to, or null if nothing is
	/// registered or there is no yield list.
	/// </summary>
	private Vehicle isCrossingConnectionOccupied(Intersection.ConnectionID connection)
	{
		HashSet<Intersection.ConnectionID> connectionsToYieldOn = _parent.getConnectionsToYieldOn(connection);
		if (connectionsToYieldOn == null || connectionsToYieldOn.Count == 0)
			return null;

		foreach (Intersection.ConnectionID conn in connectionsToYieldOn)
		{
			HashSet<Vehicle> vehiclesOnConn;
			if(_vehiclesOnLaneConnections.TryGetValue(conn, out vehiclesOnConn) && vehiclesOnConn.Count > 0)
			{
				return HelperFunctions.getFirst(vehiclesOnConn);
			}
		}
		return null;
	}

	
	public override bool isInputBehavior() { return false; }
	
	public HashSet<VehicleInfo> getIncomingVehicles(Intersection.ConnectionID connection)
	{
		HashSet<VehicleInfo> result;
		_incomingInfos.TryGetValue(connection, out result);
		return result;
	}
	
	public Dictionary<Puppet, VehicleInfo>.ValueCollection getVehicleInfos()
	{
		return _infos.Values;
	}


	public override void addedToPuppet(Puppet pup)
	{
		VehicleNPC v = pup as VehicleNPC;
		if (v == null) 
			return;
		
		var info = new VehicleInfo(v);
		
		// A vehicle on an unconnected street is never added to _infos, so executeOn later logs and
		// drops this behavior.
		info.fromStreet = _parent.connectedStreets.Find(x => x.street == v.getOnStreet());
		if (info.fromStreet == null)
		{
			Debug.LogError("The vehicle (" + v + ") is not on a street that is connected to this intersection: " + _parent, _parent.gameObject);
			Debug.LogError("This is the vehicle: " + _parent, v);
			Debug.Break();
			return;
		}
		
		info.fromLane = v.getLaneIndex();
		
		// for now, determine the toStreet randomly
		_tmpWeightedSet.Clear();
		var currLaneConnections = info.fromStreet.connectionsPerLane.Find(x => x.fromLane == info.fromLane);
		if (currLaneConnections != null)
		{
			foreach (var t in currLaneConnections.targets)
			{
				var s = _parent.connectedStreets.Find(x => x.street == t.toStreet);
				if (s != null)
				{
					_tmpWeightedSet.Add(s);
				}
				else
				{
					Debug.LogWarning("Target street was not found in connected streets!", t.toStreet);
				}
			}
		}
		
		var targetStreet = WeightedSet.selectRandom(_tmpWeightedSet) as Intersection.StreetInfo;	
		//emergency collisions will also occur if the fire trucks turn, since there is no good solution on how the cars should move otherwise
		if (info.isEmergencyVehicle && targetStreet != null && currLaneConnections != null)
		{
			// Emergency vehicles reroll once if the first pick turns. The second pick is kept even
			// if it also turns, which only biases them towards going straight.
			var targetTurnDir = currLaneConnections.targets.Find(x => x.toStreet == targetStreet.street);
			//only do another random roll if the first one was a turn
			if (targetTurnDir.turnDir != Intersection.TurnDir.Straight)
			{
				targetStreet = WeightedSet.selectRandom(_tmpWeightedSet) as Intersection.StreetInfo;
			}
		}
		
		if (targetStreet != null)
		{
			info.toStreet = targetStreet;

			if (currLaneConnections != null)
			{
				Intersection.LaneTargets lane = currLaneConnections.targets.Find(x => x.toStreet == targetStreet.street);
				//since these are authored manually, they might not contain all streets
				if (lane != null)
				{
					info.toLane = HelperFunctions.getRandom(lane.toLanes, false);
					//find the inner most lane for an emergency vehicle
					if (v is VehicleEmergencyNPC)
					{
						// Emergency vehicles take the lane with the smallest index ×
						// outgoingForwardFactor. With lanes {0,1,2} that is lane 0 for factor 1
						// and lane 2 for factor -1.
						foreach (int e in lane.toLanes)
						{
							if ((e * info.toStreet.outgoingForwardFactor) < (info.toLane * info.toStreet.outgoingForwardFactor))
							{
								info.toLane = e;
							}
						}
					}
					// determine indicator state of the car
					switch (lane.turnDir)
					{
						// +1 right, -1 left, 0 straight.
						case Intersection.TurnDir.Right: info.indicatorTurnInput = 1; break;
						case Intersection.TurnDir.Left: info.indicatorTurnInput = -1; break;
						default: info.indicatorTurnInput = 0; break;
					}
				}
			}
			
			info.incomingIndex = _parent.getConnectionID(info.fromStreet, info.fromLane, null);
			info.connectionIndex = _parent.getConnectionID(info.fromStreet, info.fromLane, info.toStreet);
			// Spline layout: entry piece [0, interStartLength], exit piece
			// [interEndPieceStartDist, total]. E.g. entry 10, total 40, exit piece 8 gives
			// end-piece start 32 and centre 21.
			info.interStartLength = _parent.getConnectionSplineLength(info.fromStreet, info.fromLane);
			info.totalSplineLength = _parent.getTotalSplineLength(info.fromStreet, info.fromLane, info.toStreet, info.toLane);
			info.interEndPieceStartDist = info.totalSplineLength - _parent.getConnectionSplineLength(info.toStreet, info.toLane);
			info.interCenter = 0.5f * (info.interStartLength + info.interEndPieceStartDist);
			info.setSplineDistance(0f, _parent);
		
			HashSet<VehicleInfo> incomingSet;
			if (!_incomingInfos.TryGetValue(info.incomingIndex, out incomingSet))
			{
				_incomingInfos[info.incomingIndex] = incomingSet = new HashSet<VehicleInfo>();
			}
			incomingSet.Add(info);

			// Only one emergency vehicle per intersection is tracked; a later one overwrites it
			// after a warning.
			if (info.isEmergencyVehicle)
			{
				var emVehInfo = _parent.getEmergencyVehicleInfo();
				if (emVehInfo.vehicle != null)
				{
					Debug.LogWarning("There was already an emergency vehicle registered on this intersection!", v);
				}
				emVehInfo.vehicle = v;
				emVehInfo.connection.fromStreet = info.fromStreet.street.ID;
				emVehInfo.connection.fromLane = info.fromLane;
			}
		}
		else
		{
			Debug.LogError("No suitable target street could be found for " + v + " on intersection " + _parent + ". You might want to update the intersection links.", _parent.gameObject);
			// Without a target the vehicle is destroyed and never stored, so removedFromPuppet
			// finds no info for it.
			pup.removeBehavior(this);
			GameObject.Destroy(pup.gameObject);
			return;
		}
		
		_infos[pup] = info;
	}
	
	public override void removedFromPuppet(Puppet pup)
	{
		VehicleNPC v = pup as VehicleNPC;
		if (v == null) return;
		
		VehicleInfo info = null;
		if (_infos.TryGetValue(pup, out info))
		{
			// Places the vehicle on the target street and lane before it resumes normal road
			// driving.
			v.findOnStreetPos(info.toStreet.street);
			v.setLaneIndex(info.toLane);
			_infos.Remove(pup);

			if (info.fromStreet.crosswalk) info.fromStreet.crosswalk.unregisterVehicle(v);
			if (info.toStreet.crosswalk) info.toStreet.crosswalk.unregisterVehicle(v);
			
			unregisterFromLaneConnection(v, info.connectionIndex);
			
			HashSet<VehicleInfo> incomingSet = getIncomingVehicles(info.incomingIndex);
			if (incomingSet != null)
			{
				incomingSet.Remove(info);
			}			
		}
		
		// release emergency vehicle, if it was
		var emVeh = _parent.getEmergencyVehicleInfo();
		// Checked even without stored info, so the emergency slot is always released for this
		// vehicle.
		if (emVeh.vehicle == v)
		{
			emVeh.vehicle = null;
		}

		// release from intersection mode, so we can continue driving in normal traffic
		v.setOnRoadSpline(true);
		v.setOffRoad(false);
	}

	public override bool executeOn(Puppet pup, float dt)
	{
		base.executeOn(pup, dt);
		VehicleNPC v = pup as VehicleNPC;
		if (v == null) return false;

		VehicleInfo info = null;
		if (!_infos.TryGetValue(pup, out info))
		{
			Debug.LogError("Puppet not found in data!", pup);
			pup.removeBehavior(this);
			return false;
		}

		//never have the handbrake on for a traffic car
		v.setHandbrakeInput(0f);
		
		//use a while loop here to handle changing to n streets in one step (since the factor of getMinDistToStop only works for small spline lengths)
		int wtf = 0;
		// Advances the waypoint in quarter sampling steps until it is more than 0.85 ahead of the
		// vehicle front. The 100-step cap guards against a spline that never gets ahead.
		while (Vector3.Dot(info.currWaypoint - v.getFrontCenterBottom(), v.getForwardDirection()) <= 0.85f)
		{
			// increment waypoint for driving out of intersection
			info.setSplineDistance(info.currDistance + Config.data.maxVehicleForwardSamplingDistance * 0.25f, _parent);
			if (info.currDistance >= info.totalSplineLength)
			{
				_parent.removeVehicleNPC(v);
				break;
			}
			if (++wtf > 100)
			{
				Debug.LogWarning("VehicleIntersectionAI was most likely in an infinite loop! " + v.name, _parent);
				break;
			}
		}
		
		// set speed limit near junction
		float speed = v.getCurrMaxSpeed();
			
		// calculate an offset, such that the braking is done early before reaching the junction itself
		float speedLimitAtConn = info.interStartLength + 3f;
			
		// Drive slower when we are closing in
		var emVeh = _parent.getEmergencyVehicleInfo();
		// Slowing applies only before the exit piece, never while an emergency vehicle is
		// registered, and never for priority-to-priority routes without traffic lights.
		if (info.currDistance < info.interEndPieceStartDist)
		{
			if (emVeh.vehicle == null)
			{
				// disable speed reduction for priority streets, but not with traffic lights (or if there is heavy traffic somewhere)
				if (!info.isPriorityCar() || _parent.hasTrafficLights())
				{
					//apply closing in speed factor
					speed *= _parent.closingInSpeedFactor;
				}
			}
			
			//always show blinker even if inside the intersection
			v.setIndicator(info.indicatorTurnInput);
		}
		else
		{
			v.setIndicator(0);
		}

		if (info.currDistance > info.interCenter)
		{
			// Past the centre the vehicle leaves its incoming set, so vehicles behind it no longer
			// wait on its yield state.
			_incomingInfos[info.incomingIndex].Remove(info);
		}
		else if (info.isEmergencyVehicle)
		{
			//switch lights to green if they can be controlled (also adapts lights for turns)
			_parent.forceGreen(info.fromStreet);
		}

		//"GO" command if vehicle will drive into the intersection after next frame
		bool branch1IsNotBlocked = (info.currDistance < info.interEndPieceStartDist) && ((info.currDistance + 2 * v.getForwardSpeed()) > (info.interStartLength - 3.0f)); // heuristic hack

		bool isBlocked = false;
		Vehicle blockingVehicle = null;
		bool yieldedPrematurely = false;

		// check for emergency vehicle approaching
		if (info.currDistance < speedLimitAtConn)
		{
			if (!info.isEmergencyVehicle)
			{
				//check for emergency vehicle that is approaching, 
				//also check if approaching emergency vehicle drives from a conflicting road
				if (emVeh.vehicle != null)
				{
					//yield on vehicle that is not coming from our intersection road or is coming from a perpendicular direction
					if ((emVeh.connection.fromStreet != info.fromStreet.street.ID) || (emVeh.connection.fromLane != info.fromLane))
					{
						blockingVehicle = emVeh.vehicle;
						isBlocked = true;
					}
				}
				
				//check for incoming traffic when you want to go from a non-forcefully-green street
				if (!isBlocked && info.currDistance < info.interStartLength && emVeh.vehicle == null && _parent.hasTrafficLights()
					&& !_parent.hasGreen(info.fromStreet))
				{
					isBlocked = true;
				}
			}

			if (!isBlocked)
			{
				// check if there is some traffic at the connection we drive to, and add heutistic to decrease risk of deadlocks
				blockingVehicle = isCrossingConnectionOccupied(info.connectionIndex);
				if (blockingVehicle != null)
				{
					yieldedPrematurely = true;
					VehicleNPC blockingVehicleNPC = blockingVehicle as VehicleNPC;
					// Follows the yield chain. If it leads back to this vehicle, yielding
					// prematurely would deadlock both, so it is cancelled.
					while (blockingVehicleNPC != null)
					{
						blockingVehicleNPC = blockingVehicleNPC.getYieldingForVehicle() as VehicleNPC;
						if (blockingVehicleNPC == v)
						{
							Debug.Log("YIELD-LOOP!! should actually not happen, since yielding vehicles don't register on connection, thus no-one can yield for them", v);
							yieldedPrematurely = false;
							break;
						}
					}
				}
			}
		}

		//update crosswalk sockets (register when inside the intersection, unregister when driving out)
		if (info.fromStreet.crosswalk)
		{
			if (info.currDistance < info.interEndPieceStartDist)
			{
				info.fromStreet.crosswalk.registerVehicle(v);
			}
			else
			{
				info.fromStreet.crosswalk.unregisterVehicle(v);
			}
		}

		if (info.toStreet.crosswalk)
		{
			// register early, so that the pedestrians don't do a poor turn
			if (info.currDistance + v.getMinDistToStop() > info.interStartLength)
			{
				info.toStreet.crosswalk.registerVehicle(v);
			}
		}
		
		// handle intersection switching
		// the turning will already be calculated on RoadVehiclePath, therefore reduce complexity and don't do it here.
		if (isBlocked || yieldedPrematurely)
		{
			// come to a full stop at the junction
			float diff = isBlocked ? info.interStartLength : speedLimitAtConn;
			// Linear ramp towards the stop point. E.g. interStartLength 10, tolerance 1,
			// currDistance 4, blocked: (10-1-4)/10 = 0.5 × speed.
			speed *= Mathf.Clamp01((diff - getStopTolerance(v, 1f) - info.currDistance) / info.interStartLength);
			// do not switch to the next street 
			branch1IsNotBlocked = false;
			
			//store if the car yields on an emergency vehicle or just early to the next street
			v.setYieldState(isBlocked ? VehicleNPC.YieldState.YieldCritical : VehicleNPC.YieldState.YieldPrematurely, blockingVehicle);
		}
		else
		{
			v.setYieldState(VehicleNPC.YieldState.Drive, null);
		}

		if (info.currDistance < speedLimitAtConn)
		{
			// the actual driving part
			if (branch1IsNotBlocked)
			{
				// do not switch to the next street if any vehicle is starting behind us
				if (v.getLimitingVehicle() is Bus && v.getLimitingVehicle().getForwardSpeed() <= 0f)
				{
					//if no movement will happen because the tolerance is too big, do not consider a bus
					branch1IsNotBlocked = false;
				}
				else
				{
					// Any vehicle ahead on the same incoming connection that is not driving keeps
					// this one from entering.
					foreach (var otherInfo in _incomingInfos[info.incomingIndex])
					{
						if (otherInfo == info) continue;
	
						//if there is a vehicle in front of the evaluated vehicle that is not driving, dont leave the lane
						if (info.currDistance < otherInfo.currDistance && otherInfo.vehicle != null
							&& otherInfo.vehicle.getYieldState() != VehicleNPC.YieldState.Drive)
						{
							branch1IsNotBlocked = false;
							break;
						}
					}
				}
			}
		}

		// register/unregister on connection-to-next-next-lane, i.e. mark the intersection as used. Also used to prevent collisions within it.
		if (branch1IsNotBlocked)
		{
			// Registration is what makes crossing traffic yield through
			// isCrossingConnectionOccupied. Vehicles not entering stay unregistered, so nobody
			// yields for them.
			registerOnLaneConnection(v, info.connectionIndex);
		}
		else
		{
			unregisterFromLaneConnection(v, info.connectionIndex);
		}

		//do not overwrite the navigation bool before it took effect, otherwise the car can get stuck
		if (!v.isOnRoadSpline())
		{
			// While off the road spline the vehicle is steered straight to the waypoint and the
			// speed cap is not stored.
			v.moveToWaypoint(dt, speed, info.currWaypoint, info.currWaypointTangent);
			return true;
		}

		v.setCurrMaxSpeed(speed);
		return false;
	}

	private float getStopTolerance(Vehicle v, float min)
	{
		// E.g. min 1, stop distance 3 gives 3.5; stop distance 0 gives 1.
		return Mathf.Max(min, 0.5f * min + v.getMinDistToStop());
	}

	public void registerOnLaneConnection(Vehicle v, Intersection.ConnectionID connectionIndex)
	{
		HashSet<Vehicle> registeredSet;
		if (!_vehiclesOnLaneConnections.TryGetValue(connectionIndex, out registeredSet))
		{
			registeredSet = new HashSet<Vehicle>();
		}
		
		registeredSet.Add(v);
		// Stored again so a newly created set is kept.
		_vehiclesOnLaneConnections[connectionIndex] = registeredSet;
	}
	
	public void unregisterFromLaneConnection(Vehicle v, Intersection.ConnectionID connectionIndex)
	{
		HashSet<Vehicle> registeredSet;
		if (_vehiclesOnLaneConnections.TryGetValue(connectionIndex, out registeredSet))
		{
			registeredSet.Remove(v);
		}
	}

	public void cleanUpVehiclesList()
	{
		// remove empty references, if objects were destroyed
		foreach (var vehiclesSet in _vehiclesOnLaneConnections.Values)
		{
			if (vehiclesSet != null)
			{
				// Removes entries that compare equal to null, which for Unity objects includes
				// destroyed ones.
				vehiclesSet.RemoveWhere(x => x == null);
			}
		}
		
		foreach (var vehiclesInfoSet in _incomingInfos.Values)
		{
			if (vehiclesInfoSet != null)
			{
				vehiclesInfoSet.RemoveWhere(x => x == null);
			}
		}
	}

#if DEVELOPMENT_BUILD || UNITY_EDITOR
	public override void drawMonitorInfo(Puppet p)
	{
		base.drawMonitorInfo(p);
	}
#endif
}
