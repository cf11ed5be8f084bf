/*
 * Drives the sound of a traffic vehicle from the Vehicle and VehicleNPCMotor components on the
 * same object, not from Rigidbody wheel physics. On enable it collects child AudioSources, records
 * their volumes, registers them with AudioLODSystem and fades them in over 20 frames; until that
 * fade ends, per-frame audio and collision sounds are skipped. FixedUpdate turns the motor's wheel
 * speed into a simulated gear and engine RPM, which feed the engine loop, turbo and transmission,
 * and it also drives the wind loop. Update drives the skid loop from sideways velocity. Engine
 * start/stop, impacts and the horn spawn short-lived one-shot sources through PlayOneTime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 交通車專用 Audio
// VehicleNPCMotor 很多功能沒實作, 所以載具的速度, 要由 VehicleNPCMotor 決定, 而不是 Rigidbody
public class VehicleNPCAudio : GARRETRAMonoBehaviour
{
    public class WheelAudioData
    {
        public float lastDownforce = 0;
        public float lastWheelBumpTime = 0;
    }

    /// <summary>
    /// Engine loop settings; DoEngineAudio maps simulated RPM between idleRpm and maxRpm onto the
    /// pitch and volume ranges.
    /// </summary>
    [Serializable]
    public class Engine
    {
        public AudioSource audioSource = null;

        [Space(5)]
        public float idleRpm = 600;
        public float idlePitch = 0.25f;
        public float idleVolume = 0.4f;

        [Space(5)]
        public float maxRpm = 6000;
        public float maxPitch = 1.5f;
        public float maxVolume = 0.6f;

        [Space(5)]
        public float throttleRpmBoost = 500;
        public float throttleVolumeBoost = 0.4f;

        [Space(5)]
        public float wheelsToEngineRatio = 16;

        /// <summary>
        /// Raised to 2 in onEnable if set lower, because the gear math treats first gear and the
        /// later gears separately.
        /// </summary>
        public int gears = 5;

        /// <summary>
        /// First gear spans idleRpm to gearUpRpm; each later gear spans gearDownRpm to gearUpRpm,
        /// which gives the sawtooth RPM of shifting.
        /// </summary>
        public float gearDownRpm = 2500;

        public float gearUpRpm = 5000;

        [Space(5)]
        public float gearUpRpmRate = 5;    // 引擎轉速上升的係數
        public float gearDownRpmRate = 6;   // 引擎轉速下降的係數

        /// <summary>
        /// Per-second Lerp speeds used by ProcessVolume: the first when the engine gets louder, the
        /// second when it gets quieter.
        /// </summary>
        public float volumeChangeRateUp = 48;
        public float volumeChangeRateDown = 16;
    }

    /// <summary>
    /// Settings for engine start/stop one-shots and for the turbo and transmission loops, all
    /// driven from DoEngineExtraAudio.
    /// </summary>
    [Serializable]
    public class EngineExtras
    {
        public AudioClip engineStart = null;
        public AudioClip engineStop = null;

        public AudioSource turboAudioSource = null;

        [Space(5)]
        public AudioSource transmissionAudioSource = null;

        public float engineStartStopVolume = 1;
        public float turboMinRpm = 3500;
        public float turboMaxRpm = 5500;
        [Range(0, 3)]
        public float turboMinPitch = 0.8f;
        [Range(0, 3)]
        public float turboMaxPitch = 1.5f;
        [Range(0, 1)]
        public float turboMaxVolume = 1;
        /// <summary>
        /// Scales the divisor of the transmission factor, so a lower value reaches full pitch and
        /// volume at a lower shaft speed.
        /// </summary>
        [Range(0.1f, 1)]
        public float transmissionMaxRatio = 0.9f;
        [Range(0, 3)]
        public float transmissionMinPitch = 0.2f;
        [Range(0, 3)]
        public float transmissionMaxPitch = 1.1f;
        [Range(0, 1)]
        public float transmissionMinVolume = 0.1f;
        [Range(0, 1)]
        public float transmissionMaxVolume = 0.2f;
    }
    [Serializable]
    public class Wheels
    {
        public AudioSource skidAudioSource = null;

        [Space(5)]
        public AudioSource offroadAudioSource = null;

        [Space(5)]
        public AudioClip bumpAudioClip = null;

        public float skidMinSlip = 2f;
        public float skidMaxSlip = 7f;
        [Range(0, 3)]
        public float skidMinPitch = 0.9f;
        [Range(0, 3)]
        public float skidMaxPitch = 0.8f;
        [Range(0, 1)]
        public float skidMaxVolume = 0.75f;

        public float offroadMinSpeed = 1;
        public float offroadMaxSpeed = 20;
        [Range(0, 3)]
        public float offroadMinPitch = 0.3f;
        [Range(0, 3)]
        public float offroadMaxPitch = 2.5f;
        [Range(0, 1)]
        public float offroadMinVolume = 0.3f;
        [Range(0, 1)]
        public float offroadMaxVolume = 0.6f;

        /// <summary>
        /// Suspension force change mapped onto bump volume in ProcessWheelBumpAudio; values outside
        /// this range clamp to the end volumes.
        /// </summary>
        public float bumpMinForceDelta = 2000;
        public float bumpMaxForceDelta = 18000;
        [Range(0, 1)]
        public float bumpMinVolume = 0.2f;
        [Range(0, 1)]
        public float bumpMaxVolume = 0.6f;
    }
    [Serializable]
    public class Impacts
    {
        [Space(5)]
        public AudioClip hardImpactAudioClip = null;
        public AudioClip softImpactAudioClip = null;

        /// <summary>
        /// An impact must exceed this relative normal speed to make a sound; maxSpeed is where
        /// volume and pitch reach their top values.
        /// </summary>
        public float minSpeed = 0.1f;
        public float maxSpeed = 10;
        [Range(0, 3)]
        public float minPitch = 0.3f;
        [Range(0, 3)]
        public float maxPitch = 0.6f;
        /// <summary>
        /// Random jitter of plus or minus this amount is added to each impact's pitch; randomVolume
        /// does the same for volume.
        /// </summary>
        [Range(0, 3)]
        public float randomPitch = 0.2f;
        [Range(0, 1)]
        public float minVolume = 0.7f;
        [Range(0, 1)]
        public float maxVolume = 1;
        [Range(0, 1)]
        public float randomVolume = 0.2f;
    }
    [Serializable]
    public class Drags
    {
        public AudioSource hardDragAudioSource = null;
        public AudioSource softDragAudioSource = null;

        [Space(5)]
        public AudioClip scratchAudioClip = null;

        public float minSpeed = 2;
        public float maxSpeed = 20;
        [Range(0, 3)]
        public float minPitch = 0.6f;
        [Range(0, 3)]
        public float maxPitch = 0.8f;
        [Range(0, 1)]
        public float minVolume = 0.8f;
        [Range(0, 1)]
        public float maxVolume = 1;

        public float scratchRandomThreshold = 0.02f;
        public float scratchMinSpeed = 2;
        public float scratchMinInterval = 0.2f;
        [Range(0, 3)]
        public float scratchMinPitch = 0.7f;
        [Range(0, 3)]
        public float scratchMaxPitch = 1.1f;
        [Range(0, 1)]
        public float scratchMinVolume = 0.9f;
        [Range(0, 1)]
        public float scratchMaxVolume = 1;
    }
    [Serializable]
    public class Wind
    {
        public AudioSource windAudioSource = null;

        /// <summary>
        /// Forward speed below minSpeed gives ratio 0, so the loop keeps playing at zero volume
        /// instead of stopping.
        /// </summary>
        public float minSpeed = 3;
        public float maxSpeed = 30;
        [Range(0, 3)]
        public float minPitch = 0.5f;
        [Range(0, 3)]
        public float maxPitch = 1;
        [Range(0, 1)]
        public float maxVolume = 0.5f;
    }

    /// <summary>
    /// Cloned for each one-shot sound; VerifyAudioSources clears it if it is not under this
    /// vehicle.
    /// </summary>
    [Tooltip("AudioSource to be used with the one-time audio effects (impacts, etc)")]
    public AudioSource audioClipTemplate;

    [Space(2)]
    public Engine engine = new Engine();
    [Space(2)]
    public EngineExtras engineExtras = new EngineExtras();
    [Space(2)]
    public Wheels wheels = new Wheels();
    [Space(2)]
    public Impacts impacts = new Impacts();
    [Space(2)]
    public Drags drags = new Drags();
    [Space(2)]
    public Wind wind = new Wind();

    /// <summary>
    /// Per-second Lerp speed for m_skidRatio; at 60 fps the factor is about 0.67, so the skid sound
    /// follows slip within a few frames.
    /// </summary>
    [NonSerialized]
    public float skidRatioChangeRate = 40;

    [NonSerialized]
    public float offroadSpeedChangeRate = 20;
    [NonSerialized]
    public float offroadCutoutSpeed = 0.02f;

    [NonSerialized]
    public float dragCutoutSpeed = 0.01f;

    /// <summary>
    /// Per-second Lerp speed that smooths m_turboRatio toward its target.
    /// </summary>
    [NonSerialized]
    public float turboRatioChangeRate = 8;

    /// <summary>
    /// Most the tracked wheel RPM may change per second, which keeps sudden motor speed jumps from
    /// making the engine RPM jump.
    /// </summary>
    [NonSerialized]
    public float wheelsRpmChangeRateLimit = 400;

    public AudioClip horn;


    /// <summary>
    /// Only filled by the child-component fallback in onEnable; these are the sources that get
    /// faded in and registered with AudioLODSystem.
    /// </summary>
    private List<AudioSource> _audioSources = new List<AudioSource>();
    /// <summary>
    /// Volumes the sources had when they were first collected, used as the fade-in targets.
    /// </summary>
    private Dictionary<AudioSource, float> _defaultVolumeValues = new Dictionary<AudioSource, float>();

    private Transform _trans;
    private Vehicle _vehicle;
    private VehicleNPCMotor _motor;


    private float m_engineRpm = 0;                // 引擎實際轉速, 基於 Wheel 轉速與 Gear 比例計算得到(也就是打檔)
    private float m_engineThrottleRpm = 0;        // 油門轉速, Forward input 對應轉速
    /// <summary>
    /// Set to gearUpRpmRate or gearDownRpmRate whenever the simulated gear changes.
    /// </summary>
    private float m_engineRpmDamp;              // 引擎轉速(同時包含參數)的上升下降係數
    /// <summary>
    /// Starts false, so if the engine is already running when the first FixedUpdate after the fade
    /// runs, the start clip plays once.
    /// </summary>
    private bool _lastEngineRunning;
    private float m_wheelsRpm = 0;                // Wheel 真實轉速
    private int m_gear = 0;
    private int m_lastGear = 0;

    /// <summary>
    /// -1 for reverse, 0 when nearly stopped, otherwise 1 to engine.gears.
    /// </summary>
    public int simulatedGear
    {
        get { return m_gear; }
    }

    public float simulatedEngineRpm
    {
        get { return m_engineRpm; }
    }

    private float m_skidRatio = 0;
    private float m_turboRatio = 0;

    /// <summary>
    /// True while fadeInAudioVolumes runs; FixedUpdate, Update and OnCollisionEnter return early so
    /// they don't override the faded volumes.
    /// </summary>
    private bool _fadingInAudio;


    /// <summary>
    /// Component lookups come first because VerifyAudioSources compares against _trans and later
    /// code uses _vehicle and _motor.
    /// </summary>
    protected override void onEnable()
    {
        base.onEnable();

        _trans = transform;
        _vehicle = GetComponent<Vehicle>();
        _motor = GetComponent<VehicleNPCMotor>();

        if (engine.gears < 2) {
            engine.gears = 2;
        }

        m_engineRpmDamp = engine.gearUpRpmRate;
        m_wheelsRpm = 0;

        // Clears any configured source that is not inside this vehicle's hierarchy before sources
        // are collected.
        VerifyAudioSources();

        // fallback: 從子物件收集 AudioSource
        if (_audioSources.Count == 0) {
            // The list is only filled here, so the first enable collects every child source,
            // inactive ones included, and later enables reuse that list.
            _audioSources.AddRange(GetComponentsInChildren<AudioSource>(true));
        }

        // Each source is silenced at once and its own volume kept, so the coroutine can raise it
        // back up to that level.
        foreach (AudioSource aSource in _audioSources) {
            _defaultVolumeValues[aSource] = aSource.volume;
            aSource.volume = 0;
            AudioLODSystem.instance.registerAudioSource(aSource);
        }

        _fadingInAudio = true;
        StartCoroutine(fadeInAudioVolumes());
    }

    /// <summary>
    /// Only the engine loop is stopped explicitly; every collected source is unregistered from
    /// AudioLODSystem.
    /// </summary>
    protected override void onDisable()
    {
        StopAudio(engine.audioSource);

        foreach (AudioSource aSource in _audioSources) {
            AudioLODSystem.instance.unregisterAudioSource(aSource);
        }

        base.onDisable();
    }

    /// <summary>
    /// Runs after onEnable, so _motor is already set when the ratio is computed.
    /// </summary>
    protected override void onStart()
    {
        base.onStart();

        if (engine.gears < 2) {
            Debug.LogWarning("VehicleNPC needs to have more than 1 gear!!", gameObject);
        }

        // VehicleNPC 和 VehicleRigidbody 所需要的, 需要的迭代轉速範圍不一樣, 所以 ratio 也會不同
        float deltaEngineRpmToWheelRpm = (engine.gearUpRpm - engine.idleRpm) +
            ((engine.gears - 2) * (engine.gearUpRpm - engine.gearDownRpm)) + (engine.maxRpm - engine.gearDownRpm);

        // The RPM span across all gears is divided by the wheel RPM at top speed, so top speed
        // lands at maxRpm in the last gear. With the defaults the span is 4400 + 3 × 2500 + 3500 =
        // 15400.
        engine.wheelsToEngineRatio = deltaEngineRpmToWheelRpm / _motor.getWheelRpmAtMaxSpeed();
    }

    /// <summary>
    /// Over 20 frames the volume steps from 0 up to 19/20 of the stored value, waiting for the end
    /// of each frame; the loop after it sets the exact stored volume.
    /// </summary>
    private IEnumerator<YieldInstruction> fadeInAudioVolumes()
    {
        // Slowly Fade in sound
        for (int x = 0; x < 20; x++) {
            foreach (AudioSource aSource in _audioSources) {
                aSource.volume = Mathf.Lerp(0, _defaultVolumeValues[aSource], x / 20.0f);
            }
            yield return new WaitForEndOfFrame();
        }

        // Set back to default
        foreach (AudioSource aSource in _audioSources) {
            aSource.volume = _defaultVolumeValues[aSource];
        }

        _fadingInAudio = false;
    }

    /// <summary>
    /// Engine, turbo, transmission and wind use the fixed step, where Time.deltaTime is the fixed
    /// delta.
    /// </summary>
    private void FixedUpdate()
    {
        if (_fadingInAudio) {
            return;
        }

        DoEngineAudio();
        DoEngineExtraAudio();
        DoWindAudio();
    }

    /// <summary>
    /// The skid sound runs once per rendered frame.
    /// </summary>
    private void Update()
    {
        if (_fadingInAudio) {
            return;
        }

        DoTireAudio();
    }

    // 隨時 Clamp 引擎轉速
    private void DoEngineAudio()
    {
        // 引擎關閉, 強制停止
        if (! _vehicle.isEngineRunning()) {
            StopAudio(engine.audioSource);
            return;
        }

        // 轉速！VehicleMotorNPC
        {
            // Motor wheel speed is scaled by 0.16666667, and the tracked value moves at most
            // wheelsRpmChangeRateLimit per second, e.g. 8 per 0.02 s step at the default 400.
            m_wheelsRpm = Mathf.MoveTowards(m_wheelsRpm, (_motor.getCurrWheelSpeed() * 0.16666667f), wheelsRpmChangeRateLimit * Time.deltaTime);

            float shiftedEngineRpmDelta = (m_wheelsRpm * engine.wheelsToEngineRatio);
            float wheelRpmFinal;

            // Below 1 wheel RPM the vehicle counts as idle in neutral, with RPM just above
            // idleRpm.
            if (Mathf.Abs(m_wheelsRpm) < 1) {
                m_gear = 0;
                wheelRpmFinal = engine.idleRpm + Mathf.Abs(shiftedEngineRpmDelta);
            }
            else if (shiftedEngineRpmDelta >= 0) {
                // With the defaults first gear covers a delta of 4400 before the first upshift.
                float firstGearEngineRpmDelta = engine.gearUpRpm - engine.idleRpm;

                if (shiftedEngineRpmDelta < firstGearEngineRpmDelta) {
                    m_gear = 1;
                    wheelRpmFinal = shiftedEngineRpmDelta + engine.idleRpm;
                }
                else {
                    float otherGearEngineRpmDelta = engine.gearUpRpm - engine.gearDownRpm;

                    // Each later gear covers gearUpRpm − gearDownRpm. With the defaults a delta of
                    // 9000 gives (9000 − 4400) / 2500 = 1.84, so gear 3.
                    m_gear = 2 + (int)((shiftedEngineRpmDelta - firstGearEngineRpmDelta) / otherGearEngineRpmDelta);

                    if (m_gear > engine.gears) {
                        m_gear = engine.gears;
                        // Past the top gear the RPM keeps rising from gearDownRpm without
                        // shifting. E.g. a delta of 15000 gives 15000 − 4400 − 7500 + 2500 = 5600.
                        wheelRpmFinal = shiftedEngineRpmDelta - firstGearEngineRpmDelta - ((engine.gears - 2) * otherGearEngineRpmDelta) + engine.gearDownRpm;
                    }
                    else {
                        // Repeat wraps the excess within one gear's band. For a delta of 9000 this
                        // gives 2100 + 2500 = 4600 RPM.
                        wheelRpmFinal = Mathf.Repeat((shiftedEngineRpmDelta - firstGearEngineRpmDelta), otherGearEngineRpmDelta) + engine.gearDownRpm;
                    }
                }
            }
            else {
                // Negative wheel speed is treated as reverse, with RPM rising from idle like first
                // gear but without shifting.
                m_gear = -1;
                wheelRpmFinal = Mathf.Abs(shiftedEngineRpmDelta) + engine.idleRpm;
            }

            // finally Clamp
            wheelRpmFinal = Mathf.Clamp(wheelRpmFinal, 10f, engine.maxRpm);

            if (m_gear != m_lastGear) {
                // The gear has just changed, so <= here means a downshift and picks the downshift
                // rate.
                m_engineRpmDamp = (m_gear <= m_lastGear ? engine.gearDownRpmRate : engine.gearUpRpmRate);
                m_lastGear = m_gear;
            }

            // Both RPMs approach their targets at m_engineRpmDamp × deltaTime per step, so the
            // sound glides through shifts.
            m_engineRpm = Mathf.Lerp(m_engineRpm, wheelRpmFinal, m_engineRpmDamp * Time.deltaTime);
            // Negative forward input gives a negative throttle RPM, which lowers the audio ratio
            // below.
            m_engineThrottleRpm = Mathf.Lerp(m_engineThrottleRpm, (_vehicle.getForwardInput() * engine.throttleRpmBoost), m_engineRpmDamp * Time.deltaTime);
        }


        // 轉速！End

        // 音效！！
        if (engine.audioSource != null) {
            // 根據 Rpm 取得音效比例
            float rpmAudioRatio = Mathf.InverseLerp(engine.idleRpm, engine.maxRpm, (m_engineRpm + m_engineThrottleRpm));

            // The ratio from engine plus throttle RPM is clamped to 0–1 by InverseLerp; only pitch
            // is set here, and volume is smoothed separately.
            ProcessContinuousAudioPitch(engine.audioSource, rpmAudioRatio, engine.idlePitch, engine.maxPitch);

            // 算出音量比例
            float engineVoluem =
                Mathf.Lerp(engine.idleVolume, engine.maxVolume, rpmAudioRatio) +
                (Mathf.Abs(_vehicle.getForwardInput()) * engine.throttleVolumeBoost);

            // Throttle adds volume on top of the RPM-based level, and ProcessVolume then eases
            // toward it at the up or down rate.
            ProcessVolume(engine.audioSource, engineVoluem, engine.volumeChangeRateUp, engine.volumeChangeRateDown);
        }
    }

    void DoEngineExtraAudio()
    {
        // 引擎啟動/關閉
        if (_lastEngineRunning != _vehicle.isEngineRunning()) {
            // Only a change in engine state plays a clip, so the start or stop sound fires once
            // per transition.
            _lastEngineRunning = _vehicle.isEngineRunning();

            // The clip plays at the engine source if one is set, otherwise at the vehicle's own
            // position.
            Vector3 position = (engine.audioSource == null ? transform.position : engine.audioSource.transform.position);

            PlayOneTime((_lastEngineRunning == false ? engineExtras.engineStop : engineExtras.engineStart), position, engineExtras.engineStartStopVolume);
        }

        // 檢查是否有開啟 Engine
        if (_lastEngineRunning == false) {
            // With the engine off, the turbo and transmission loops stop rather than fade.
            if (engineExtras.turboAudioSource) {
                engineExtras.turboAudioSource.Stop();
            }

            if (engineExtras.transmissionAudioSource) {
                engineExtras.transmissionAudioSource.Stop();
            }

            return;
        }

        // 渦輪效應！！
        // InverseLerp 取得 0~1 比例, 再乘上油門
        float turbo = Mathf.InverseLerp(engineExtras.turboMinRpm, engineExtras.turboMaxRpm, m_engineRpm) * Mathf.Clamp01(_vehicle.getForwardInput());
        // Turbo needs both RPM inside the turbo band and positive throttle; Clamp01 makes braking
        // or reversing input count as zero.
        m_turboRatio = Mathf.Lerp(m_turboRatio, turbo, turboRatioChangeRate * Time.deltaTime);
        ProcessContinuousAudio(engineExtras.turboAudioSource, m_turboRatio, engineExtras.turboMinPitch, engineExtras.turboMaxPitch, 0, engineExtras.turboMaxVolume);

        // 齒輪箱音效！！
        // 轉速除以 (最大轉速 * gear 數 * 比例)
        float transmissionFactor = Mathf.Abs(m_wheelsRpm * engine.wheelsToEngineRatio) / (engine.maxRpm * engine.gears * engineExtras.transmissionMaxRatio);
        // The factor is not clamped, but Lerp clamps it, so pitch and volume stop rising at 1.
        // With the defaults the divisor is 6000 × 5 × 0.9 = 27000.
        ProcessContinuousAudio(engineExtras.transmissionAudioSource, transmissionFactor, engineExtras.transmissionMinPitch, engineExtras.transmissionMaxPitch, engineExtras.transmissionMinVolume, engineExtras.transmissionMaxVolume);
    }

    void DoTireAudio()
    {
        // 輪胎打滑
        float slipRatio = 0;

        Vector3 v = _vehicle.getVelocity();
        float speed = _vehicle.getVelocity().magnitude;
        // Below 0.5 speed, sideways slip is not measured, which avoids noisy ratios when the
        // vehicle is nearly still.
        if (speed > 0.5f) {
            float sidewaysSpeed = Mathf.Abs(HelperFunctions.dot(v, _vehicle.getStrafeDirection()));
            // Sideways speed under 10% of total speed counts as no slip. E.g. speed 10 and
            // sideways 5.5 give (5.5 − 1) / 9 = 0.5.
            slipRatio = Mathf.InverseLerp(0.1f * speed, speed, sidewaysSpeed); // 側邊速度佔總速的比例, 越大越接近打滑
        }

        slipRatio = Mathf.Max(slipRatio, _motor.getFwdSkidRatio()); // fast break skid, 某些情況下 slipRatio 的計算方式有些失真, 所以還需要由 _motor.getFwdSkidRatio 決定
        m_skidRatio = Mathf.Lerp(m_skidRatio, slipRatio, skidRatioChangeRate * Time.deltaTime);

        // Skid volume goes from 0 to skidMaxVolume as the smoothed ratio goes from 0 to 1.
        ProcessContinuousAudio(wheels.skidAudioSource, m_skidRatio, wheels.skidMinPitch, wheels.skidMaxPitch, 0, wheels.skidMaxVolume);
    }

    /// <summary>
    /// Impacts are ignored during the fade-in and for colliders on the layer named "Ground".
    /// </summary>
    private void OnCollisionEnter(Collision coll)
    {
        if (_fadingInAudio) {
            return;
        }

        // 撞擊地板會發出聲音, 跳過
        if (coll.collider.gameObject.layer == LayerMask.NameToLayer("Ground")) {
            return;
        }

        float fLargestSpeedDelta = 0;

        foreach (ContactPoint contact in coll.contacts) {
            // Contacts where either collider has no Rigidbody are skipped, so contacts with only
            // static colliders leave the speed at 0 and make no sound.
            if (contact.thisCollider.attachedRigidbody == null) {
                continue;
            }

            if (contact.otherCollider.attachedRigidbody == null) {
                continue;
            }

            // 先算每個碰撞點的 normal 與速度相減之向量, 計算後的值就會是按照碰撞點的法線方向(不是物件與物件之間的方向)發生碰撞的結果
            fLargestSpeedDelta = Mathf.Max(fLargestSpeedDelta, HelperFunctions.abs(HelperFunctions.dot(
                contact.otherCollider.attachedRigidbody.velocity -
                contact.thisCollider.attachedRigidbody.velocity, contact.normal
            )));
        }

        // The hard clip is used when set, the soft clip only as a fallback.
        if (fLargestSpeedDelta > impacts.minSpeed) {
            AudioClip clip = null;

            clip = impacts.hardImpactAudioClip;

            if (! clip) {
                clip = impacts.softImpactAudioClip;
            }

            if (clip) {
                // Ratio 0 at minSpeed and 1 at maxSpeed sets volume and pitch before the random
                // jitter; PlayOneTime drops the sound if either ends below 0.01.
                float ratio = Mathf.InverseLerp(impacts.minSpeed, impacts.maxSpeed, fLargestSpeedDelta);

                PlayOneTime(clip, _vehicle.getPosition(),
                    Mathf.Lerp(impacts.minVolume, impacts.maxVolume, ratio) + UnityEngine.Random.Range(-impacts.randomVolume, impacts.randomVolume),
                    Mathf.Lerp(impacts.minPitch, impacts.maxPitch, ratio) + UnityEngine.Random.Range(-impacts.randomPitch, impacts.randomPitch)
                );
            }
        }
    }

    private void DoBodyDragAudio()
    {

    }

    private void DoWheelBumpAudio()
    {

    }


    private void DoWindAudio()
    {
        // Uses forward speed only, so sideways or backward motion does not raise the wind level.
        float ratio = Mathf.InverseLerp(wind.minSpeed, wind.maxSpeed, _vehicle.getForwardSpeed());

        ProcessContinuousAudio(wind.windAudioSource, ratio, wind.minPitch, wind.maxPitch, 0, wind.maxVolume);
    }


    void StopAudio(AudioSource audio)
    {
        if (audio != null) {
            audio.Stop();
        }
    }

    /// <summary>
    /// Shared by the looping sources: it skips missing or disabled sources, then sets pitch and
    /// volume from one 0–1 ratio, scaled by the ambient and session vehicle volume settings.
    /// </summary>
    void ProcessContinuousAudio(AudioSource audio, float ratio, float minPitch, float maxPitch, float minVolume, float maxVolume)
    {
        if (audio == null || ! audio.enabled) {
            return;
        }

        audio.pitch = Mathf.Lerp(minPitch, maxPitch, ratio);
        audio.volume = Mathf.Lerp(minVolume, maxVolume, ratio) * CustomSettings.data.audioAmbientVolume * Registry.Session.vehicleVolumeMultiplier;

        if (! audio.isPlaying) {
            audio.Play();
        }

        // Looping is set each call, so a source configured without loop still repeats once it is
        // driven here.
        audio.loop = true;
    }

    /// <summary>
    /// Like ProcessContinuousAudio, but it leaves volume alone so the caller can smooth it with
    /// ProcessVolume.
    /// </summary>
    void ProcessContinuousAudioPitch(AudioSource audio, float ratio, float minPitch, float maxPitch)
    {
        if (audio == null || ! audio.enabled) {
            return;
        }

        audio.pitch = Mathf.Lerp(minPitch, maxPitch, ratio);

        if (! audio.isPlaying) {
            audio.Play();
        }

        audio.loop = true;
    }

    /// <summary>
    /// Has no null check of its own; DoEngineAudio calls it only after checking the engine source
    /// is set.
    /// </summary>
    void ProcessVolume(AudioSource audio, float volume, float changeRateUp, float changeRateDown)
    {
        // 向上變化用 changeRateUp, 向下變化用 changeRateDown
        volume = volume * CustomSettings.data.audioAmbientVolume * Registry.Session.vehicleVolumeMultiplier;
        // The target is compared after scaling, so the ambient and session settings don't change
        // which rate is picked.
        float rate = (volume > audio.volume ? changeRateUp : changeRateDown);

        // The Lerp factor is clamped at 1. With the defaults and a 0.02 s step, rising uses 0.96
        // and falling uses 0.32.
        audio.volume = Mathf.Lerp(audio.volume, volume, (Time.deltaTime * rate));
    }

    /// <summary>
    /// Below cutoutSpeed the source stops. Between cutoutSpeed and minSpeed, volume rises from 0
    /// and pitch moves from cutoutPitch toward minPitch. Above that, the normal min–max ranges
    /// apply.
    /// </summary>
    void ProcessSpeedBasedAudio(AudioSource audio, float speed, float cutoutSpeed, float minSpeed, float maxSpeed, float cutoutPitch, float minPitch, float maxPitch, float minVolume, float maxVolume)
    {
        if (audio == null || ! audio.enabled) {
            return;
        }

        if (speed < cutoutSpeed) {
            if (audio.isPlaying) {
                audio.Stop();
            }
        }
        else {
            if (speed < minSpeed) {
                float r = Mathf.InverseLerp(cutoutSpeed, minSpeed, speed);

                audio.pitch = Mathf.Lerp(cutoutPitch, minPitch, r);
                audio.volume = Mathf.Lerp(0, minVolume, r) * CustomSettings.data.audioAmbientVolume * Registry.Session.vehicleVolumeMultiplier;
            }
            else {
                float r = Mathf.InverseLerp(minSpeed, maxSpeed, speed);

                audio.pitch = Mathf.Lerp(minPitch, maxPitch, r);
                audio.volume = Mathf.Lerp(minVolume, maxVolume, r) * CustomSettings.data.audioAmbientVolume * Registry.Session.vehicleVolumeMultiplier;
            }

            if (! audio.isPlaying) {
                audio.Play();
            }

            audio.loop = true;
        }
    }

    /// <summary>
    /// Maps a suspension force change onto the bump clip's volume; the clip plays at the given
    /// position at normal pitch.
    /// </summary>
    private void ProcessWheelBumpAudio(float suspensionForceDelta, Vector3 position)
    {
        float ratio = Mathf.InverseLerp(wheels.bumpMinForceDelta, wheels.bumpMaxForceDelta, suspensionForceDelta);

        PlayOneTime(wheels.bumpAudioClip, position, Mathf.Lerp(wheels.bumpMinVolume, wheels.bumpMaxVolume, ratio));
    }

    // 音效！！ End

    public void honk()
    {
        // Plays the horn at the vehicle's position at volume 1 before the settings scaling.
        PlayOneTime(horn, _trans.position, 1);
    }

    void PlayOneTime(AudioClip clip, Vector3 position, float volume)
    {
        PlayOneTime(clip, position, volume, 1);
    }

    /// <summary>
    /// Both thresholds are checked before the volume settings are applied, so a clip can pass here
    /// and still play quietly.
    /// </summary>
    void PlayOneTime(AudioClip clip, Vector3 position, float volume, float pitch)
    {
        if (clip == null || pitch < 0.01f || volume < 0.01f) {
            return;
        }

        GameObject go;
        AudioSource source;

        if (audioClipTemplate != null) {
            // The clone is placed under the template's parent, not under the vehicle, so it keeps
            // playing where it started while the vehicle moves on.
            go = (GameObject)Instantiate(audioClipTemplate.gameObject, position, Quaternion.identity);
            source = go.GetComponent<AudioSource>();
            go.transform.parent = (audioClipTemplate.transform.parent); // 將 parent 放在跟 Vehicle object 同一個 Group, 較好管理
        }
        else {
            // Without a template, the one-shot object is a child of the vehicle and moves with it.
            go = new GameObject("One shot audio");
            go.transform.parent = (_trans);
            go.transform.position = (position);
            source = null;
        }

        // A new source is made fully 3D, because a default AudioSource plays as 2D.
        if (source == null) {
            source = go.AddComponent<AudioSource>();
            source.spatialBlend = 1; // spatial blend 預設是 0, 這是 global, 要改成 1 表示 speaker 影響範圍是 3d
        }

        source.clip = clip;
        source.volume = volume * CustomSettings.data.audioAmbientVolume * Registry.Session.vehicleVolumeMultiplier;
        source.pitch = pitch;
        // Doppler is turned off so moving vehicles don't bend the pitch of one-shots.
        source.dopplerLevel = 0;

        if (source.enabled) {
            source.Play();
        }

        // The lifetime follows the clip's length at the chosen pitch plus half a second. E.g. a 2
        // s clip at pitch 0.5 is destroyed after 4.5 s.
        Destroy(go, clip.length / pitch + 0.5f);
    }

    /// <summary>
    /// Each serialized source field, and the one-shot template, is checked in place through ref so
    /// that invalid references become null.
    /// </summary>
    void VerifyAudioSources()
    {
        VerifyAudioSource(ref engine.audioSource);
        VerifyAudioSource(ref engineExtras.turboAudioSource);
        VerifyAudioSource(ref engineExtras.transmissionAudioSource);
        VerifyAudioSource(ref wheels.skidAudioSource);
        VerifyAudioSource(ref wheels.offroadAudioSource);
        VerifyAudioSource(ref drags.hardDragAudioSource);
        VerifyAudioSource(ref drags.softDragAudioSource);
        VerifyAudioSource(ref wind.windAudioSource);
        VerifyAudioSource(ref audioClipTemplate);
    }

    void VerifyAudioSource(ref AudioSource audioSource)
    {
        // A source elsewhere in the scene is cleared and a warning is logged; the later null
        // checks then skip that sound.
        if (audioSource != null && ! audioSource.transform.IsChildOf(_trans)) {
            Debug.LogWarning(name + ": VehicleAudio: The audio source [" + audioSource.name + "] is not child of this vehicle. Disabled.", this);
            audioSource = null;
        }
    }
}
