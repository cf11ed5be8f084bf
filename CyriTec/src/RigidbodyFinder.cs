/*
 * Narrows the collider finder to colliders with an attached Rigidbody and keeps a per-body count
 * of its registered colliders, since one body can enter with several. Listeners and the
 * onRegister/onUnregister hooks fire only when a count goes from zero to one or back to zero.
 * foundRigidbodies returns a cached list rebuilt only after the set of bodies changes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registers Objects (via Trigger) and provides more readably access to found objects.
/// </summary>
[AddComponentMenu("selrolix-studios/Utility/Rigidbody (Object) Finder")]
public class RigidbodyFinder : ColliderFinder
{
    System.Action<Rigidbody> _rigidbodyRegisterCallback;
    System.Action<Rigidbody> _rigidbodyUnregisterCallback;

    public void registerRigidbodyAddCallback(System.Action<Rigidbody> c)
    {
        _rigidbodyRegisterCallback += c;
    }

    public void unregisterRigidbodyAddCallback(System.Action<Rigidbody> c)
    {
        _rigidbodyRegisterCallback -= c;
    }

    public void registerRigidbodyRemoveCallback(System.Action<Rigidbody> c)
    {
        _rigidbodyUnregisterCallback += c;
    }

    public void unregisterRigidbodyRemoveCallback(System.Action<Rigidbody> c)
    {
        _rigidbodyUnregisterCallback -= c;
    }

    /// <summary>
    /// Counts registered colliders per body. Example: a body with two colliders enters, count goes
    /// 1 then 2 with one add callback; one collider leaves, count 1, still listed; the second
    /// leaves, count 0, entry removed and the remove callback runs.
    /// </summary>
    Dictionary<Rigidbody, int> _foundRigidbodies = new Dictionary<Rigidbody, int>();

    /// <summary>List of all found rigidbodies.</summary>
    public List<Rigidbody> foundRigidbodies()
    {
        if (_updateList)
        {
            _outputList.Clear();
            _outputList.AddRange(_foundRigidbodies.Keys);
            // Drops bodies destroyed since registration, which compare equal to null in Unity.
            _outputList.RemoveAll(x => x == null);

            _updateList = false;
        }

        // The same list instance is returned every time and refilled in place, so callers holding
        // it see it change.
        return _outputList;
    }

    protected override void onAwake()
    {
        // Makes the base cleanup keep entries whose GameObject is inactive.
        setRemoveOnDeactivation(false);
    }

    protected override void onEnable()
    {
        base.onEnable();
        _updateList = true;
    }

    protected override bool checkCondition(Collider coll)
    {
        // The base class runs this on both enter and exit, so colliders without a Rigidbody are
        // neither listed nor counted.
        if (coll.attachedRigidbody == null)
            return false;
        return true;
    }

    private bool _updateList = true;

    protected override void onRegisterObject(Collider coll)
    {
        Rigidbody crb = coll.attachedRigidbody;

        addFoundRigidbody(crb);
    }

    virtual protected void addFoundRigidbody(Rigidbody rb)
    {
        int count;

        if (_foundRigidbodies.TryGetValue(rb, out count))
        {
            count++;
        }
        else
        {
            count = 1;
            _updateList = true;
            onRegisterRigidbody(rb);

            if (_rigidbodyRegisterCallback != null)
            {
                _rigidbodyRegisterCallback(rb);
            }
        }

        _foundRigidbodies[rb] = count;
    }

    virtual protected void onRegisterRigidbody(Rigidbody rb)
    {

    }

    protected override void onUnregisterObject(GameObject go)
    {
        if (go != null)
        {
            // Reads the Rigidbody through the first Collider on the GameObject;
            // removeFoundRigidbody ignores a null result.
            Rigidbody grb = go.GetComponent<Collider>().attachedRigidbody;

            removeFoundRigidbody(grb);
        }
    }

    virtual protected void removeFoundRigidbody(Rigidbody rb)
    {
        int count;
        if ((rb != null) && (_foundRigidbodies.TryGetValue(rb, out count)))
        {
            count--;

            if (count <= 0)
            {
                onUnregisterRigidbody(rb);
                _foundRigidbodies.Remove(rb);
                _updateList = true;

                if (_rigidbodyUnregisterCallback != null)
                {
                    _rigidbodyUnregisterCallback(rb);
                }
            }
            else
            {
                _foundRigidbodies[rb] = count;
            }
        }
    }

    virtual protected void onUnregisterRigidbody(Rigidbody rb)
    {

    }

    List<Rigidbody> _outputList = new List<Rigidbody>(32);


    protected override void additionalCleanup()
    {
        // remove objects that no longer have a rigidbody attached
        for (int i = 0; i < _foundObjects.Count; i++)
        {
            // Entries whose first Collider no longer has a Rigidbody are dropped from
            // _foundObjects, and the output list is marked for rebuilding.
            Rigidbody grb = _foundObjects[i].GetComponent<Collider>().attachedRigidbody;
            if (grb == null)
            {
                onUnregisterObject(_foundObjects[i]);
                _foundObjects.RemoveAt(i);
                _updateList = true;
                // Stepping back after RemoveAt keeps the next element from being skipped.
                i--;
            }
        }
    }
}
