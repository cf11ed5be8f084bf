/*
 * Detects which buses are at this object's spot through two paths: physics triggers filtered by
 * checkCondition, and a slowUpdate poll over all spawned buses. The poll keeps an inside flag per
 * bus and hands the bus's Rigidbody to the base finder only when that flag changes. Registered
 * rigidbodies are counted per owning bus, so a bendy bus front and rear make one bus that stays
 * found until every body has left. Road buses are compared against the street, the distance along
 * it and the direction captured at each drive session start.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class BusFinder : RigidbodyFinder, IOnStreetObject, IOnStreetObjectDirected
{
    [SerializeField]
    private float triggerLengthFactor = 1.0f;

    private Transform _trans;
    private Street _onStreet;
    private float _onStreetDistance;
    private float _onStreetForwardFactor = 1.0f;
    /// <summary>
    /// Last poll result per bus, used to detect changes; cleared at every drive session start.
    /// </summary>
    private Dictionary<Bus, bool> _busInsideState = new Dictionary<Bus, bool>(32);
    /// <summary>
    /// Maps each bus to how many of its rigidbodies are currently registered.
    /// </summary>
    private Dictionary<Bus,int> _foundBuses = new Dictionary<Bus, int>();
    /// <summary>
    /// Set whenever a bus enters or leaves _foundBuses, so foundBuses rebuilds its cached list only
    /// then.
    /// </summary>
    private bool _updateBusList = true;
    private List<Bus> _outputBusList = new List<Bus>(32);
    public Vector3 getPosition()
    {
        return _trans.position;
    }

    /// <summary>
    /// Returns one shared list, rebuilt only after membership changed. Buses that Unity reports as
    /// null are dropped, and a later call may clear and refill the same list.
    /// </summary>
    public List<Bus> foundBuses()
    {
        if (_updateBusList)
        {
            _outputBusList.Clear();
            _outputBusList.AddRange(_foundBuses.Keys);
            _outputBusList.RemoveAll(x => x == null);
            _updateBusList = false;
        }
        return _outputBusList;
    }

    public bool contains(Bus b)
    {
        return _foundBuses.ContainsKey(b);
    }

    protected override void onEnable()
    {
        base.onEnable();

        _trans = transform;
        InvokeRepeating(slowUpdate,0.3f);
    }

    [UsedImplicitly]
    private void OnDriveSessionStart()
    {
        _busInsideState.Clear();
        updateStreetInfo();
    }

    private void updateStreetInfo()
    {
        // The closest street node gives the street and the node to project from. The forward
        // factor is +1 if this object faces along the street tangent there, and -1 otherwise.
        var streetNode = GARRETRASingleton<StreetSystem>.inst.getClosestStreetNode(getPosition());
        _onStreet = GARRETRASingleton<StreetSystem>.inst.getStreet(streetNode.streetID);
        if (_onStreet == null)
        {
            Debug.LogError("BusFinder " + name + " could not find the street it is on!", gameObject);
            return;
        }

        _onStreetDistance = _onStreet.projOntoSpline(getPosition(), streetNode.nodeID);
        _onStreetForwardFactor = Vector3.Dot(_onStreet.sampleTangent(_onStreetDistance),_trans.forward) > 0 ? 1 : -1;
    }

    private void slowUpdate()
    {
        // No polling happens until a street has been found.
        if (getOnStreet() == null)
        {
            return;
        }

        for (int i = 0; i < Registry.spawnedBusses.Count; ++i)
        {
            var current = Registry.spawnedBusses[i];
            if (current == null)
            {
                continue;
            }

            var was = isBusInsideTrigger(current, true);
            bool last;
            if (!_busInsideState.TryGetValue(current, out last))
            {
                last = false;
            }
            _busInsideState[current] = was;

            // Only transitions act: outside to inside registers the bus's Rigidbody, inside to
            // outside unregisters it.
            if (was && !last)
            {
                addFoundRigidbody(current.GetComponent<Rigidbody>());
            }
            else if (!was && last)
            {
                removeFoundRigidbody(current.GetComponent<Rigidbody>());
            }
        }
    }

    public Street getOnStreet()
    {
        return _onStreet;
    }

    public float getOnStreetDistance()
    {
        return _onStreetDistance;
    }

    public float getOnStreetForwardFactor()
    {
        return _onStreetForwardFactor;
    }

    protected override bool checkCondition(Collider coll)
    {
        if (!base.checkCondition(coll))
        {
            return false;
        }

        // Trigger contacts use the looser test: road buses skip the distance check, and other
        // buses get a doubled radius.
        return isBusInsideTrigger(coll.attachedRigidbody.GetComponent<Bus>(), false);
    }

    protected virtual bool isBusInsideTrigger(Bus bus, bool checkDistance)
    {
        if (bus == null)
        {
            return false;
        }

        // Half the trigger depth along z, scaled by triggerLengthFactor, plus half the bus length.
        // A z scale of 10, factor 1 and a 12 unit bus give 5 + 6 = 11.
        float busWallDistance = transform.lossyScale.z*0.5f*triggerLengthFactor + bus.getTotalLength()*0.5f;

        if (bus.isOnRoadlike())
        {
            if (bus.getOnStreet() != getOnStreet())
            {
                return false;
            }

            // wrong way
            if (bus.getOnStreetForwardFactor() * getOnStreetForwardFactor() < 0.0f)
            {
                return false;
            }

            if (checkDistance)
            {
                // dist on street
                if (bus.getOnStreetDistance() > getOnStreetDistance() + busWallDistance || bus.getOnStreetDistance() < getOnStreetDistance() - busWallDistance)
                {
                    return false;
                }
            }
        }
        else
        {
            // rail busses drive discretely, sure, but they are still on an invisible track and not just anywhere in the world
            if (HelperFunctions.dot(bus.getForwardDirection(), transform.forward) < 0.5f)
            {
                return false;
            }

            var dist = bus.getPosition() - getPosition();
            // The poll uses busWallDistance and trigger contacts use twice that; comparing squared
            // values avoids a square root.
            var range = checkDistance ? busWallDistance : 2 * busWallDistance;
            if (dist.sqrMagnitude > HelperFunctions.squared(range))
            {
                return false;
            }
        }
        
        return true;
    }

    private Bus getBusFrom(Rigidbody rb)
    {
        // A bendy bus rear section resolves to its owning bus, so both parts count toward one
        // entry.
        var bus = rb.GetComponent<Bus>();
        if (bus == null)
        {
            var rear = rb.GetComponent<BendyBusRear>();
            if (rear == null)
            {
                return null;
            }

            bus = rear.getOwningBus();
        }

        return bus;
    }

    protected override void onRegisterRigidbody(Rigidbody rb)
    {
        base.onRegisterRigidbody(rb);

        var bus = getBusFrom(rb);
        if (bus == null)
        {
            return;
        }

        int wasPresent;
        if (!_foundBuses.TryGetValue(bus, out wasPresent))
        {
            wasPresent = 0;
            _updateBusList = true;
        }

        // Counts registrations: front and rear give 2, and one of them leaving leaves 1.
        _foundBuses[bus] = wasPresent+1;
    }

    protected override void onUnregisterRigidbody(Rigidbody rb)
    {
        base.onUnregisterRigidbody(rb);

        var bus = getBusFrom(rb);
        if (bus == null)
        {
            return;
        }

        int wasPresent;
        if (_foundBuses.TryGetValue(bus, out wasPresent))
        {
            // The bus leaves the set only when its last body leaves.
            if (wasPresent > 1)
            {
                _foundBuses[bus] = wasPresent-1;
            }
            else
            {
                _foundBuses.Remove(bus);
                _updateBusList = true;
            }
        }
        else
        {
            Debug.LogWarning("Removing a bus from a list that is not even there!",gameObject);
        }
    }
}
