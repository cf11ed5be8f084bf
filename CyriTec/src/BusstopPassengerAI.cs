/*
 * Moves NPCs waiting at a bus stop and boards them onto the stop's boarding bus. Each added NPC
 * gets a Data record holding its waiting spot, facing, claimed door and last door distance, and
 * executeOn updates that record every tick. With no bus the NPC walks back to its spot. With a bus
 * it claims a door, walks to a point just outside it, and boards once the door has settled and no
 * better-placed passenger at that door remains. Boarding is aborted through the stop whenever no
 * door with a free passenger node is found.
 */
using UnityEngine;
using System.Collections.Generic;

public class BusstopPassengerAI : Behavior
{
	/// <summary>
	/// Half-width of the square that counts as standing at the door, and the base of the target
	/// offset: 0.5 m outside the door, or 1.25 m for wheelchairs.
	/// </summary>
	private const float            maxDoorDistForBoarding = 1f;

	private SmartBusstop           _busstop;
	private Dictionary<Puppet,Data>_targetData = new Dictionary<Puppet, Data>();
	/// <summary>
	/// Static scratch lists shared by all instances; getBestDoor clears them before each use.
	/// </summary>
	private static List<float>     _tmpZPositions = new List<float>(32);
	private static List<Pair<int,float>>_tmpDoors = new List<Pair<int,float>>(4);

	public BusstopPassengerAI(SmartBusstop busstop) : base(-15)
	{
		_busstop = busstop;
	}

	public override bool isInputBehavior()
	{
		return false;
	}

	public Dictionary<Puppet,Data> getTargetData()
	{
		return _targetData;
	}

	public override void addedToPuppet(Puppet pup)
	{
		CharacterNPC c = pup as CharacterNPC;

		if (c == null)
		{
			return;
		}

		// When moveToNewWaitingPos is set, the first tick fetches a free waiting-area point
		// instead of keeping the spot where the NPC was added.
		Data d = new Data();
			
		d.waitingPosition  = pup.getPosition();
		d.moveToNewWaitingPos = _busstop.wasLastPassengerRecruited();
		d.targetForward    = c.getForwardDirection();
		d.isDrunkPassenger = (pup is DrunkCharacterNPC);
		d.isWheelChair     = (pup is WheelChairNPC);

		_targetData[pup] = d;
	}

	public override void removedFromPuppet(Puppet pup)
	{
		Data d;

		if (_targetData.TryGetValue(pup, out d))
		{
			d.busDoor = -1;
		}

		_targetData.Remove(pup);

		CharacterNPC c = pup as CharacterNPC;
		if (c)
		{
			c.setDefaultStoppingDistance();
		}
	}

