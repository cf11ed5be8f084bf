using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game time scale built from named modifiers: Time.timeScale is the product of all of them. A
/// modifier set back to 1 is dropped, so each system undoes only its own slowdown.
/// </summary>
public static class GARRETRATime
{
	static Dictionary<string, float> _modifiers = new Dictionary<string, float>();

	public static float timeScale { get { return Time.timeScale; } }

	public static float fixedDeltaTime { get { return Time.fixedDeltaTime; } }

	public static void setTimescaleModifier(string id, float factor)
	{
		if (factor == 1f)
			_modifiers.Remove(id);
		else
			_modifiers[id] = factor;

		float scale = 1f;
		foreach (var modifier in _modifiers.Values)
			scale *= modifier;
		Time.timeScale = scale;
	}
}
