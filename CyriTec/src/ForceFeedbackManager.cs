/*
 * Drives wheel force feedback and LEDs through the Logitech SDK from bus state pushed in by
 * updateBusParameters and playCollision. A coroutine checks the setting every 0.2 s. When it is
 * on, the coroutine initializes the SDK, records which devices support force feedback and applies
 * custom controller properties; when it is off, it shuts the SDK down and restores the saved
 * defaults. Each frame while the player drives, Update combines a speed-scaled centering force and
 * a short bump pulse into one constant force, then adds a timed frontal collision, a
 * speed-dependent damper and RPM LEDs on every recorded device.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForceFeedbackManager : GARRETRAFriendSingleton<ForceFeedbackManager>
{
    /// <summary>
    /// A tire bump must exceed the minimum times the user threshold; the excess is then divided by
    /// the maximum, so with both settings at 1 a bump of 60000 gives (60000 - 20000) / 100000 =
    /// 0.4.
    /// </summary>
    const float _minTireForceForCollision = 20000.0F;
    const float _maxTireForceForCollision = 100000.0F;
    /// <summary>
    /// The centering factor is speed divided by this and is not clamped, so speed 15 gives 1 and
    /// speed 30 gives 2.
    /// </summary>
    const float _speedNormalizationFactor = 15.0F;
    const float _centeringForceScaleFactor = 7.0F;
    const int _lowSpeedDamping = 50;
    const int _drivingDamperForce = 10;
    const float _maxSpeedForLowSpeedDamping = 4.0F;
    /// <summary>
    /// Near centre the steering factor is boosted by 1 + 5·exp(-40·|s|): at |s| = 0.05 that is 1 +
    /// 5·e^-2 ≈ 1.68, falling toward 1 as the wheel turns further.
    /// </summary>
    const float _steeringAngleNonlinearContribution = 5.0F;
    const float _steeringAngleNonlinearity = 40.0F;
    const float _frontalCollisionDuration = 0.25F;
    const float _bumpDuration = 0.5F;
    const float _rpmLedActivationThreshold = 200.0F;
    const float _rpmRedLedActivationThreshold = 4000.0F;

    // state variables
    private bool _forceFeedbackPlaying = false;
    /// <summary>
    /// Collision and bump are each a magnitude plus a start time; Update applies each only while
    /// start plus its duration is still ahead of Time.time.
    /// </summary>
    private float _frontalCollisionMag;
    private float _frontalCollisionStart;
    private float _bumpMag;
    private float _bumpStart;
    /// <summary>
    /// Last values pushed by updateBusParameters, read by Update on the next frame.
    /// </summary>
    private float _currentSteeringFactor;
    private float _currentSpeed;
    private float _currentRpm;
    private bool _sdkInitialized = false;

    /// <summary>
    /// Read from device 0 at initialization and written back on shutdown and destroy.
    /// </summary>
    LogitechGSDK.LogiControllerPropertiesData _defaultControllerProperties = new LogitechGSDK.LogiControllerPropertiesData();
    List<int> _forceFeedbackDeviceIndices = new List<int>();

    protected override void onStart()
    {
        base.onStart();

        StartCoroutine(checkForSettingAndInitialize());
    }

    private IEnumerator checkForSettingAndInitialize()
    {
        while (true)
        {
            if (CustomSettings.data.forceFeedbackEnabled && !_sdkInitialized)
            {
                LogitechGSDK.LogiSteeringInitialize(false);

                // Calls LogiUpdate once per frame until it succeeds; the setting is not rechecked
                // while this loop waits.
                while (!_sdkInitialized)
                {
                    // wait until connection to device works
                    _sdkInitialized = LogitechGSDK.LogiUpdate();
                    yield return new WaitForEndOfFrame();
                }
                _forceFeedbackDeviceIndices.Clear();
                // Only device indices 0 and 1 are probed.
                for (int i = 0; i < 2; i++)
                {
                    if (LogitechGSDK.LogiHasForceFeedback(i))
                    {
                        _forceFeedbackDeviceIndices.Add(i);
                    }
                }

                // get Logitech's default settings
                LogitechGSDK.LogiGetCurrentControllerProperties(0, ref _defaultControllerProperties);

                // use custom controller properties for more static damper force
                LogitechGSDK.LogiControllerPropertiesData controllerProperties = new LogitechGSDK.LogiControllerPropertiesData();
                controllerProperties.wheelRange = 900;
                controllerProperties.forceEnable = true;
                controllerProperties.defaultSpringEnabled = true;
                controllerProperties.defaultSpringGain = 100;
                controllerProperties.springGain = 100;
                controllerProperties.overallGain = 100;
                controllerProperties.damperGain = 100;
                LogitechGSDK.LogiSetPreferredControllerProperties(controllerProperties);
            }
            else if (!CustomSettings.data.forceFeedbackEnabled && _sdkInitialized)
            {
                // Forces are stopped before the default properties are restored and the SDK is
                // shut down.
                stopForceFeedbackForces();
                LogitechGSDK.LogiSetPreferredControllerProperties(_defaultControllerProperties);

                LogitechGSDK.LogiSteeringShutdown();
                _sdkInitialized = false;
            }

            yield return new WaitForSeconds(0.2F);
        }
    }

    public void Update()
    {
        if (GARRETRASingleton<LevelSwitcher>.inst.isInMainMenu())
            return;
        
        if (!_sdkInitialized)
            return;

        // Continues if forces are still playing and need stopping, or if the setting is on.
        if (!_forceFeedbackPlaying && !CustomSettings.data.forceFeedbackEnabled)
            return;

        if (LogitechGSDK.LogiUpdate())
        {
            // A time scale below 0.05 counts as paused, so forces stop just as they do outside
            // driving.
            if (GARRETRASingleton<GameSessionManager>.inst.isInCompanyManagement() || 
                GARRETRASingleton<GameSessionManager>.inst.isInNotepad() || 
                !Registry.player.isDriving() ||
                !CustomSettings.data.forceFeedbackEnabled || Time.timeScale < 0.05F)
            {
                stopForceFeedbackForces();
                return;
            }
            _forceFeedbackPlaying = true;

            // compute global strength factor (user settings)
            float overallSetting = CustomSettings.data.getFfbSetting(CustomSettings.Settings.FFBSettings.OverallStrength);

            // compute centering force based on factor and speed
            float centeringForceDirection = Mathf.Sign(_currentSteeringFactor);
            float centeringForceMagnitude = HelperFunctions.abs(_currentSteeringFactor);
            float nonlinearityFactor = centeringForceMagnitude * (1.0F + _steeringAngleNonlinearContribution * Mathf.Exp(-centeringForceMagnitude * _steeringAngleNonlinearity));
            float centeringSpeedDependency = _currentSpeed / _speedNormalizationFactor; // we want some strength at slow speeds, and maximum strength at e.g. 30 km/h
            // Example with steering 0.1, speed 15 and settings at 1: 0.1·(1 + 5·e^-4) ≈ 0.109,
            // times 1, 7 and 100 gives about 76.
            float centeringForce = 100.0F *
                centeringForceDirection *
                nonlinearityFactor *
                centeringSpeedDependency * _centeringForceScaleFactor * CustomSettings.data.getFfbSetting(CustomSettings.Settings.FFBSettings.WheelForces);
            float totalForce = centeringForce;

            // add bumpiness
            if (_bumpStart + _bumpDuration > Time.time)
            {
                totalForce += _bumpMag;
            }

            // adjust total force according to overall strength
            totalForce *= overallSetting;

            // compute damper force
            int frontalCollisionForce = Mathf.RoundToInt(_frontalCollisionStart + _frontalCollisionDuration > Time.time ? overallSetting * _frontalCollisionMag : 0.0F);
            // Lerp clamps its weight, so damping runs from 50 at standstill to 10 once speed
            // reaches 4; at speed 2 the weight is 0.25, giving 40 before the settings scale it.
            int speedDependentDamperForce = (int)(overallSetting * CustomSettings.data.getFfbSetting(CustomSettings.Settings.FFBSettings.Damping) * Mathf.Lerp(_lowSpeedDamping, _drivingDamperForce, HelperFunctions.squared(_currentSpeed / _maxSpeedForLowSpeedDamping)));

            // apply forces
            foreach (int deviceIndex in _forceFeedbackDeviceIndices)
            {
                // The cast truncates toward zero, so forces below 1 in magnitude become 0.
                LogitechGSDK.LogiPlayConstantForce(deviceIndex, (int) totalForce);
                if (frontalCollisionForce > 0)
                {
                    LogitechGSDK.LogiPlayFrontalCollisionForce(deviceIndex, frontalCollisionForce);
                }

                LogitechGSDK.LogiPlayLeds(deviceIndex, _currentRpm, _rpmLedActivationThreshold, _rpmRedLedActivationThreshold);
                LogitechGSDK.LogiPlayDamperForce(deviceIndex, speedDependentDamperForce);
            }
        }
    }

    protected override void onDestroy()
    {
        stopForceFeedbackForces();
        LogitechGSDK.LogiSetPreferredControllerProperties(_defaultControllerProperties);
        LogitechGSDK.LogiSteeringShutdown();

        base.onDestroy();
    }

    public void stopForceFeedbackForces()
    {
        // Only effects the SDK reports as playing are stopped, and _forceFeedbackPlaying is
        // cleared so Update stops calling the SDK.
        foreach (int deviceIndex in _forceFeedbackDeviceIndices)
        {
            if (LogitechGSDK.LogiIsPlaying(deviceIndex, LogitechGSDK.LOGI_FORCE_CONSTANT))
            {
                LogitechGSDK.LogiStopConstantForce(deviceIndex);
            }
            if (LogitechGSDK.LogiIsPlaying(deviceIndex, LogitechGSDK.LOGI_FORCE_DAMPER))
            {
                LogitechGSDK.LogiStopDamperForce(deviceIndex);
            }
            LogitechGSDK.LogiPlayLeds(deviceIndex, 10.0F, 20.0F, 30.0F);
        }

        // tell update method that it doesn't need to call the sdk forces anymore.
        _forceFeedbackPlaying = false;
    }

    public void playCollision(float magnitudePercentage, float balance, bool isFrontalCollision)
    {
        // Balance moves rumble between the two motors: magnitude 0.4 with balance 0.5 gives 0.2
        // and 0.6.
        _frontalCollisionMag = magnitudePercentage * 100.0F;
        _frontalCollisionStart = Time.time;

        GARRETRAFriendSingleton<InputSetup>.inst.setXInputRumble(magnitudePercentage * (1.0F - balance), magnitudePercentage * (1.0F + balance), _frontalCollisionDuration);
    }

    private void playBump(float signedNormalizedMag)
    {
        // The bump pulse is scaled to a fifth of full force, so 0.4 becomes 8 before the overall
        // strength applies.
        _bumpMag = signedNormalizedMag * 100.0F * 0.2F;
        _bumpStart = Time.time;

        GARRETRAFriendSingleton<InputSetup>.inst.setXInputRumble(signedNormalizedMag, -signedNormalizedMag, _frontalCollisionDuration);
    }

    public void updateBusParameters(bool engineOn, float wheelAngleFactor, float tireBump, float speed, float rpm)
    {
        _currentSteeringFactor = wheelAngleFactor;
        _currentSpeed = speed;
        _currentRpm = rpm;

        // Only the tire bump can start a pulse; steering, speed and rpm are just stored for
        // Update.
        if (HelperFunctions.abs(tireBump) > _minTireForceForCollision * CustomSettings.data.getFfbSetting(CustomSettings.Settings.FFBSettings.CollisionThreshold))
        {
            float collisionMag = CustomSettings.data.getFfbSetting(CustomSettings.Settings.FFBSettings.CollisionForces) * 
                                 (HelperFunctions.abs(tireBump) - _minTireForceForCollision) / _maxTireForceForCollision *
                                 Mathf.Sign(tireBump);
            playBump(collisionMag);
        }
    }
}
