/*
 * Registers a camera shake at this object's current position with CameraEffects, using strength,
 * range and the inherited duration.
 */
using UnityEngine;

[AddComponentMenu("selrolix-studios/Effects/Camera effects/Camera Shaker")]
public class CameraShaker : CamEffectRegisterBase {
	public float strength = 0.03f;
	public float range = 25.0f;

	protected override void registerEffect() {
		CameraEffects.registerShaker(transform.position, strength, range, duration);
	}
}
