/*
 * Collects the GameObjects whose colliders enter a trigger reported by a TriggerDelegate, and
 * drops them again on exit. onStart hooks registerObject and unregisterObject into that delegate's
 * enter and exit events, and onDestroy unhooks them. An entering collider must pass the trigger
 * check, the overridable checkCondition and an optional user-tag filter before its GameObject
 * joins _foundObjects and onRegisterObject runs. A periodic cleanup, started in onEnable, also
 * removes entries that were destroyed, disabled, deactivated or moved out of the trigger's bounds,
 * which need not produce an exit event. Subclasses extend it through the virtual hooks.
 */
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("selrolix-studios/Utility/Collider Finder (Register)")]
public class ColliderFinder : GARRETRAMonoBehaviour
{
    public TriggerDelegate registerObjectOnTrigger;

    public bool ignoreTriggers = false;

    [Tooltip("If this is set to true, it will ignore all objects with the objectTagForFiltering instead of all others.")]
    public bool invertFiltering = false;

    /// <summary>
    /// Read only in onStart, so supressWarnings must be called before the component starts to
    /// silence the missing-delegate warning.
    /// </summary>
    bool _suppressWarning = false;

    public string objectTagForFiltering = string.Empty;

    protected List<GameObject> _foundObjects = new List<GameObject>();

    /// <summary>
    /// When false, cleanup keeps entries whose GameObject is inactive in the hierarchy.
    /// </summary>
    bool _removeOnDeactivation = true;

    /// <summary>List of all found objects.</summary>
    public List<GameObject> foundObjects()
    {
        // Returns the live internal list, so later registrations and cleanups change what the
        // caller holds; a GameObject with several registered colliders appears once per collider.
        return _foundObjects;
    }

    /// <summary>Surpresses some logging - use this only if you're sure that the logging causes no harm.</summary>
    public void supressWarnings()
    {
        _suppressWarning = true;
    }

    public void setRemoveOnDeactivation(bool e)
    {
        _removeOnDeactivation = e;
    }

    protected override void onStart()
    {
        // Trimming turns a whitespace-only tag into string.Empty, which switches tag filtering off
        // in registerObject.
        objectTagForFiltering = objectTagForFiltering.Trim();

        if (registerObjectOnTrigger == null)
        {
            registerObjectOnTrigger = GetComponent<TriggerDelegate>();
        }

        if (registerObjectOnTrigger)
        {
            registerObjectOnTrigger.registerOnTriggerEnter(registerObject);
            registerObjectOnTrigger.registerOnTriggerExit(unregisterObject);
        }
        else if (!_suppressWarning)
        {
            UnityEngine.Debug.LogWarning("ObjectFinder: There has not been any trigger-delegate defined!", gameObject);
        }

    }

    protected override void onEnable()
    {
        // The first run comes after 1 + Random.value seconds, so between 1 and 2, then it repeats
        // every second, spreading instances over different frames.
        InvokeRepeating(cleanup, 1 + Random.value, 1f); // some random value to reduce processor load

    }

    protected override void onDestroy()
    {
        if (registerObjectOnTrigger)
        {
            registerObjectOnTrigger.unregisterOnTriggerEnter(registerObject);
            registerObjectOnTrigger.unregisterOnTriggerExit(unregisterObject);
        }
    }

    /// <summary>Override that if you need to filter objects based on some condition.</summary>
    /// <param name="coll">Collider</param>
    /// <returns>True if condition is met, false otherwise.</returns>
    protected virtual bool checkCondition(Collider coll)
    {
        return true;
    }

    void registerObject(Collider coll)
    {
        if (ignoreTriggers && coll.isTrigger)
        {
            return;
        }

        if (!checkCondition(coll))
        {
            return;
        }

        if (objectTagForFiltering != string.Empty)
        {
            bool filterCheck = ObjectTag.hasUserTag(objectTagForFiltering, coll.attachedRigidbody ? coll.attachedRigidbody.gameObject : coll.gameObject);

            // Keeps the collider only when invertFiltering and filterCheck differ: with inversion
            // off an untagged object is rejected, with it on a tagged one is rejected. The tag is
            // read from the attached Rigidbody's GameObject when there is one.
            if ((invertFiltering && filterCheck) || (!(invertFiltering) && !(filterCheck)))
            {
                return;
            }
        }

        _foundObjects.Add(coll.gameObject);

        onRegisterObject(coll);
    }

    protected virtual void onRegisterObject(Collider coll)
    {

    }

    void unregisterObject(Collider coll)
    {
        if (ignoreTriggers && coll.isTrigger)
        {
            return;
        }

        if (!checkCondition(coll))
        {
            return;
        }

        // The hook runs before the removal, so overrides still find the object in _foundObjects;
        // Remove drops only the first matching entry.
        onUnregisterObject(coll.gameObject);
        _foundObjects.Remove(coll.gameObject);

    }

    protected virtual void onUnregisterObject(GameObject go)
    {
        // intentionally left blank
    }

    public void cleanup()
    {
        if (registerObjectOnTrigger)
        {
            Bounds foundObjectsTriggerBounds = registerObjectOnTrigger.GetComponent<Collider>().bounds;

            for (int i = 0; i < _foundObjects.Count; i++)
            {
                // An entry is dropped if destroyed, without a Collider, with that Collider
                // disabled, a trigger while triggers are ignored, inactive while
                // _removeOnDeactivation is set, or no longer overlapping the trigger collider's
                // bounds.
                if (_foundObjects[i] == null || _foundObjects[i].GetComponent<Collider>() == null || !(_foundObjects[i].GetComponent<Collider>().enabled) || (ignoreTriggers && _foundObjects[i].GetComponent<Collider>().isTrigger) || ((_removeOnDeactivation) && !(_foundObjects[i].gameObject.activeInHierarchy)) || !(foundObjectsTriggerBounds.Intersects(_foundObjects[i].GetComponent<Collider>().bounds)))
                {
                    onUnregisterObject(_foundObjects[i]);
                    _foundObjects.RemoveAt(i);
                    // Stepping back after RemoveAt keeps the element that moved into slot i from
                    // being skipped.
                    i--;
                }
            }
        }

        // Runs whether or not a delegate is set, so subclasses always get their pass.
        additionalCleanup();
    }

    protected virtual void additionalCleanup()
    {

    }
}
