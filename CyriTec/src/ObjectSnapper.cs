/*
 * Pulls an object that enters this trigger toward a fixed pose and holds it there. On entry, the
 * object, or its attached Rigidbody's transform, passes an optional user-tag filter. It is then
 * recorded in a static map shared by all snappers, so one snapper owns it, and it has gravity
 * switched off and optionally becomes kinematic. FixedUpdate moves it a step toward the target
 * each physics tick and, once within the distance and angle thresholds, marks it snapped and
 * broadcasts onObjectSnapped. Leaving the trigger, deactivation or a forced attach releases it
 * through removeObj, which restores the saved Rigidbody state.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("selrolix-studios/Utility/Object Snapper (automatic)")]
public class ObjectSnapper : GARRETRAMonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every snapper; it maps a held GameObject to the snapper holding
    /// it.
    /// </summary>
    private static Dictionary<GameObject, ObjectSnapper> _objectToSnapperRelation = new Dictionary<GameObject, ObjectSnapper>();

    public Transform snappingToTransform;
    private Transform _objectToSnap;
    bool _objectSnapped = false;

    protected bool _oldGravityState;
    protected bool _oldKinematicState;

    Collider _collToSnap;

    /// <summary>
    /// Set once in onAwake, so moving snappingToTransform later does not move the target.
    /// </summary>
    Vector3 _targetPos;
    Quaternion _targetRot;

    public bool holdsObject()
    {
        return (_objectToSnap != null) && (_objectToSnap.gameObject.activeInHierarchy);
    }

    /// <summary>Returns true if snapped object is in target position.</summary>
    /// <returns>Returns true if snapped object is in target position.</returns>
    public bool objectIsSnapped()
    {
        return _objectSnapped;
    }

    /// <summary>Returns the snapped object.</summary>
    /// <returns>Returns the snapped object.</returns>
    public GameObject getSnappedObject()
    {
        // Needs a held object: with none, _objectToSnap is null and this throws.
        return _objectToSnap.gameObject;
    }

    public string onlySnapForUserTag = string.Empty;
    public float positionSnapFactor = 0.15f;
    public float rotationSnapFactor = 0.15f;
    public bool makeKinematic = true;
    public float velocityDampingFactor = 0.95f;

    /// <summary>Attaches a specific object to the SNapper and snaps it.</summary>
    /// <param name="obj">Object to attach and snap.</param>
    public void forceAttachObject(Transform obj)
    {
        // Releases the current object first; the new object's own Collider is stored, which is
        // null when it has none on that transform.
        removeObj();
        attachObject(obj, obj.GetComponent<Collider>());
    }

    public bool checkIfObjectSnapped = true;
    public float distanceThreshold = 0.05f;
    public float rotationAngleThreshold = 0.01f;


    protected override void onAwake()
    {
        _objectToSnap = null;


        if (snappingToTransform == null)
        {
            snappingToTransform = transform;
        }

        _targetPos = snappingToTransform.position;
        _targetRot = snappingToTransform.rotation;
    }


    void OnTriggerEnter(Collider coll)
    {
        if (_objectToSnap != null)
            return;

        attachObject(coll);
    }




    void OnTriggerExit(Collider coll)
    {
        if ((_objectToSnap == null))
        {
            return;
        }

        if (_collToSnap == coll)
        {
            removeObj();
        }
    }

    void attachObject(Collider coll)
    {
        Transform trans = coll.attachedRigidbody != null ? coll.attachedRigidbody.transform : coll.transform;
        attachObject(trans, coll);
    }

    void attachObject(Transform obj, Collider coll)
    { 

        ObjectTag tag = obj.GetComponent<ObjectTag>();

        // A blank or whitespace-only onlySnapForUserTag accepts everything; otherwise the
        // ObjectTag on the object itself must carry exactly that tag.
        if ((onlySnapForUserTag.Trim() == string.Empty) || ((tag != null) && (tag.userTag == onlySnapForUserTag)))
        {
            ObjectSnapper sn;

            GameObject key = obj.gameObject;
            // If another snapper already holds this object, that snapper lets go and this call
            // returns without attaching, so the object is held by neither until a later attach.
            if (_objectToSnapperRelation.TryGetValue(key, out sn) && sn != this)
            {
                sn.removeObj();
                return;
            }

            _objectToSnapperRelation[key] = this;

            _objectToSnap = obj;

            if (_objectToSnap.GetComponent<Rigidbody>() != null)
            {
                // The old states are stored so removeObj can put them back; the kinematic state is
                // saved and restored only while makeKinematic is set.
                _oldGravityState = _objectToSnap.GetComponent<Rigidbody>().useGravity;
                _objectToSnap.GetComponent<Rigidbody>().useGravity = false;

                if (makeKinematic)
                {
                    _oldKinematicState = _objectToSnap.GetComponent<Rigidbody>().isKinematic;
                    _objectToSnap.GetComponent<Rigidbody>().isKinematic = true;
                }
            }


            _collToSnap = coll;

            snapObject(_objectToSnap, _collToSnap);
        }
    }


    protected virtual void snapObject(Transform snappedObjTrans, Collider snappedCollider)
    {

    }

    void removeObj()
    {
        if (_objectToSnap == null)
        {
            return;
        }

        // Removing the map entry lets another snapper claim the object afterwards.
        _objectToSnapperRelation.Remove(_objectToSnap.gameObject);

        if (_objectToSnap.GetComponent<Rigidbody>() != null)
        {
            _objectToSnap.GetComponent<Rigidbody>().useGravity = _oldGravityState;

            if (makeKinematic)
            {
                _objectToSnap.GetComponent<Rigidbody>().isKinematic = _oldKinematicState;
            }
        }

        // Called before the fields are cleared, so overrides still receive the transform and
        // collider.
        unsnapObject(_objectToSnap, _collToSnap);

        _objectToSnap = null;
        _collToSnap = null;
        setSnapped(false);
    }

    protected virtual void unsnapObject(Transform snappedObjTrans, Collider snappedCollider)
    {

    }



    void FixedUpdate()
    {
        if (_objectToSnap == null)
            return;

        // An inactive object is released here rather than waiting for a trigger exit.
        if (!_objectToSnap.gameObject.activeInHierarchy)
        {
            removeObj();
            return;
        }

        updateSnappedObjectPosition(_objectToSnap, _targetPos, _targetRot);

        checkIfSnapped();


    }

    void checkIfSnapped()
    {
        // _objectSnapped latches, so the message and hook fire once per attach until removeObj
        // clears it.
        if (checkIfObjectSnapped && !_objectSnapped && isInPosition())
        {
            setSnapped(true);
            Messenger<GameObject>.Invoke("onObjectSnapped", this, _objectToSnap.gameObject);
            onObjectSnapped(_objectToSnap);
        }
    }

    protected void setSnapped(bool snapped)
    {
        _objectSnapped = snapped;
    }


    protected bool isInPosition()
    {
        // Both must hold: closer than distanceThreshold (0.05 by default) and within
        // rotationAngleThreshold degrees (0.01 by default) of the target rotation.
        return ((Vector3.Distance(_objectToSnap.position, _targetPos) < distanceThreshold) && (Quaternion.Angle(_objectToSnap.rotation, _targetRot) < rotationAngleThreshold));
    }

    protected virtual void onObjectSnapped(Transform snappedObjTrans)
    {

    }

    protected virtual void updateSnappedObjectPosition(Transform snappedObjTrans, Vector3 targetPos, Quaternion targetRot)
    {
        Rigidbody rb = snappedObjTrans.GetComponent<Rigidbody>();

        if (rb != null)
        {
            // Each step passes the current pose, the target and the snap factor to
            // HelperFunctions.applyRecursiveFilter; MovePosition and MoveRotation hand the result
            // to the physics step.
            rb.MovePosition(HelperFunctions.applyRecursiveFilter(snappedObjTrans.position, targetPos, positionSnapFactor));
            rb.MoveRotation(HelperFunctions.applyRecursiveFilter(snappedObjTrans.rotation, targetRot, rotationSnapFactor));

            // if it is still a dynamical body (gets other forces/movement (ie overrides the effect of gravity)
            if (!rb.isKinematic)
            {
                // dampen speed
                rb.velocity *= velocityDampingFactor;
                // Both velocities shrink by the factor each physics step; with the default 0.95,
                // 20 steps leave about 0.36 of the original speed.
                rb.angularVelocity *= velocityDampingFactor;
            }
        }
        else
        {
            snappedObjTrans.position = HelperFunctions.applyRecursiveFilter(snappedObjTrans.position, targetPos, positionSnapFactor);
            snappedObjTrans.rotation = HelperFunctions.applyRecursiveFilter(snappedObjTrans.rotation, targetRot, rotationSnapFactor);
        }
    }
}
