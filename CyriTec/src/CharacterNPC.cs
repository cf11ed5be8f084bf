/*
 * Drives a NavMesh-steered NPC by turning NavMeshAgent state into the same forward and direction
 * inputs a player character would produce, every FixedUpdate. Path requests, stopping distance,
 * temporary road access, a temporary avoidance priority range, the "doing nothing" flag and
 * talking flags are set from outside and read back in FixedUpdate. onAwake configures the agent
 * and adds a disabled NavMeshObstacle, onEnable starts a repeating LOD check for obstacle
 * avoidance quality, and onStart applies the rain speed bonus. The agent and obstacle are switched
 * as a pair by enableCharController, and voice-over reactions are picked at random from fixed key
 * lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// input wrapper allows NPC players to set their controls through software
/// </summary>
public class CharacterNPC : Character, GARRETRAFriendSingleton<WeatherSystem>.Friend
{
    /// <summary>
    /// Seconds for which setRoadWalkable keeps the road area in the agent's mask before FixedUpdate
    /// removes it again.
    /// </summary>
    private const float _streetWalkableTime = 10f;

    /// <summary>
    /// Stopping distance applied in onAwake and by setDefaultStoppingDistance; hasPath also uses
    /// the current stopping distance as its default radius.
    /// </summary>
    public const float defaultStoppingDistance = 0.5f;

    public Vector2 minMaxIdleWaitTime = new Vector2(3f, 6f);
    private bool _doingNothingAllowed = true;
    public float probOfPausing = 0.05f;
    public Vector2 speedRandomRange = new Vector2(-0.5f, 1.5f);
    public float rainyWeatherSpeedModifier = 1.2f;

    /// <summary>
    /// Seconds between checkLOD calls.
    /// </summary>
    private const float _lodInterval = 0.5f;
    
    // priority rante for the NavMeshAgent.avoidancePriority - lowest = highest priority
    public static readonly Pair<int, int> waitingAvoidancePriority = new Pair<int, int>(90, 100);
    /// <summary>
    /// The four ranges do not overlap, so any NPC in a lower range always outranks any NPC in a
    /// higher one: boarding/unboarding 10-39, wheelchair 40-49, default 50-89, waiting 90-100.
    /// </summary>
    public static readonly Pair<int, int> defaultAvoidancePriority = new Pair<int, int>(50, 89);
    public static readonly Pair<int, int> wheelchairAvoidPriority = new Pair<int, int>(40, 49);
    public static readonly Pair<int, int> boardUnboardAvoidPriority = new Pair<int, int>(10,39);
    
    private PassengerArea _currTargetArea;

    protected NavMeshAgent _agent;

    private NavMeshObstacle _nmo;
    private bool _followPath;
    private bool _doingNothing;
    /// <summary>
    /// Time.time after which FixedUpdate drops the road area again; a negative value means no road
    /// permission is active.
    /// </summary>
    private float walkOnStreatUntil = -1f;

    private bool _talking;
    private bool _talkingOnPhone;

    private Pair<int, int> _currAvoidancePriority;

    private static readonly List<GARRETRALocaKey> _paxReactionsPositive = new List<GARRETRALocaKey>() {
        BUSLocaKeys.vo_pax_react_posA, BUSLocaKeys.vo_pax_react_posB, BUSLocaKeys.vo_pax_react_posC, BUSLocaKeys.vo_pax_react_posD,
        BUSLocaKeys.vo_pax_react_posE, BUSLocaKeys.vo_pax_react_posF, BUSLocaKeys.vo_pax_react_posG, BUSLocaKeys.vo_pax_react_posH,
        BUSLocaKeys.vo_pax_react_posI, BUSLocaKeys.vo_pax_react_posJ, BUSLocaKeys.vo_pax_react_posK, BUSLocaKeys.vo_pax_react_posL
    };

    private static readonly List<GARRETRALocaKey> _paxReactionsNegative = new List<GARRETRALocaKey>() {
        BUSLocaKeys.vo_pax_react_negA, BUSLocaKeys.vo_pax_react_negB, BUSLocaKeys.vo_pax_react_negC, BUSLocaKeys.vo_pax_react_negD,
        BUSLocaKeys.vo_pax_react_negE, BUSLocaKeys.vo_pax_react_negF, BUSLocaKeys.vo_pax_react_negG, BUSLocaKeys.vo_pax_react_negH,
        BUSLocaKeys.vo_pax_react_negI
    };

    private static readonly List<GARRETRALocaKey> _paxNoteDoorOpen = new List<GARRETRALocaKey>() {
        BUSLocaKeys.vo_pax_drivingWithOpenDoor_A, BUSLocaKeys.vo_pax_drivingWithOpenDoor_B, BUSLocaKeys.vo_pax_drivingWithOpenDoor_C, BUSLocaKeys.vo_pax_drivingWithOpenDoor_D,
        BUSLocaKeys.vo_pax_drivingWithOpenDoor_E
    };

    /// <summary>
    /// Is NavMesh waiting for path.
    /// </summary>
    /// <returns></returns>
    public bool isWaitingForPath()
    {
        return _agent.pathPending;
    }

    /// <summary>
    /// True only while the agent has a path and more than radius metres remain, so an agent already
    /// inside its stopping distance reports no path; a negative radius means the current stopping
    /// distance, e.g. 0.5 m.
    /// </summary>
    public bool hasPath(float radius = -1f)
    {
        if (radius < 0f)
        {
            radius = _agent.stoppingDistance;
        }
        return _agent.hasPath && _agent.remainingDistance > radius;
    }

    public float getRemainingPath()
    {
        return _agent.remainingDistance;
    }

    public void setStoppingDistance(float dist)
    {
        _agent.stoppingDistance = dist;
    }

    public void setDefaultStoppingDistance()
    {
        setStoppingDistance(defaultStoppingDistance);
    }

    public float getStoppingDistance()
    {
        return _agent.stoppingDistance;
    }

    public NavMeshPath getPath()
    {
        return _agent.path;
    }

    public Vector3 getPathGoal()
    {
        // Returns the last path corner, so it needs a path with at least one corner; an empty
        // corners array would make the index -1.
        return _agent.path.corners[_agent.path.corners.Length - 1];
    }

    public void clearPath()
    {
        _agent.ResetPath();
    }

    public PassengerArea getCurrTargetArea()
    {
        return _currTargetArea;
    }

    public void setCurrTargetArea(PassengerArea target)
    {
        _currTargetArea = target;
    }

    public bool isFollowingPath()
    {
        return _followPath;
    }

    public void followPath(bool follow)
    {
        _followPath = follow;
    }

    public bool isDoingNothing()
    {
        return _doingNothing;
    }

    public void setDoingNothing(bool doNothing)
    {
        _doingNothing = doNothing;
    }

    public override Vector3 getVelocity()
    {
        return _motor.getVelocity();
    }

    public void setTalking( bool talking )
    {
        _talking = talking;
    }

    public void setTalkingOnPhone(bool talkingOnPhone)
    {
        _talkingOnPhone = talkingOnPhone;
    }

    public bool isTalking()
    {
        return _talking;
    }

    public bool isTalkingOnPhone()
    {
        return _talkingOnPhone;
    }

    public void setRoadWalkable()
    {
        _agent.areaMask = MaskHelper.maskUnion(_agent.areaMask, NavLayers.MaskRoad);
        // The added road area is taken away in FixedUpdate once this time has passed, or sooner by
        // any createPathTo call that leaves resetNavLayers true.
        walkOnStreatUntil = Time.time + _streetWalkableTime;
    }

    private void resetNavAreas()
    {
        // Replaces the whole mask, removing the road area as well as anything else that was added
        // to it.
        _agent.areaMask = NavLayers.MaskWalkables;
        walkOnStreatUntil = -1f;
    }

    public void setTempAvoidancePriorityRange( Pair<int, int> priorityRange )
    {
        // Cancelling the pending reset first means a new call restarts the full 5 second window
        // and does not inherit an earlier timer.
        CancelInvoke(resetAvoidancePriority);
        _currAvoidancePriority = priorityRange;
        // having a custom avoidance priority for x seconds makes more sense
        // consider a person walking towards the bus stop, stuck in a queue of a lot of other NPCs, eventually the next person's priority is override by this one -- like passengers alight the bus -- 
        // so should have a temporary  thought
        Invoke(resetAvoidancePriority, 5f);
    }

    protected virtual void resetAvoidancePriority()
    {
        _currAvoidancePriority = defaultAvoidancePriority;
    }


    public bool isDoingNothingAllowed()
    {
        return _doingNothingAllowed;
    }


    /// <summary>
    /// Makes the NPC busy for duration seconds and clears the current doing-nothing state; a zero
    /// or negative duration changes nothing, and repeated calls cancel the earlier timer so the
    /// window is extended, not shortened.
    /// </summary>
    public void tempDenyDoingNothing(float duration = 1f)
    {
        if (duration <= 0.0f)
            return;

        _doingNothingAllowed = false;

        setDoingNothing(false);

        CancelInvoke(allowDoNothing);
        Invoke(allowDoNothing, duration);
    }

    private void allowDoNothing()
    {
        _doingNothingAllowed = true;
    }

    public override void enableCharController(bool enable)
    {
        if (!enable)
        {
            _agent.enabled = false;
        }

        // The obstacle is on exactly when the controller is off, so a standing or disabled NPC is
        // still carved out of other agents' paths; on enable the agent itself is not switched back
        // on here.
        _nmo.enabled = !enable;

        base.enableCharController(enable);
    }


    protected override void onAwake()
    {
        base.onAwake();

        _agent = GetComponent<NavMeshAgent>();
        resetNavAreas();
        resetAvoidancePriority();
        setStoppingDistance(defaultStoppingDistance);
        // Agent stays disabled while the obstacle is added and sized, and only the obstacle radius
        // is shrunk to 90% of the agent radius.
        _agent.autoBraking = false;
        _agent.enabled = false;

        _nmo = gameObject.AddComponent<NavMeshObstacle>();
        _nmo.shape = NavMeshObstacleShape.Capsule;
        _nmo.radius = _agent.radius * 0.9f;
        _nmo.height = _agent.height;
        _nmo.enabled = false;

        _agent.enabled = true; // enabling this will initialize agent.navMeshOwner - used adding NavMeshObstacle

        // Try Getting CapsuleCollider (or there is no straightforward way of setting capsule dimensions)
        var collider = GetComponent<CapsuleCollider>();
        if (collider)
        {
            // Collider dimensions are copied after the obstacle was sized, so the obstacle keeps
            // the agent's earlier height and radius.
            _agent.height = collider.height;
            _agent.radius = collider.radius;
        }

        var speedFactor = UnityEngine.Random.value;
        // The offset in [-0.5, 1.5] is scaled by the squared value of a second random number in
        // [0, 1], which pulls most NPCs close to the base speed, e.g. factor 0.5 gives 0.25, and
        // an offset of 1.0 then adds 0.25.
        speed += UnityEngine.Random.Range(speedRandomRange.x, speedRandomRange.y) * HelperFunctions.squared(speedFactor);

        _followPath = false;
        _doingNothingAllowed = true;
    }

    protected override void onEnable()
    {
        base.onEnable();

        // Keeps checkLOD running every half second while the component is enabled.
        InvokeRepeating(checkLOD, _lodInterval);
    }

    protected override void onStart()
    {
        base.onStart();

        // if it's raining speed up the character
        if (WeatherSystem.instance(this).getCurrentWeather() == WeatherSystem.Weather.Rain)
        {
            // Applied once at start, after the random speed offset from onAwake, e.g. a speed of
            // 1.5 becomes 1.8 with the default 1.2 modifier.
            speed *= rainyWeatherSpeedModifier;
        }
    }

    /// <summary>
    /// Updates the NavMeshAgent's variables
    /// </summary>
    protected override void FixedUpdate()
    {
        // Agent steering only runs while both the motor and the agent are enabled;
        // base.FixedUpdate and the mesh hiding below run in every case.
        if (_motor.isEnabled() && _agent.enabled)
        {
            if (walkOnStreatUntil >= 0f && Time.time > walkOnStreatUntil)
            {
                resetNavAreas(); // we modified nav Masks previously to allow road, we reset it here after the time has expired
            }

            // The agent is held at zero speed unless the NPC is meant to follow its path, still
            // has distance left beyond the stopping distance and is not idling.
            if (_followPath && hasPath() && !_doingNothing)
            {
                _agent.speed = getSpeed();
            }
            else
            {
                _agent.speed = 0f;
            }

            // Covers a priority that was never set or was cleared from outside.
            if (_currAvoidancePriority == null)
            {
                _currAvoidancePriority = defaultAvoidancePriority;
            }

            // the closer the character is to its goal, the higher its avoidance priority within the current range
            _agent.avoidancePriority = Mathf.RoundToInt(Mathf.Lerp(_currAvoidancePriority.first, _currAvoidancePriority.second, _agent.remainingDistance * 0.1f));

            // let blend trees allow smooth transitions
            Vector3 velocity = _motor.getVelocity();
            velocity.y = 0;
            float forwardSpeed = velocity.magnitude;

            // Rotate in the direction of travel
            if (forwardSpeed > 0.001f)
            {
                setForwardDirection(velocity / forwardSpeed);
            }

            // NavMeshAgent sets the input vector equal to its velocity
            if (getSpeed() > 0f)
            {
                // Forward input is the fraction of the NPC's own speed the agent actually reaches,
                // e.g. moving at 1.2 with a speed of 1.5 gives 0.8; a zero speed gives zero input
                // to avoid a division by zero.
                setForwardInput(forwardSpeed / getSpeed());
            }
            else
            {
                setForwardInput(0f);
            }
        }

        base.FixedUpdate();

        if (isCharControllerEnabled() || !isSitting())
        {
            if (GARRETRACamera.main != null)
            {
                Vector3 pos = getPosition();
                Vector3 camPos = GARRETRACamera.main.transform.position;
                // Hides the mesh when the camera is within about 0.55 m horizontally, because the
                // squared distance threshold is 0.3.
                hideMesh((pos.x - camPos.x) * (pos.x - camPos.x) + (pos.z - camPos.z) * (pos.z - camPos.z) < 0.3f);
            }
        }
    }

    private void checkLOD() {
        if (_motor.enabled) {
            // Compares squared distances, so navLodDistanceSqr must be given as a squared value;
            // nearer NPCs get high quality avoidance and the rest low quality.
            float distToPlayer = (GARRETRACamera.main.transform.position - getPosition()).sqrMagnitude;
            _agent.obstacleAvoidanceType =
                distToPlayer < Config.data.navLodDistanceSqr ? ObstacleAvoidanceType.HighQualityObstacleAvoidance : ObstacleAvoidanceType.LowQualityObstacleAvoidance;
        }
    }

    public void createPathTo(Vector3 target, bool force = false, bool resetNavLayers = true)
    {
        // A path that is still being calculated is left alone unless force is set.
        if (_agent.pathPending && !force)
        {
            return;
        }

        if (resetNavLayers)
        {
            resetNavAreas();
        }

        // On success the agent is resumed so a previously stopped agent starts moving along the
        // new path; on failure only an error is logged and the old path stays.
        var blah = _agent.SetDestination(target);
        if (!blah)
        {
            Debug.LogError("requesting path failed! " + gameObject, gameObject);
        }
        else
        {
            _agent.Resume();
        }
    }

    public bool preCreatePathFromTo(Vector3 from, Vector3 to, out NavMeshPath path, bool force = false, bool resetNavLayers = true)
    {
        // Calculates a path with the agent's current area mask without touching the agent; the
        // result can be handed to setPath later.
        path = new NavMeshPath();
        return NavMesh.CalculatePath(from, to, _agent.areaMask, path);
    }

    public bool setPath(NavMeshPath path)
    {
        return _agent.SetPath(path);
    }

    public void triggerPositiveReaction()
    {
        // Each reaction queues one randomly chosen voice line from its fixed list on this NPC's
        // game object.
        VoiceOverSystem.instance(this).enqueue(gameObject, HelperFunctions.getRandom(_paxReactionsPositive));
    }

    public void triggerNegativeReaction()
    {
        VoiceOverSystem.instance(this).enqueue(gameObject, HelperFunctions.getRandom(_paxReactionsNegative));
    }

    public void triggerNoteDoorOpen()
    {
        VoiceOverSystem.instance(this).enqueue(gameObject, HelperFunctions.getRandom(_paxNoteDoorOpen));
    }
}
