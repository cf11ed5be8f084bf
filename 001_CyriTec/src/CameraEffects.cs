using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the camera effects that the CamEffect components and game events register: shakes,
/// blurs and fullscreen blends, each acting within range of a position for a duration (a
/// negative duration lasts until clearAllEffects). The effects are kept here; nothing is drawn.
/// </summary>
public static class CameraEffects
{
	class Effect
	{
		public string type;
		public Vector3 position;
		public float range, strength, duration, fadeIn, fadeOut, startTime;
		public Color color;
		public Camera camera;
	}

	static List<Effect> _effects = new List<Effect>();

	public static void registerShaker(Vector3 position, float strength, float range, float duration)
	{
		_effects.Add(new Effect { type = "shake", position = position, strength = strength, range = range, duration = duration, startTime = Time.time });
	}

	public static void registerBlur(Vector3 position, float strength, float range, float duration)
	{
		_effects.Add(new Effect { type = "blur", position = position, strength = strength, range = range, duration = duration, startTime = Time.time });
	}

	/// A null camera means the main camera.
	public static void registerFullScreenBlend(Vector3 position, float range, float maxBlend, float duration, float fadeIn, float fadeOut, Color color, Camera camera)
	{
		_effects.Add(new Effect { type = "blend", position = position, range = range, strength = maxBlend, duration = duration, fadeIn = fadeIn, fadeOut = fadeOut, color = color, camera = camera, startTime = Time.time });
	}

	/// A blend at no position: it acts at any distance.
	public static void registerFullScreenBlend(float maxBlend, float duration, float fadeIn, float fadeOut, Color color, Camera camera)
	{
		registerFullScreenBlend(Vector3.zero, float.PositiveInfinity, maxBlend, duration, fadeIn, fadeOut, color, camera);
	}

	public static void clearAllEffects()
	{
		_effects.Clear();
	}
}