	public override bool executeOn(Puppet pup, float dt)
	{
		base.executeOn(pup, dt);
			
		CharacterNPC c = pup as CharacterNPC;

		if (c == null)
		{
			return false;
		}

		c.followPath(true);

		Data data = _targetData[pup];

		SmartBus bus = _busstop.getBoardingBus();

		if (bus != null)
		{
			c.setRoadWalkable();
		}

		if (data.moveToNewWaitingPos)
		{
			data.moveToNewWaitingPos = false;
			_busstop.waitingArea.getFreePoint(out data.waitingPosition, out data.targetForward);
		}

		if (bus)
		{
			// A claimed door that has filled up is released, so a new one is picked in the same
			// tick.
			if (data.busDoor >= 0 && !bus.doorHasFreeNode(data.busDoor))
			{
				data.busDoor = -1;
			}

			if (data.busDoor < 0)
			{
				// A special door that has no free node leads to -1 and an abort, not to
				// getBestDoor. getBestDoor is used only when no special door was assigned, for
				// example with no ramp, a taken wheelchair node or no front door.
				if (data.isWheelChair)
				{
					if (bus.getBus().hasRamp() && bus.isWheelChairNodeFree())
					{
						data.busDoor = bus.getBus().getDoorWithRamp();
					}
				}
				else if (data.isDrunkPassenger)
				{
					data.busDoor = bus.getBus().getFirstDoorOfType(Bus.DoorType.Front);
				}

				if (data.busDoor < 0)
				{
					data.busDoor = getBestDoor(c, bus);
				}
				else if (!bus.doorHasFreeNode(data.busDoor))
				{
					data.busDoor = -1;
				}

				if (data.busDoor < 0)
				{
					Debug.LogWarning("No suitable door with a free passenger node was found for " + c.name + "! Aborting.",c);
					_busstop.abortBoarding(c);
					return false;
				}

				data.moveToNewWaitingPos = false;
				c.clearPath();
			}

			if (data.busDoor >= 0 && !bus.isDoorUnboarding(data.busDoor))
			{
				Bus b                       = bus.getBus();
				Vector3 doorOutwardsDir     = b.getDoorOutwardsDir(data.busDoor);
				Vector3 point               = b.getDoorBottomPos(data.busDoor) + doorOutwardsDir * maxDoorDistForBoarding * 0.5f;

				if (data.isWheelChair)
				{
					if (!bus.isWheelChairNodeFree())
					{
						_busstop.abortBoarding(c);
						return false;
					}

					// Make wheelchair curves longer and therefore safer.
					point += doorOutwardsDir * (maxDoorDistForBoarding * 0.75f);
				}

				if (!bus.doorHasFreeNode(data.busDoor))
				{
					data.busDoor = -1;
				}
				else
				{
					c.setTempAvoidancePriorityRange(CharacterNPC.boardUnboardAvoidPriority);

					Vector3 diff = c.getPosition() - point;
					data.doorDistSquared = diff.sqrMagnitude;

					// Box test in door space: under 1 m outward from the point, with no inward
					// limit, and under 1 m sideways. Example: 0.8 m out and 0.5 m aside passes;
					// 1.2 m out fails.
					bool atCorrectPosition  = HelperFunctions.dot(diff, doorOutwardsDir) < maxDoorDistForBoarding
                        && HelperFunctions.abs(HelperFunctions.dot(diff, HelperFunctions.cross(doorOutwardsDir, Vector.Up))) < maxDoorDistForBoarding;

					if (atCorrectPosition)
					{
						// The extra 1.5 s after the door's last open/close change gives the door
						// time to settle.
						if (bus.isDoorBoardable(data.busDoor,c) && b.getLastDoorOpenChange(data.busDoor) + 1.5f < Time.time) // Waiting a little at least seems a good idea
						{
							// The loop ignores drunk passengers, those at other doors, and
							// wheelchairs unless this passenger is drunk. Against any remaining
							// passenger, a wheelchair or drunk passenger yields; otherwise the
							// smaller stored distance wins, and passengers not yet measured still
							// hold float.MaxValue.
							bool iAmTheOneChosen = true;

							//check whether we are the one who should board the bus first
							foreach (KeyValuePair<Puppet,Data> otherPassenger in _targetData)
							{
								if (otherPassenger.Key == c || otherPassenger.Key == null || otherPassenger.Value == null)
								{
									continue;
								}
								else if (otherPassenger.Value.isDrunkPassenger)
								{
									continue;
								}
								else if (!data.isDrunkPassenger && otherPassenger.Value.isWheelChair)
								{
									continue;
								}
								else if (otherPassenger.Value.busDoor != data.busDoor)
								{
									continue;
								}

								if (data.isWheelChair || data.isDrunkPassenger || otherPassenger.Value.doorDistSquared < data.doorDistSquared)
								{
									iAmTheOneChosen = false;
									break;
								}
							}

							if (iAmTheOneChosen)
							{
								// A wheelchair keeps requesting the ramp every tick and boards
								// only once the ramp is fully extended.
								if (data.isWheelChair && !bus.getBus().isRampFullyExtended())
								{
									((WheelChairNPC)c).requestRamp(bus, false);
								}
								else
								{
									bus.setDoorBusyBoarding(data.busDoor);
									_busstop.boardBus(c, data.busDoor);
									c.clearPath();
								}
							}
						}
						else
						{
							Vector3 dir = b.getDoorBottomPos(data.busDoor) - c.getPosition();
							dir.y = 0;
							c.setForwardDirection(dir.normalized, true);
						}
					}
					else if (!c.hasPath())
					{
						c.createPathTo(point);
					}
					else if (c.hasPath() && Vector3.SqrMagnitude(point - c.getPosition()) > 900f)
					{
						_busstop.abortBoarding(c);
						Debug.LogWarning(string.Format("A passenger was told to abort the boarding process, because his path to the busdoor was unreasonably long! {0}m", Vector3.Distance(point, c.getPosition())),c.gameObject);
					}
				} 
			}
			else
			{
				c.clearPath();
			}
		}
		else
		{
			if (Vector3.SqrMagnitude(data.waitingPosition - pup.getPosition()) > HelperFunctions.squared(3f))
			{
				c.createPathTo(data.waitingPosition);
			}

			c.setTempAvoidancePriorityRange(CharacterNPC.waitingAvoidancePriority);

			// A door claim left over from a bus that has gone is dropped, and the next tick
			// fetches a fresh waiting point.
			if (data.busDoor >= 0)
			{
				data.busDoor = -1;
				data.moveToNewWaitingPos = true;
				c.clearPath();
			}
		}

		if (!c.hasPath(0.2f))
		{
			c.setDoingNothing(true);
			c.setForwardInput(0f);
			c.setStrafeInput(0f);
			c.setForwardDirection(data.targetForward, true);
		}
		else
		{
			c.setDoingNothing(false);
		}

		return true;
	}

