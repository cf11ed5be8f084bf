/*
 * Passes collision events to subscribed callbacks and attaches a CollisionRegisterListener to
 * objects whose colliders lie on layers in registerLayers. On awake it scans every collider in the
 * scene, and addCollisionListener(GameObject) lets objects created later join. When a collider has
 * a rigidbody, the listener goes on the rigidbody's object, so a compound body gets a single
 * listener.
 */
using System;
using UnityEngine;

public class CollisionRegisterSystem : GARRETRASingleton<CollisionRegisterSystem>
{
    private Action<Collider, Collision> _collisionCallbacks;
    public LayerMask registerLayers = 0;

    public void registerCollisionCallback(Action<Collider, Collision> callback)
    {
        this._collisionCallbacks += callback;
    }

    public void unregisterCollisionCallback(Action<Collider, Collision> callback)
    {
        this._collisionCallbacks -= callback;
    }

    protected override void onAwake()
    {
        base.onAwake();

        var oo = FindObjectsOfType(typeof(Collider)) as Collider[];
        foreach (var c in oo)
        {
            this.addCollisionListener(c);
        }
    }

    public void addCollisionListener(GameObject obj)
    {
        var objColl = obj.GetComponentsInChildren<Collider>();
        foreach (var coll in objColl)
        {
            this.addCollisionListener(coll);
        }
    }

    public void addCollisionListener(Collider c)
    {
        // Layer bit test: for example, layer 8 is included when bit value 256 is set in the mask.
        if ((this.registerLayers.value & (1 << c.gameObject.layer)) != 0)
        {
            GameObject obj = c.gameObject;
            if (c.attachedRigidbody != null)
            {
                obj = c.attachedRigidbody.gameObject;
            }
            if (obj.GetComponent<CollisionRegisterListener>() == null)
            {
                obj.AddComponent<CollisionRegisterListener>();
            }
        }
    }

    public void registerCollision(Collider thisCollider, Collision coll)
    {
        // With no subscribers, the collision is dropped.
        if (this._collisionCallbacks != null)
        {
            this._collisionCallbacks(thisCollider, coll);
        }
    }
}
