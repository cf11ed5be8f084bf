using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// A continuous collision detection component that works like a delegate (and thus not as a component). 
/// It is based on raycasts.
/// </summary>
public class GARRETRAContinuousCollisionDetection : GARRETRASingleton<GARRETRAContinuousCollisionDetection>
{
    /// <summary>
    /// The given amount of units to move back the body's position after a collision, depending on its extends.
    /// </summary>
    public const float skinWidth = 0.1f;

    /// <summary>
    /// Wheter to use a spherecast instead of a raycast to detect collisions.
    /// </summary>
    public bool useSpherecastByDefault = false;

    /// <summary>
    /// A collection holding permanent objects to observe.
    /// </summary>
    public List<Rigidbody> permanentCCDObjects = new List<Rigidbody>();

    /// <summary>
    /// A layer mask defining which colliders should be considered (all on default).
    /// </summary>
    public LayerMask allowedColliderLayer = (LayerMask) 0;

    /// <summary>
    /// A layer mask used to ignore certain layers on ccd raycasts (none on default).
    /// </summary>
    public LayerMask ignoreLayersOnRaycasts = (LayerMask) 0;

    /// <summary>
    /// How strong should collisions affect the movement of the objects.
    /// </summary>
    public float bouncinessOnCollision = 0.05f;

    /// <summary>
    /// A collection holding certain information about the objects that are going to be observed.
    /// </summary>
    private Dictionary<Rigidbody, BodyInfo> _observedObjects = new Dictionary<Rigidbody, BodyInfo>();

    /// <summary>
    /// Holds any raycast/spherecast hit temporarily.
    /// </summary>
    private List<RaycastHit> _raycastHits = new List<RaycastHit>(16);

    /// <summary>
    /// Invoked with the observed body and the collider it ran into.
    /// </summary>
    private Action<Rigidbody, Collider> _collisionCallback;

    public void registerCollisionCallback(Action<Rigidbody, Collider> c)
    {
        this._collisionCallback += c;
    }

    public void unregisterCollisionCallback(Action<Rigidbody, Collider> c)
    {
        this._collisionCallback -= c;
    }

    /// <summary>
    /// A duration of -1 keeps these bodies observed for good.
    /// </summary>
    protected override void onStart()
    {
        foreach (var item in permanentCCDObjects)
        {
            registerBody(item, -1);
        }
    }

    /// <summary>
    /// Registers a new body for observed ccd.
    /// </summary>
    /// <param name="body"></param>
    public void registerBody(Rigidbody body, float observationDuration)
    {
        this.registerBody(body, observationDuration, useSpherecastByDefault);
    }

    /// <summary>
    /// Registers a new body for observed ccd.
    /// </summary>
    /// <param name="body"></param>
    public void registerBody(Rigidbody body, float observationDuration, bool useSphereCast)
    {
        // - Check if the object is nothing, then just return
        if (body == null) return;

        // - Check if the body is already part of this ccd monitoring process
        BodyInfo info;
        // On re-registration the larger duration is kept, e.g. 2 and 5 give 5.
        if (_observedObjects.TryGetValue(body, out info))
        {
            // - Update existing data
            info.timeLeft = Mathf.Max(info.timeLeft, observationDuration);
            info.useSphereCast = info.useSphereCast ? info.useSphereCast : useSphereCast; // always use spherecast if at least one registration used it
        }
        else
        {
            // - Create the body info
            info = new BodyInfo();
            info.rb = body;
            info.timeLeft = observationDuration;
            info.useSphereCast = useSphereCast;
        }

        // - Search for any collider on the body which also is not a trigger
        Collider col = null;
        // Only the first non-trigger collider on an allowed layer is used, and its bounds define
        // the extents.
        var colliders = info.rb.GetComponentsInChildren<Collider>();
        foreach (var c in colliders)
        {
            if (c.isTrigger) continue;
            // A collider passes only if its layer's bit is set in the mask, e.g. layer 8 needs bit
            // 1 << 8. With the mask at 0, no collider passes.
            if ((allowedColliderLayer.value & (1 << c.gameObject.layer)) == 0) continue;

            col = c;
            break;
        }
        // For a body that is already observed, the duration and spherecast updates above still
        // stick, since info is the stored object.
        if (col == null) return;

        // - Memorize the current position of the object
        info.prevPos = info.rb.position;

        // - Calculate the minimal extend of the object
        float minExtend = Mathf.Min(Mathf.Min(col.bounds.extents.x, col.bounds.extents.y), col.bounds.extents.z);

        // Create the temporary partial spherecast/raycast/ccd length to be traveled
        info.partialAndMinSqExtent.x = minExtend * 0.9f; // how far back should a body be moved if it collides
        // Extents (0.5, 1, 2) give x = 0.45 and y = 0.25, so the body must move more than 0.5
        // units in a step before any cast is made.
        info.partialAndMinSqExtent.y = minExtend * minExtend; // to which square distance should you have traveled between capsules to consider a collision
         
        // Extract the permitted collision layer
        info.layerMask = (int)HelperFunctions.extractCollisionLayerMask(col.gameObject.layer);
        // XOR with 0x7FFFFFFF flips bits 0 to 30, so every layer set in ignoreLayersOnRaycasts is
        // cleared. For example, ignoring 0b100 clears layer 2.
        info.layerMask &= (int)(ignoreLayersOnRaycasts.value ^ 0x7FFFFFFF);

        // - Register for CCD
        _observedObjects[body] = info;
    }

