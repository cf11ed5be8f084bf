/*
 * When triggered, passes this object's position plus the strength, range and duration values to
 * CameraEffects.registerBlur.
 */
using UnityEngine;

[AddComponentMenu("selrolix-studios/Effects/Camera effects/Camera Bluring")]
public class CameraBluring : CamEffectRegisterBase
{
    public float strength = 1.0f;

    public float range = 25.0f;

    protected override void registerEffect()
    {
        CameraEffects.registerBlur(transform.position, strength, range, duration);
    }
}
