/*
 * Holds the player's adjustable settings as one lazily loaded object, read from a raw file beside
 * the data folder and written back by save. The data getter loads and deserializes the file on
 * first access. If the file is missing or loading throws, it uses a default-constructed Settings
 * instead. Settings carries audio, camera, graphics and input values, plus per-axis response
 * curves and force-feedback values. Those curves and values live in dictionaries that fill
 * themselves with defaults when first read. save serializes the current object and then runs any
 * registered callbacks through the delegate executor, so listeners see what was stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CustomSettings
{
	private static ES2Settings _saveLoadSettings = new ES2Settings();
	/// <summary>
	/// Resolves to one level above the Unity data folder; the same path is the key for the
	/// existence check, the load and the save.
	/// </summary>
	private static string _saveIdentifier = Application.dataPath + "/../CustomSettings";

	private static CustomSettings.Settings _data = null;
	public static CustomSettings.Settings data
	{
		get
		{
			// Only the first access touches the file; later reads return the cached object even if
			// the file changes.
			if(_data==null)
			{
				if(ES2.Exists(_saveIdentifier,_saveLoadSettings))
				{
					try
					{
						byte[] b = ES2.LoadRaw(_saveIdentifier,_saveLoadSettings);
						_data = GARRETRASerializer.Deserialize<CustomSettings.Settings>(b,true);
					}
					catch(System.Exception e)
					{
						Debug.LogException(e);
						Debug.LogError("Exception while loading CustomSettings! Reset to defaults.");
					}
				}
				// Reached both when no file exists and when loading threw, so callers never get
				// null.
				if(_data==null)
				{
					_data = new CustomSettings.Settings();
				}
			}
			return _data;
		}
	}

	public static void save()
	{
		// Reading through the data property makes sure an object exists, so saving before any read
		// writes the defaults.
		byte[] b = GARRETRASerializer.Serialize(data,true);
		ES2.SaveRaw(b,_saveIdentifier,_saveLoadSettings);
		// Callbacks run only after SaveRaw returns; an exception there skips them.
		if(_onSaveCallback!=null)
		{
			GARRETRADelegateExecutor.Execute(_onSaveCallback);
		}
	}

	private static System.Action _onSaveCallback = null;
	public static void registerOnSaveCallback(System.Action c)
	{
		// Delegate combination: registering the same action twice runs it twice per save, and each
		// unregister removes one registration.
		_onSaveCallback += c;
	}
	public static void unregisterOnSaveCallback(System.Action c)
	{
		_onSaveCallback -= c;
	}

	[Serializable]
	public class Settings
	{
		public float audioGlobalVolume = 1f;
		public float audioMusicVolume = 0.30f;
		public float audioSpeechVolume = 1f;
		public float audioFXVolume = 1f;
		public float audioAmbientVolume = 1f;

		public CameraMode cameraMode = CameraMode.ThirdPerson;
		public float firstPersonFoV = 60f;
		public float thirdPersonFoV = 60f;

		public float pedestrianCount = 40;



		public bool realisticDriveMode = false;

		public bool showSubtitles = true;
		public bool alwaysUpdateVehicleMirrors = false;
		public bool highlightInteractors = true;

		public string demoVersionBusmodel = "GARRETRADefaultBus_" + 3;

		public bool usePSESSAO = true;
		public bool usePSEBloomAndLensFlares = true;
		public bool usePSEAntiAliasing = true;

		public bool enableCarFlares = true;

		public float viewDistance = 300f;

		public bool forceFeedbackEnabled = true;

		[SerializeThis]
		private Dictionary<FFBSettings,float> _ffbSettings = null;

		[System.Serializable]
		public struct ControllerSensitivities
		{
			public float forwardSensitivity;
			public float lateralSensitivity;
			public float steeringWheelSensitivity;
			public float breakSensitivity;

			/// <summary>
			/// Writes all four values into the shared settings object and saves at once, which also
			/// fires the save callbacks.
			/// </summary>
			public void apply()
			{
				CustomSettings.data.setExpAxisSensitivity(InputSetup.ExpAxis.forward,forwardSensitivity);
				CustomSettings.data.setExpAxisSensitivity(InputSetup.ExpAxis.lateral,lateralSensitivity);
				CustomSettings.data.setExpAxisSensitivity(InputSetup.ExpAxis.steeringWheel,steeringWheelSensitivity);
				CustomSettings.data.setExpAxisSensitivity(InputSetup.ExpAxis.brake,breakSensitivity);
				CustomSettings.save();
			}
		}

		[System.Serializable]
		public class AxisCalibration
		{
			public float expSensitivity;
			public float deadzone = 0f;
		}

		/// <summary>
		/// Axes missing from this map are added by getAxisCalibration with sensitivity 1 and
		/// deadzone 0.
		/// </summary>
		[SerializeThis]
		private Dictionary<InputSetup.ExpAxis,AxisCalibration> expSensitivities = new Dictionary<InputSetup.ExpAxis, AxisCalibration>(4);

		public List<InputSetup.RobustGUID> lastConnectedJoysticks = new List<InputSetup.RobustGUID>();
		public InputSetup.RobustGUID preferredConnectedController = new InputSetup.RobustGUID();
		public void clearConnectedJoysticks()
		{
			lastConnectedJoysticks.Clear();
		}
		/// <summary>
		/// Rebuilds the list from scratch, skipping null and disconnected joysticks. If the
		/// preferred controller is no longer among them, it is reset to NotSet.
		/// </summary>
		public void updateConnectedJoysticks( IList<Rewired.Joystick> joysticks )
		{
			lastConnectedJoysticks.Clear();
			foreach(var j in joysticks)
			{
				if(j == null)
				{
					continue;
				}
				if(!j.isConnected)
				{
					continue;
				}
				lastConnectedJoysticks.Add( j.getRobustGUID() );
			}

			if( (preferredConnectedController.isSet()) && (!lastConnectedJoysticks.Contains(preferredConnectedController)) )
			{
				preferredConnectedController = InputSetup.RobustGUID.NotSet;
			}
		}
		public enum FFBSettings
		{
			WheelRange = 0,
			OverallStrength = 1,
			WheelForces = 2,
			Damping = 3,
			CollisionThreshold = 4,
			CollisionForces = 5
		}

		/// <summary>
		/// Stores the GUID even when nothing matches. Returns true only when a config preset
		/// accepts the GUID, in which case its sensitivities are applied and saved.
		/// </summary>
		public bool setPreferredController( InputSetup.RobustGUID robustGuid )
		{
			preferredConnectedController = robustGuid;
			var configMatch = Config.data.controllerPresets.Find(x => x.isValidFor(robustGuid));
			if(configMatch!=null)
			{
				configMatch.sensitivitySettings.apply();
				return true;
			}
			else
			{
				Debug.Log(string.Format("The controller preset to be applied is not yet defined! GUID: {0}",robustGuid));
				return false;
			}
		}


		/// <summary>
		/// Replaces all four entries with new objects, so any deadzone set earlier goes back to 0
		/// as well.
		/// </summary>
		public void resetExpAxisSensitivities()
		{
			expSensitivities[InputSetup.ExpAxis.forward] = new AxisCalibration()
			{
				expSensitivity = 1.2f
			};
			expSensitivities[InputSetup.ExpAxis.lateral] = new AxisCalibration()
			{
				expSensitivity = 1f
			};
			expSensitivities[InputSetup.ExpAxis.steeringWheel] = new AxisCalibration()
			{
				expSensitivity = 0.7f
			};
			expSensitivities[InputSetup.ExpAxis.brake] = new AxisCalibration()
			{
				expSensitivity = 1.2f
			};
		}
		public void setExpAxisSensitivity( InputSetup.ExpAxis axis , float sensitivity )
		{
			// Mutates the stored calibration object, creating the entry first if it is absent;
			// nothing is saved here.
			var axisCalibration = getAxisCalibration( axis );
			axisCalibration.expSensitivity = sensitivity;
		}

		public void setAxisDeadzone( InputSetup.ExpAxis axis , float deadzone )
		{
			var axisCalibration = getAxisCalibration( axis );
			axisCalibration.deadzone = deadzone;
		}

		public AxisCalibration getAxisCalibration( InputSetup.ExpAxis axis )
		{
			AxisCalibration axisCalibration;
			if(!expSensitivities.TryGetValue(axis,out axisCalibration))
			{
				axisCalibration = expSensitivities[axis] = new AxisCalibration()
				{
					expSensitivity = 1f
				};
			}
			return axisCalibration;
		}
		/// <summary>
		/// Maps |raw| from [deadzone,1] onto [0,1], raises the result to 1/expSensitivity and
		/// restores the sign. Example: deadzone 0.1, sensitivity 0.5, raw -0.55 gives InverseLerp
		/// 0.5, then 0.5^2 = 0.25, so the result is -0.25. Inputs at or below the deadzone return
		/// 0.
		/// </summary>
		public static float getExponentialAxis(float rawValue , InputSetup.ExpAxis axis)
		{
			var axisCalibration = CustomSettings.data.getAxisCalibration(axis);
			float deadzonedValue = Mathf.InverseLerp(axisCalibration.deadzone,1f,Mathf.Abs(rawValue));
			if(deadzonedValue > 0f)
			{
				return Mathf.Pow(deadzonedValue,1f / axisCalibration.expSensitivity) * Mathf.Sign(rawValue);
			}
			else
			{
				return 0f;
			}
		}
		/// <summary>
		/// Raises |exp| to expSensitivity and keeps the sign, taking no account of the deadzone.
		/// With sensitivity 0.5, an input of 0.25 gives 0.5.
		/// </summary>
		public static float getRawFromExponentialAxis(float expValue , InputSetup.ExpAxis axis )
		{
			var axisCalibration = CustomSettings.data.getAxisCalibration( axis );
			return Mathf.Pow(HelperFunctions.abs(expValue),axisCalibration.expSensitivity) * Mathf.Sign(expValue);
		}

		public float getFfbSetting(FFBSettings setting)
		{
			// The first access creates the dictionary filled with defaults.
			if(_ffbSettings==null)
			{
				resetFfbSettings();
			}
			if(_ffbSettings==null)
			{
				return 0f;
			}
			float v;
			// A key missing from a loaded dictionary is stored as 1 and returned.
			if(!_ffbSettings.TryGetValue(setting,out v))
			{
				v = _ffbSettings[setting] = 1f;
			}
			return v;
		}
		public void setFfbSetting(FFBSettings setting,float value)
		{
			if(_ffbSettings==null)
			{
				resetFfbSettings();
			}
			if(_ffbSettings==null)
			{
				return;
			}
			_ffbSettings[setting] = value;
		}
		/// <summary>
		/// Reuses an existing dictionary and overwrites all six keys: 900 for WheelRange and
		/// fractions for the rest.
		/// </summary>
		public void resetFfbSettings()
		{
			if(_ffbSettings==null)
			{
				_ffbSettings = new Dictionary<FFBSettings, float>(6);
			}
			_ffbSettings[FFBSettings.WheelRange] = 900f;
			_ffbSettings[FFBSettings.OverallStrength] = 0.5f;
			_ffbSettings[FFBSettings.WheelForces] = 0.8f;
			_ffbSettings[FFBSettings.Damping] = 0.8f;
			_ffbSettings[FFBSettings.CollisionThreshold] = 0.5f;
			_ffbSettings[FFBSettings.CollisionForces] = 0.5f;


		}

		public enum CameraMode
		{
			FirstPerson,
			ThirdPerson
		}



		[SerializeThis]
		public Dictionary<string,int> modPriorities = new Dictionary<string, int>();
	}
}
