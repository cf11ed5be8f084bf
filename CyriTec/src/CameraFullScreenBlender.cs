/*
 * Hands CameraEffects a full-screen colour blend centred at this object's current position, using
 * the inspector fields plus the inherited duration.
 */
using UnityEngine;

[AddComponentMenu("selrolix-studios/Effects/Camera effects/Camera Fullscreen Blender")]
public class CameraFullScreenBlender : CamEffectRegisterBase {
	public float maxBlendFactor = 1.0f;
	public float range = 25.0f;
	public Color blendColor = Color.white;
	public float fadeInTime = 0.5f;
	public float fadeOutTime = 0.5f;

	protected override void registerEffect() {
		CameraEffects.registerFullScreenBlend(transform.position, range, maxBlendFactor, duration, fadeInTime, fadeOutTime, blendColor, null);
	}
}
