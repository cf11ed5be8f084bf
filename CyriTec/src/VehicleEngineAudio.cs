/*
 * Drives layered engine sounds each frame from the RPM reported by VehicleAudio and the vehicle's
 * absolute forward speed. RPM layers take volume and pitch from curves keyed in thousands of RPM,
 * and speed layers from curves keyed in km/h, optionally only in one weather. Gear sounds play on
 * onGearShift messages. _soundOn records whether sources were started, so stopSounds halts
 * everything once when RPM is zero or below, and the next playEngine call restarts the sources.
 */
using System;
using System.Collections.Generic;
using EVP;
using UnityEngine;

public class VehicleEngineAudio : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<WeatherSystem>.Friend
{
	[Serializable]
	public class RPMSound
	{
		public AudioSource source;

		public AnimationCurve volumeOverRPM;

		public AnimationCurve pitchOverRPM;

		/// <summary>
		/// Extra volume added on top of volumeOverRPM, scaled by how little throttle is applied.
		/// </summary>
		public AnimationCurve volChangeOverRPMNoAccel;

		[NonSerialized]
		[HideInInspector]
		public float _lastVolumeChange;
	}

	[Serializable]
	public class SpeedSound
	{
		public AudioSource source;

		public AnimationCurve volumeOverSpeed;

		public AnimationCurve pitchOverSpeed;

		/// <summary>
		/// Undefined plays the sound in every weather; any other value plays it only while that
		/// weather is current.
		/// </summary>
		public WeatherSystem.Weather onlyPlayOnWeather = WeatherSystem.Weather.Undefined;
	}

	[Serializable]
	public class GearSound
	{
		public AudioSource source;

		public bool onGearUp;

		public bool onGearDown;
	}

	[SerializeField]
	private List<RPMSound> rpmSounds = new List<RPMSound>();

	[SerializeField]
	private List<SpeedSound> speedSounds = new List<SpeedSound>();

	[SerializeField]
	private List<GearSound> gearSounds = new List<GearSound>();

	private float _rpm = 500f;

	private float _speed;

	private bool _soundOn = true;

	private Vehicle _veh;

	private VehicleAudio _vehicleAudio;

	public void setRPM(float rpm)
	{
		_rpm = rpm;
	}

	public void setSpeed(float speed)
	{
		_speed = speed;
	}

	protected override void onAwake()
	{
		base.onAwake();
		_veh = GetComponentInParent<Vehicle>();
		_vehicleAudio = GetComponentInParent<VehicleAudio>();
		if (_vehicleAudio != null)
		{
			// The listener is keyed by the VehicleAudio game object, and onDestroy removes it with
			// the same key.
			Messenger<GameObject>.AddListener(MsgEvent.onGearShift, _vehicleAudio.gameObject, onGearShift);
		}
		// Because _soundOn starts true, this stops all sources and clears the flag, so the first
		// playEngine call issues Play.
		stopSounds();
	}

	protected override void onDestroy()
	{
		base.onDestroy();
		if (_vehicleAudio != null)
		{
			Messenger<GameObject>.RemoveListener(MsgEvent.onGearShift, _vehicleAudio.gameObject, onGearShift);
		}
	}

	private void onGearShift(GameObject vehGO)
	{
		if (_vehicleAudio == null)
		{
			return;
		}
		bool shiftedUp = _vehicleAudio.wasLastGearShiftUp();
		// No shift sound when shifting up into gear 1 or 0, or down into 0 or -1, so moves around
		// neutral and reverse stay silent.
		if ((shiftedUp && (_vehicleAudio.simulatedGear == 1 || _vehicleAudio.simulatedGear == 0)) || (!shiftedUp && (_vehicleAudio.simulatedGear == 0 || _vehicleAudio.simulatedGear == -1)))
		{
			return;
		}
		for (int i = 0; i < gearSounds.Count; i++)
		{
			if (gearSounds[i].source != null && ((gearSounds[i].onGearUp && shiftedUp) || (gearSounds[i].onGearDown && !shiftedUp)))
			{
				gearSounds[i].source.Play();
			}
		}
	}