    /// <summary>
    /// Expired bodies are only noted during the loop and removed afterwards, because the dictionary
    /// cannot change while it is enumerated. At most one body is removed per step.
    /// </summary>
    void FixedUpdate()
    {
        // - Holds the body for which the collision checks should end
        Rigidbody bodyToRemove = null;
        bool remove = false;

        // - Check for collisions for each body
        foreach (var item in _observedObjects)
        {
            // - Check if the body is null
            if (item.Key == null) continue;

            // - Access information about the body
            BodyInfo info = item.Value;

            // - Verify the time left for the monitoring
            if (info.timeLeft > 0 && info.timeLeft - Time.fixedDeltaTime <= 0)
            {
                // Reached when this step would use up the remaining time. With timeLeft 0.05 and
                // fixedDeltaTime 0.02, the body runs two more checks (0.03, 0.01) and is removed
                // on the third step. Other bodies expiring in the same step skip the decrement, so
                // they match again next step.
                bodyToRemove = item.Key;
                remove = true;
                continue;
            }
            // Permanent bodies (negative time) never pass the removal check above. After a
            // collision, a timed body is left with 0.001, so it is removed on the next step.
            info.timeLeft -= Time.fixedDeltaTime;

            // - We need a collision check for this body, so perform it
            bool collisionDetected = this.checkCollision(info.rb);

            // - If we are supposed to check for collisions again, reset the time left
            if (collisionDetected == true && info.timeLeft > 0)
                info.timeLeft = 0.001f;
        }

        // - Remove the monitoring for any body that due to the time to live
        if (remove)
            _observedObjects.Remove(bodyToRemove);
    }