	/// <summary>
	/// Splits passengers among free doors by their order along the bus. Every tracked passenger is
	/// projected on the bus forward axis and the values are sorted; the requester's rank is the
	/// first index at or ahead of its own value. Free doors are sorted on the same axis, and door i
	/// takes ranks up to N*(i+1)/D. Example: 5 passengers and 3 doors give limits 1.67, 3.33 and 5.
	/// Rank 0 gets the rearmost door, ranks 1-2 the middle door and ranks 3-4 the front door.
	/// </summary>
	private int getBestDoor(CharacterNPC c, SmartBus bus)
	{
		float requesterPos;

		_tmpZPositions.Clear();

		Vector3 busPos = bus.getBus().getPosition();
		Vector3 busDir = bus.getBus().getForwardDirection();

		requesterPos = 0f;
		foreach (Puppet p in _targetData.Keys)
		{
			if (p == null)
			{
				continue;
			}

			float f = HelperFunctions.dot(busDir, p.getPosition() - busPos);
			_tmpZPositions.Add(f);

			if (p == c)
			{
				requesterPos = f;
			}
		}

		int numPassengers = _tmpZPositions.Count;

		if (numPassengers == 0)
		{
			return -1;
		}

		_tmpZPositions.Sort();

		int requesterSorting = _tmpZPositions.FindIndex(x => x >= requesterPos);

		//Gather doors with a free passenger node
		_tmpDoors.Clear();
		foreach (int root in bus.getRootNodes())
		{
			if (bus.rootHasFreeNode(root))
			{
				_tmpDoors.Add(new Pair<int,float>(root,HelperFunctions.dot(busDir, bus.getPassengerNode(root).position - busPos)));
			}
		}

		//Sort doors, so the ones at the front board the guys walking to the front first
		_tmpDoors.Sort((a,b)=>a.second.CompareTo(b.second));
			
		int numFreeDoors = _tmpDoors.Count;

		if (numFreeDoors == 0)
		{
			return -1;
		}

		int door = -1;
		if (numFreeDoors>1)
		{
			// We boared the busses nodes in a sorted order based on their position away from the busstop.
            // In this way there will be a gap between groups of people standing next to each other.

            // For example: Person 0 will get node 0 of the bus, Person 1 will get node 1 of the bus if person 1 is further away from the busstop at the end of the bus.
            // In this way passengers don't have to squeeze themselves between the doors in order to enter the already congested waiting area.
    			
			for (int i=0; i<numFreeDoors; ++i) 
			{
				float minNumberOfPrevPassengers = (float)_tmpZPositions.Count * ((float)(i+1) / (float)numFreeDoors) ; 
				if (requesterSorting+1 <= minNumberOfPrevPassengers)
				{
					door = _tmpDoors[i].first;
					break;
				}	
			}
		}
		else
		{
			door = _tmpDoors.first().first;
		}

		if (door<0)
		{
			return -1;
		}
			
		// Free doors were tracked by root node; the bus maps the chosen root back to its door
		// index.
		return bus.getDoorFromRootNode(door);
	}

	public class Data
	{
		public Vector3 waitingPosition = new Vector3();
		public Vector3 targetForward   = new Vector3();
		public bool isDrunkPassenger;
		public bool isWheelChair;
		public bool moveToNewWaitingPos = true;
		public int busDoor = -1;
		public float doorDistSquared = float.MaxValue;
	}
}