	protected void Update()
	{
		if (_vehicleAudio != null)
		{
			setRPM(_vehicleAudio.getRPM());
		}
		if (_veh != null)
		{
			setSpeed(HelperFunctions.abs(_veh.getForwardSpeed()));
		}
		if (_rpm <= 0f)
		{
			stopSounds();
		}
		else
		{
			playEngine(_rpm, _speed);
		}
	}

	private void stopSounds()
	{
		if (_soundOn)
		{
			_soundOn = false;
			for (int i = 0; i < rpmSounds.Count; i++)
			{
				if (rpmSounds[i].source != null)
				{
					rpmSounds[i].source.Stop();
				}
			}
			for (int j = 0; j < speedSounds.Count; j++)
			{
				if (speedSounds[j].source != null)
				{
					speedSounds[j].source.Stop();
				}
			}
		}
	}

	private void playEngine(float rpm, float speed)
	{
		// Converts to thousands, so 3000 RPM evaluates the curves at 3.
		rpm *= 0.001f;
		for (int i = 0; i < rpmSounds.Count; i++)
		{
			if (!(rpmSounds[i].source == null) && rpmSounds[i].source.gameObject.activeInHierarchy)
			{
				if (!_soundOn)
				{
					rpmSounds[i].source.Play();
				}
				float targetVolumeChange = 0f;
				if (rpmSounds[i].volChangeOverRPMNoAccel != null && _veh != null)
				{
					// With no throttle the full curve value is used, and at full forward or
					// reverse input it drops to zero.
					targetVolumeChange = rpmSounds[i].volChangeOverRPMNoAccel.Evaluate(rpm) * (1f - HelperFunctions.abs(_veh.getForwardInput()));
				}
				// Low-pass filter with factor 0.1, so throttle changes fade the volume offset in
				// over several frames.
				rpmSounds[i]._lastVolumeChange = HelperFunctions.applyRecursiveFilter(rpmSounds[i]._lastVolumeChange, targetVolumeChange, 0.1f);
				if (rpmSounds[i].volumeOverRPM != null)
				{
					rpmSounds[i].source.volume = Mathf.Clamp01(rpmSounds[i].volumeOverRPM.Evaluate(rpm) + rpmSounds[i]._lastVolumeChange);
				}
				if (rpmSounds[i].pitchOverRPM != null)
				{
					rpmSounds[i].source.pitch = rpmSounds[i].pitchOverRPM.Evaluate(rpm);
				}
			}
		}
		// Converts the speed from metres per second to km/h before evaluating the speed curves.
		speed *= 3.6f;
		for (int j = 0; j < speedSounds.Count; j++)
		{
			if (speedSounds[j].source == null || !speedSounds[j].source.gameObject.activeInHierarchy)
			{
				continue;
			}
			bool shouldPlay = (GARRETRAFriendSingleton<WeatherSystem>.instance<VehicleEngineAudio>(this) != null && GARRETRAFriendSingleton<WeatherSystem>.instance<VehicleEngineAudio>(this).getCurrentWeather() == speedSounds[j].onlyPlayOnWeather) || speedSounds[j].onlyPlayOnWeather == WeatherSystem.Weather.Undefined;
			// Also restarts a wanted sound that has stopped playing. Sounds for another weather
			// are stopped but still get their volume and pitch set.
			if (shouldPlay && (!_soundOn || !speedSounds[j].source.isPlaying))
			{
				speedSounds[j].source.Play();
			}
			else if (!shouldPlay)
			{
				speedSounds[j].source.Stop();
			}
			if (speedSounds[j].volumeOverSpeed != null)
			{
				speedSounds[j].source.volume = Mathf.Clamp01(speedSounds[j].volumeOverSpeed.Evaluate(speed));
			}
			if (speedSounds[j].pitchOverSpeed != null)
			{
				speedSounds[j].source.pitch = speedSounds[j].pitchOverSpeed.Evaluate(speed);
			}
		}
		// Set only after both loops, so every RPM source is started in the same call that follows
		// a stop.
		_soundOn = true;
	}
}
