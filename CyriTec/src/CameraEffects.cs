using UnityEngine;

/// <summary>
/// Camera effects that the CamEffect components and game events register: shakes, blurs and
/// fullscreen blends, each acting within range of a position for a duration (a negative duration
/// lasts until clearAllEffects). Nothing is drawn here, so none is kept.
/// </summary>
public static class CameraEffects
{
	public static void registerShaker(Vector3 position, float strength, float range, float duration)
	{
	}

	public static void registerBlur(Vector3 position, float strength, float range, float duration)
	{
	}

	/// <summary>
	/// A null camera means the main camera.
	/// </summary>
	public static void registerFullScreenBlend(Vector3 position, float range, float maxBlend, float duration, float fadeIn, float fadeOut, Color color, Camera camera)
	{
	}

	/// <summary>
	/// A blend at no position: it acts at any distance.
	/// </summary>
	public static void registerFullScreenBlend(float maxBlend, float duration, float fadeIn, float fadeOut, Color color, Camera camera)
	{
		registerFullScreenBlend(Vector3.zero, float.PositiveInfinity, maxBlend, duration, fadeIn, fadeOut, color, camera);
	}

	public static void clearAllEffects()
	{
	}
}
