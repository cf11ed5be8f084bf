/*
 * Plays a sound for collision events, with volume scaled by impact speed. The base class receives
 * collisionSounds as its event list through getEventInfoList, in the same order, and index refers
 * to an entry in that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class CollisionSoundTriggerSystem : CollisionTriggerSystemBase
{
    public float impactSpeedForMaxVolume = 10f;
    [HideInInspector]
    public List<CollisionSoundInfo> collisionSounds = new List<CollisionSoundInfo>();

    protected override List<CollisionEventInfo> getEventInfoList()
    {
        return this.collisionSounds.Cast<CollisionEventInfo>().ToList();
    }

    protected override void onCollisionEvent(int index, Collider thisCollider, Collision coll)
    {
        float impactSpeed = coll.relativeVelocity.magnitude;
        // Volume rises linearly from minMaxVolume.x at minImpactSpeed to minMaxVolume.y at
        // impactSpeedForMaxVolume, clamped at both ends. For example, with min 2, max 10 and speed
        // 6 the factor is 0.5, giving 0.75 for the default 0.5-1 range.
        float volume = Mathf.Lerp(
            this.collisionSounds[index].minMaxVolume.x,
            this.collisionSounds[index].minMaxVolume.y,
            Mathf.Clamp01((impactSpeed - this.minImpactSpeed) / (this.impactSpeedForMaxVolume - this.minImpactSpeed))
        );
        AudioController.Play(this.collisionSounds[index].triggerEvent, thisCollider.transform, volume);
    }


    [Serializable]
    public class CollisionSoundInfo : CollisionEventInfo
    {
        public Vector2 minMaxVolume = new Vector2(0.5f, 1f);
        public string triggerEvent = String.Empty;
        public int triggerCategory;
    }
}
