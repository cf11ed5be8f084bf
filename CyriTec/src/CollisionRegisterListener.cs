/*
 * Forwards each collision on this object to CollisionRegisterSystem along with the collider that
 * was hit, and enrolls its child colliders on start.
 */
using UnityEngine;

public class CollisionRegisterListener : GARRETRAMonoBehaviour
{
    private Collider _fallbackCollider;


    protected override void onStart()
    {
        this._fallbackCollider = this.GetComponentInChildren<Collider>();
        CollisionRegisterSystem.inst.addCollisionListener(gameObject);
    }

    void OnCollisionEnter(Collision coll)
    {
        // When a collision has no contact points, the first child collider found at start is
        // reported.
        Collider thisC = coll.contacts.Length <= 0 ? this._fallbackCollider : coll.contacts[0].thisCollider;
        CollisionRegisterSystem.inst.registerCollision(thisC, coll);
    }
}