    /// <summary>
    /// Performs a collision check on the given body, 
    /// and resolves any issue before returning true if a collision was detected.
    /// </summary>
    /// <param name="body"></param>
    /// <returns></returns>
    public bool checkCollision(Rigidbody body)
    {
        BodyInfo info;
        // Bodies that are not registered are never checked and report no collision.
        if (_observedObjects.TryGetValue(body, out info) == false) return false;

        // - Calculate the distance traveled
        Vector3 distVec = (Vector3)(body.position - info.prevPos);
        float distTraveledSq = distVec.sqrMagnitude;
        // Only computed when the body moved more than its minimal extent. A hit is only possible
        // then, so the later division by it never sees zero.
        float distTraveled = 0f;
        int bodyIndex = -1;

        // - If the body hasn't moved, don't check for cc
        if (distTraveledSq > info.partialAndMinSqExtent.y)
        {
            // - Calculate the distance traveled
            distTraveled = Mathf.Sqrt(distTraveledSq);

            // - Perform a raycastall to predict collisions
            _raycastHits.Clear();
            // The ray runs from the previous to the current position, over exactly the distance
            // travelled.
            _raycastHits.AddRange(Physics.RaycastAll(info.prevPos, distVec, distTraveled, info.layerMask));
            // RaycastAll returns hits in no set order. Sorting ascending makes the first accepted
            // hit the nearest.
            _raycastHits.Sort(delegate(RaycastHit x, RaycastHit y) { if (x.distance == y.distance) return 0; else return (x.distance < y.distance) ? -1 : 1; });

            // - Check which object was placed next to the body (distance > 0), but hit one of the colliders, 
            // that is not part of this body and again not a trigger
            for (int i = 0; i < _raycastHits.Count; i++)
            {
                // Hits on the body's own colliders are skipped.
                if (_raycastHits[i].collider.attachedRigidbody == body) continue;
                if (_raycastHits[i].collider.isTrigger) continue;

                // We found our body
                bodyIndex = i;
                break;
            }
        }

        // - If there was a body found on the raycast path
        if (bodyIndex >= 0)
        {
            // Fires before the collision is resolved, so subscribers see the body still at its
            // penetrating position.
            if (this._collisionCallback != null)
            {
                this._collisionCallback(info.rb, this._raycastHits[bodyIndex].collider);
            }

            // - Resolve the collision
            // Calculate the hit position and surface normal
            Vector3 raycastHitPos = _raycastHits[bodyIndex].point;
            // The velocity is reflected on this normal and scaled by bounciness, e.g. (0,-10,0) on
            // (0,1,0) gives (0,10,0), then (0,0.5,0). The body is placed 0.9 of its minimal extent
            // back from the hit point along its travel direction.
            Vector3 surfaceNormal = _raycastHits[bodyIndex].normal;

            // Get the rigidbody shortcut
            Rigidbody rigidbody = _raycastHits[bodyIndex].collider.attachedRigidbody;
            // Static colliders have no attached rigidbody and get no push. The impulse is velocity
            // * mass * (1 - bounciness), e.g. 10 * 2 * 0.95 = 19.
            if (rigidbody != null)
            {
                // Push the other body forward
                rigidbody.AddForceAtPosition(info.rb.velocity * info.rb.mass * (1 - this.bouncinessOnCollision), raycastHitPos, ForceMode.Impulse);
            }

            // Move the body back a little (about minimal extend) to prevent strange penetration resolve by the physics engine afterwards
            body.position = raycastHitPos - distVec / distTraveled * info.partialAndMinSqExtent.x;

            // Simulate a bounce-off of the ground
            if (!body.isKinematic)
            {
                // Get the component of the velocity vector that goes against the collision normale
                Vector3 velOnNormal = Vector3.Dot(surfaceNormal, body.velocity) * surfaceNormal;

                // Subtract it twice to create a bounce affect
                body.velocity -= 2.0f * velOnNormal;

                // Dampen the velocity due to the bounce
                body.velocity *= this.bouncinessOnCollision;
            }
        }

        // - Save the last position of the body
        info.prevPos = body.position;

        // - If we hit any other body, return true
        return (bodyIndex >= 0);
    }

    /// <summary>
    /// Holds temporary settings for bodies that can be monitored.
    /// </summary>
    private class BodyInfo
    {
        /// <summary>
        /// The rigidbody which is monitored.
        /// </summary>
        public Rigidbody rb;

        /// <summary>
        /// Wheter or not to use the spherecast or raycast approach.
        /// </summary>
        public bool useSphereCast = false;

        /// <summary>
        /// The previous position before the monitoring occured. Used to estimate what was between both points.
        /// </summary>
        public Vector3 prevPos;

        /// <summary>
        /// x - defines the partial distance traveled when a collision occurs
        /// y - defines the minimal squared distance traveled before using monitoring, else try to save performance
        /// </summary>
        public Vector2 partialAndMinSqExtent;

        /// <summary>
        /// The time left to observe this body. Can also be negative for permanent checks.
        /// </summary>
        public float timeLeft;

        /// <summary>
        /// The permitted layer for collisions. 
        /// </summary>
        public int layerMask;
    }
}
