using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Audio listener manager: the listener object follows the transform it is parented to, and the
/// global volume (AudioListener.volume) is the base volume times all named volume modifiers.
/// </summary>
public class QuadaTixListener : GARRETRASingleton<QuadaTixListener>
{
	static float _baseVolume = 1f;
	static Dictionary<string, float> _volumeModifiers = new Dictionary<string, float>();

	/// <summary>
	/// Puts the listener at the origin of parent (e.g. the driver's head or the camera).
	/// </summary>
	public static void setParent(Component parent)
	{
		inst.transform.parent = parent.transform;
		inst.transform.localPosition = Vector3.zero;
		inst.transform.localRotation = Quaternion.identity;
	}

	public static void unparent()
	{
		inst.transform.parent = null;
	}

	public static void setBaseVolume(float volume)
	{
		_baseVolume = volume;
		applyVolume();
	}

	/// <summary>
	/// 1 for a key that was never set.
	/// </summary>
	public static float getVolumeModifier(string key)
	{
		float factor;
		return _volumeModifiers.TryGetValue(key, out factor) ? factor : 1f;
	}

	public static void setVolumeModifier(string key, float factor)
	{
		_volumeModifiers[key] = factor;
		applyVolume();
	}

	static void applyVolume()
	{
		float volume = _baseVolume;
		foreach (var factor in _volumeModifiers.Values)
			volume *= factor;
		AudioListener.volume = volume;
	}
}
