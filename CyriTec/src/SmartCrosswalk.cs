/*
 * Coordinates pedestrians and vehicles at one crosswalk. Each slowUpdate attaches the passenger
 * behaviour to NPCs found by the child PassengerFinder whose path crosses the street, and detaches
 * it from NPCs no longer found. Subclasses report vehicles through processFoundVehicles, which
 * attaches the vehicle behaviour in the same way. Both lists are double-buffered in two-set arrays
 * whose current index flips each pass. checkSafetyState turns the tracked vehicles into the flags
 * read by isSafeToCross and isCrossingAllowed, and two generated nav mesh obstacles block the
 * crossing while it is neither safe nor in use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Random = UnityEngine.Random;

public abstract class SmartCrosswalk : GARRETRAMonoBehaviour
{
	/// <summary>
	/// Slack below which a vehicle counts as being on the crosswalk; it also widens the finder
	/// volume and the crossing-angle test.
	/// </summary>
	public const float vehicleSlackOnCrosswalk = 1f;
	public const float minVehicleSlackToStop   = 1.5f;
	public const float preferedVehicleSlackToStop = 2.5f;

	public float vehMaxSpeed    = 4f;
	public float vehicleDangerZone = 10f;

	protected Transform   _trans;
	private float         _minCrossingPathCosine;
	private float         _crosswalkTriggerWidth;
	private float         _halfStreetWidth = 1f;
	private int           _currCharacterSet;
	private NavMeshObstacle[] _obstacles = new NavMeshObstacle[2];
	private bool          _obstaclesEnabled;
	private HashSet<CharacterNPC>[] _processedNPCs = new HashSet<CharacterNPC>[2] {new  HashSet<CharacterNPC>(), new  HashSet<CharacterNPC>()};
	private PassengerFinder _passengerFinder;
	private Dictionary<CharacterNPC,Vector3> _crossingNPCs = new Dictionary<CharacterNPC, Vector3>();
	protected int         _currVehicleSet;
    protected HashSet<Vehicle>[] _vehicles = new HashSet<Vehicle>[2] { new HashSet<Vehicle>(), new HashSet<Vehicle>() };
	protected CrosswalkPassengerAI		_crosswalkPassengerAI;
	private  CrosswalkVehicleAI			_crosswalkVehicleAI;
	protected bool      _anyVehicleApproaching = false;
	private bool        _anyVehicleStandingOnCrosswalk = false;
    private System.Collections.IEnumerator _moveNMOsCo;

	public Vector3 getCrossDir()
	{
		return _trans.forward;
	}

	public Vector3 getStreetDirCloseTo(Vector3 dir)
	{
		return Vector3.Project(dir, _trans.right).normalized;
	}

	public Vector3 getPosition()
	{
		return _trans.position;
	}

	/// <summary>
	/// A position exactly on the crossing line counts as side 1.
	/// </summary>
	public int getSideOf(Vector3 pos)
	{
		return (Vector3.Dot(pos - _trans.position, _trans.forward) >= 0) ? 1 : -1;
	}

	/// <summary>
	/// Walks the path corners after the first. A corner that lies outside the finder volume, is
	/// more than twice the trigger width away and is too oblique to the crossing axis means the
	/// path runs along the street, so the result is false. The first corner on the other side gives
	/// true, with crossDir pointing toward the far side.
	/// </summary>
	public bool wantsToCross(CharacterNPC c, out Vector3 crossDir)
	{
		crossDir = Vector.Zero;
        
	    if (c == null)
	    {
	        return false;
	    }
			
		if (!c.hasPath())
		{
			return false;
		}
			
	    Vector3 pos   = c.getPosition();
	    int side      = getSideOf(pos);
	    int cornerLen = c.getPath().corners.Length;
	    for (int i = 1; i < cornerLen; ++i)
	    {
	        Vector3 corner = c.getPath().corners[i];
				
			if (!_passengerFinder.isInsideVolume(corner,vehicleSlackOnCrosswalk))
			{
				Vector3 v     = corner - pos;
				float vLength = v.magnitude;

				if (vLength > _crosswalkTriggerWidth * 2f && Mathf.Abs(HelperFunctions.dot(v / vLength, _trans.forward)) < _minCrossingPathCosine)
				{
					return false;
				}
			}
				
		    if (getSideOf(corner) != side)
		    {
		        crossDir = (float)-side * _trans.forward;
		        return true;
		    }
		}
        return false;
	}

	public bool areTherePeopleWaiting()
	{
		// An NPC is waiting when it is tracked this pass but not yet registered as crossing.
		return _processedNPCs[_currCharacterSet].Contains(c=>!_crossingNPCs.ContainsKey(c));
    }

    public bool areTherePeopleCrossing(Vehicle veh = null)
	{
		if (_crossingNPCs.Count == 0)
		{
			return false;
		}

		if (veh == null)
		{
			return true;
		}

		Vector3 vehBottomFront = veh.getFrontCenterBottom();

		// A crossing NPC counts for a vehicle until it is more than 1.5 m past the vehicle front
		// along its crossing direction; 2 m past gives a dot of -2 and is ignored. Null keys are
		// skipped.
		foreach (var p in _crossingNPCs)
		{
			if (p.Key == null)
			{
			}
			else if (HelperFunctions.dot(vehBottomFront - p.Key.getPosition(), p.Value) > -minVehicleSlackToStop)
			{
				return true;
			}
		}

		return false;
	}

	public void setNpcCrossing(CharacterNPC c, Vector3 crossDir)
	{
		_crossingNPCs[c] = crossDir;
	}

	public virtual bool isCrossingAllowed()
	{
		if (_anyVehicleStandingOnCrosswalk)
		{
			return false;
		}

		if (_vehicles[_currVehicleSet].Contains(x=>x is VehicleEmergencyNPC))
		{
			return false;
		}

		return true;
	}

	public virtual void isSafeToCross(ref float remainingWaitTime, float dt)
	{
		if (isSafeToCross())
		{
			remainingWaitTime -= dt;
		}
		else
		{
			// Resetting to 0.5 whenever crossing is unsafe means that, with the default wait, an
			// NPC needs 0.5 s of uninterrupted safety.
			remainingWaitTime = 0.5f;
		}
	}

	private bool isSafeToCross()
	{
		if (!isCrossingAllowed())
		{
			return false;
		}

		return !_anyVehicleApproaching;
	}

	/// <summary>
	/// Lerp clamps its factor, so a distance of 2.5 or less gives 0, 15 or more keeps currMaxSpeed,
	/// and 8.75 gives half. The result is then capped at vehMaxSpeed.
	/// </summary>
	public virtual float getMaxSpeed(float distance, float currMaxSpeed)
	{
		return Mathf.Min(vehMaxSpeed, currMaxSpeed * Mathf.Lerp(0f, 1f, (distance-preferedVehicleSlackToStop) / 12.5f));
	}

	protected override void onAwake()
	{
		_trans = transform;

		_crosswalkVehicleAI = new CrosswalkVehicleAI(this);

		_passengerFinder = GetComponentInChildren<PassengerFinder>();

		if (_passengerFinder == null)
		{
			Debug.LogError("No passenger finder in children! Please add one!",gameObject);
		}
		else
		{
			Vector3 passengerFinderLocalScale = _passengerFinder.transform.lossyScale;
			_crosswalkTriggerWidth       = passengerFinderLocalScale.x;
			// Example: a finder scale of x 2 and z 3 gives atan2(3, 3) = 45°, so a far corner must
			// lie within about 45° of the crossing axis.
			_minCrossingPathCosine       = Mathf.Cos(Mathf.Atan2(passengerFinderLocalScale.x + vehicleSlackOnCrosswalk, passengerFinderLocalScale.z));	
					
		}

		//prepare nav mesh obstacles
			
		Vector3 invertedParentWorldScale = new Vector3(1f / _trans.lossyScale.x, 1f / _trans.lossyScale.y, 1f / _trans.lossyScale.z);
		// Creates two disabled obstacles, sized 3 by 2 by 0.1 in world terms by dividing out the
		// parent's world scale. slowUpdate enables them and slides them apart.
		for (int i = 0; i < 2; ++i)
		{
			GameObject go = new GameObject("Generated NavObstacle");
			NavMeshObstacle obstacle = go.AddComponent<NavMeshObstacle>();
			obstacle.enabled = false;
			obstacle.center = 0.5f * Vector.Up;
			_obstacles[i] = obstacle;

			go.transform.SetParent(_trans,true);

			go.transform.localScale    = HelperFunctions.scale(new Vector3(3f,2f,0.1f), invertedParentWorldScale);
			go.transform.localPosition = Vector.Zero;
			go.transform.localRotation = Vector.IdentityQuat;
		}

		_obstaclesEnabled = false;
	}

	protected override void onEnable()
	{
		InvokeRepeating(slowUpdate, 0.2f);
	}

	protected override void onStart()
	{
		base.onStart();

		_halfStreetWidth = 0.5f * getStreetWidth();
	}

	public abstract float getStreetWidth();

	protected virtual void slowUpdate()
	{
		if (_passengerFinder == null)
		{
			return;
		}

		checkSafetyState();
			
		HashSet<Character> foundPeople = _passengerFinder.getFoundCharacters();

		// The set filled on the last pass becomes the previous set. NPCs found again move across
		// without rechecking their path, and new NPCs join only if wantsToCross. Whatever is left
		// in the previous set afterwards was not found again and loses the behaviour.
		int previousCharacterSet = _currCharacterSet;
		_currCharacterSet = (_currCharacterSet + 1) % 2;
		_processedNPCs[_currCharacterSet].Clear();
			
		foreach (Character o in foundPeople)
		{
			if (o == null)
			{
				continue;
			}

			CharacterNPC p = o.GetComponent<CharacterNPC>();

			if (p == null)
			{
				continue;
			}
			else if (!_processedNPCs[previousCharacterSet].Contains(p))
			{
				Vector3 crossDir;
				if (wantsToCross(p,out crossDir))
				{
					addPassenger(p,crossDir);
					_processedNPCs[_currCharacterSet].Add(p);
				}
			}
			else
			{
				_processedNPCs[previousCharacterSet].Remove(p);
				_processedNPCs[_currCharacterSet].Add(p);
			}
		}

		foreach (CharacterNPC p in _processedNPCs[previousCharacterSet])
		{
			removePassenger(p);
		}
		_processedNPCs[previousCharacterSet].Clear();

		// Obstacles are on only while nobody is crossing and crossing is not safe. On each change
		// they snap back to the centre and any running slide stops.
		bool shouldBeEnabled = !(areTherePeopleCrossing() || isSafeToCross());
		if (_obstaclesEnabled != shouldBeEnabled)
		{
			foreach (NavMeshObstacle obstacle in _obstacles)
			{
				obstacle.transform.localPosition = Vector.Zero;
				obstacle.enabled = shouldBeEnabled;
			}

			if (_moveNMOsCo != null)
			{
				StopCoroutine(_moveNMOsCo);
			}

			if (shouldBeEnabled)
			{
				_moveNMOsCo = moveNMOsCo();
				StartCoroutine(_moveNMOsCo);
			}

			_obstaclesEnabled = shouldBeEnabled;
		}
	}

    /// <summary>
    /// Over about one second of frame time, slides obstacle 0 toward the forward side and obstacle
    /// 1 toward the back. Each moves by half the street width from the centre saved at the start.
    /// </summary>
    private System.Collections.IEnumerator moveNMOsCo()
    {
        Vector3 pos = _trans.position;
        float t = 0f;
    
        while (t < 1f)
        {
            yield return null;
            t += Time.deltaTime;

            for (int i = 0; i < _obstacles.Length; ++i)
            {
                _obstacles[i].transform.position = Vector3.Lerp(pos, pos + _trans.forward * _halfStreetWidth * (i != 0 ? -1f : 1f), t);
            }
        }
    }

    protected void processFoundVehicles(IEnumerable<Vehicle> vehicles)
	{
        int prevSet = _currVehicleSet;
        _currVehicleSet = (_currVehicleSet + 1) % 2;
        _vehicles[_currVehicleSet].Clear();

        foreach(Vehicle veh in vehicles)
	    {
            if (veh == null)
            {
                continue;
            }
            else if (!_vehicles[prevSet].Contains(veh))
			{
                // A vehicle that is not a VehicleNPC gets no behaviour, but it stays in the set
                // and still affects the safety flags.
                addVehicle(veh as VehicleNPC);
			}
            else
			{
                _vehicles[prevSet].Remove(veh);
			}

            _vehicles[_currVehicleSet].Add(veh);
		}

	    foreach (Vehicle veh2 in _vehicles[prevSet])
	    {
            removeVehicle(veh2 as VehicleNPC);
		}

	    _vehicles[prevSet].Clear();

        checkSafetyState();
	}

	private void checkSafetyState()
	{
        _anyVehicleApproaching = false;
        _anyVehicleStandingOnCrosswalk = false;

        foreach (Vehicle veh in _vehicles[_currVehicleSet])
	    {
	        if (veh == null)
	        {
	            continue;
	        }

	        bool shouldStop = false;
	        bool isDangerous = false;

			float distance;
			float slack;
			float projSpeed;

			getDistanceSlack(veh, out distance, out slack, out projSpeed);

	        // A gap under 1 m means the vehicle should stop. Otherwise, a vehicle whose signed
	        // distance and speed share a sign, so it is heading toward the crosswalk, is dangerous
	        // if faster than vehMaxSpeed. A stopping vehicle slower than 0.5 also marks the
	        // crosswalk occupied and ends the scan.
	        if (slack < vehicleSlackOnCrosswalk)
	        {
	            shouldStop = true;
			}
            else if(distance*projSpeed > 0f && Mathf.Abs(projSpeed) > vehMaxSpeed)
			{
                isDangerous = true;
			}

            if (shouldStop || isDangerous)
			{
                _anyVehicleApproaching = true;

                if (shouldStop && HelperFunctions.abs(projSpeed) < 0.5f)
				{
                    _anyVehicleStandingOnCrosswalk = true;
                    break;
				}
			}
		}
	}

	public void getDistanceSlack(Vehicle veh, out float dist, out float slack, out float projSpeed)
	{
		Vector3 direction = getStreetDirCloseTo(veh.getForwardDirection());
		// dist is the signed distance along the street axis from the vehicle's extents centre to
		// the crosswalk, positive when the crosswalk is ahead. slack subtracts the vehicle's
		// projected extent: dist 6 with extent 2.5 gives slack 3.5.
		dist = HelperFunctions.dot(getPosition() - veh.getExtentsCenterWorld(), getStreetDirCloseTo(direction));
		projSpeed = HelperFunctions.dot(veh.getVelocity(), direction);
		slack = HelperFunctions.abs(dist) - veh.getProjected2DExtent(_trans.right);
	}

	private void addPassenger(CharacterNPC c, Vector3 crossDir)
	{
		if (c == null)
		{
			return;
		}

		c.addBehavior(_crosswalkPassengerAI);

		// The direction is passed two fixed updates later. setCrossDir stores it only once the
		// behaviour has created this NPC's Data, and otherwise just logs a warning.
		StartCoroutine(setCrossDirCo(c, crossDir));
	}

    private System.Collections.IEnumerator setCrossDirCo(CharacterNPC c, Vector3 crossDir)
	{
		yield return new WaitForFixedUpdate();
		yield return new WaitForFixedUpdate();
		_crosswalkPassengerAI.setCrossDir(c, crossDir);
	}

	private void removePassenger(CharacterNPC c)
	{
		// Removed before the null check, so null NPCs also leave the crossing map.
		_crossingNPCs.Remove(c);

		if (c == null)
		{
			return;
		}

		c.removeBehavior(_crosswalkPassengerAI);
	}

    protected void addVehicle(VehicleNPC v)
	{
		if (v == null)
		{
			return;
		}

		v.addBehavior(_crosswalkVehicleAI);
	}

    protected void removeVehicle(VehicleNPC v)
	{
		if (v == null)
		{
			return;
		}

		v.removeBehavior(_crosswalkVehicleAI);
	}
}
