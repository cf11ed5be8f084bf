/*
 * Toggles and dims a child Light and ProFlare found in onAwake. onStart records their starting
 * intensity and scale, so setIntensity scales relative to them: a base intensity of 2 with f of
 * 0.5 gives 1.
 */
using UnityEngine;

public class BasicLightObserver : GARRETRAMonoBehaviour
{
	protected Light _light;

	protected ProFlare _flare;

	private float _baseIntensity = 1f;

	private float _baseFlareScale = 1f;

	protected override void onAwake()
	{
		base.onAwake();
		_light = GetComponentInChildren<Light>();
		_flare = GetComponentInChildren<ProFlare>();
	}

	protected override void onStart()
	{
		if ((bool)_light)
		{
			_baseIntensity = _light.intensity;
		}
		if ((bool)_flare)
		{
			_baseFlareScale = _flare.GlobalScale;
		}
	}

	protected virtual void enableLight(bool on)
	{
		if ((bool)_light)
		{
			_light.enabled = on;
		}
		if ((bool)_flare)
		{
			_flare.gameObject.SetActive(on);
		}
	}

	public void useLight(bool use)
	{
		if (!use)
		{
			// Destroys every child Light component; passing true does nothing.
			Light[] componentsInChildren = GetComponentsInChildren<Light>();
			foreach (Light obj in componentsInChildren)
			{
				Object.Destroy(obj);
			}
		}
	}

	protected void setIntensity(float f)
	{
		if ((bool)_light)
		{
			_light.intensity = _baseIntensity * f;
		}
		if ((bool)_flare)
		{
			_flare.GlobalScale = _baseFlareScale * f;
		}
	}
}
