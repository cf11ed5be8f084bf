/*
 * Scales child ProFlare brightness and sizes by Config factors once for the component's lifetime.
 * Then, every real-time second, it enables or disables the flares to match the car-flares setting.
 * Flares tagged FlareAlwaysActive are left out of both steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleFlaresActivator : GARRETRAMonoBehaviour
{
	private bool? flaresEnabled;

	private List<ProFlare> childrenProFlares;

	private bool _flaresModified;

	protected override void onEnable()
	{
		base.onEnable();
		childrenProFlares = new List<ProFlare>(GetComponentsInChildren<ProFlare>(includeInactive: true));
		// This guard stops the factors from compounding each time the component is re-enabled.
		if (!_flaresModified)
		{
			foreach (ProFlare childrenProFlare in childrenProFlares)
			{
				if (!(childrenProFlare.tag == "FlareAlwaysActive"))
				{
					childrenProFlare.GlobalBrightness *= Config.data.carFlareBrightnessFactor;
					childrenProFlare.GlobalScale *= Config.data.carFlareGlobalScaleFactor;
					childrenProFlare.Elements[0].rotationOverTime = 0f;
					childrenProFlare.Elements[0].Scale *= Config.data.carFlareStarScaleFactor;
					childrenProFlare.Elements[0].rotationSpeed = 0f;
					childrenProFlare.Elements[1].Scale *= Config.data.carFlareAnamorphFlareScaleFactor;
				}
			}
			_flaresModified = true;
		}
		StartCoroutine(slowUpdateCo());
	}

	private IEnumerator slowUpdateCo()
	{
		while (true)
		{
			yield return WaitForSecondsRT(1f);
			// Errors are logged inside the loop, so one failure does not end the coroutine.
			try
			{
				// Applies only on the first pass or when the setting has changed since the last
				// pass.
				if (!flaresEnabled.HasValue || flaresEnabled != CustomSettings.data.enableCarFlares)
				{
					flaresEnabled = CustomSettings.data.enableCarFlares;
					foreach (ProFlare childrenProFlare in childrenProFlares)
					{
						if (childrenProFlare.tag != "FlareAlwaysActive")
						{
							childrenProFlare.enabled = flaresEnabled.Value;
						}
					}
				}
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}
	}
}
