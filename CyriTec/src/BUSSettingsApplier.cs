/*
 * Pushes the player's custom settings onto cameras, audio and LOD when settings are saved or a
 * drive session starts. Every frame it also sets the main camera's field of view and near clip
 * plane. applySettings sets the far plane, post effects and a cached fog component for every
 * weather camera, then rescales LOD distances and ends with applyAudioSettings, which also runs
 * alone on awake. Update remembers the camera mode and cashier state from the previous frame to
 * decide when to restart the FoV smoother and which near plane to pick. The Friend interfaces on
 * the class match the four friend singletons it reaches through instance(this).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class BUSSettingsApplier : GARRETRAMonoBehaviour, GARRETRAFriendSingleton < WeatherSystem >.Friend, GARRETRAFriendSingleton < VoiceOverSystem >.Friend, GARRETRAFriendSingleton < GARRETRALodSystemBase >.Friend, GARRETRAFriendSingleton < MusicManager >.Friend
{
    /// <summary>
    /// Replaces the smoothed value whenever the session's action cam is active.
    /// </summary>
    private const float _defaultActionCamFov = 75f;
    public const float maxAspect = 16.0f/9.0f;
    public const float maxFirstPersonFov = 90f;
    public const float maxThirdPersonFov = 85f;

    [SerializeField]
    private AudioMixerGroup fxMixerGroup;
    [SerializeField]
    private float fovSmoothDuration = 1f;

    /// <summary>
    /// Smoother state for the FoV. It is recreated starting at the previous target FoV when the
    /// camera mode flips, or when cashier mode toggles in third person, so the change eases in over
    /// fovSmoothDuration seconds instead of jumping.
    /// </summary>
    private Smoother.Value<float> smoothValue;
    private CustomSettings.Settings.CameraMode lastCameraMode;
    private bool lastInCashierMode;
    private DriverInputBehavior inputBehavior;
    /// <summary>
    /// Time.time of the last frame spent in cashier mode. Starting at -1 puts it at least one
    /// second in the past, so the cashier near plane is not picked before cashier mode is ever
    /// entered.
    /// </summary>
    private float lastTimeInCashierMode = -1f;
    /// <summary>
    /// Holds one fog component per weather camera. applySettings adds it the first time it sees the
    /// camera and reuses it on later saves, so repeated calls do not stack components.
    /// </summary>
    private Dictionary<Camera,GlobalFog> _ownGlobalFogInstances = new Dictionary<Camera, GlobalFog>();

    /*
     * Calculates the magic number that is a maximum radius we need to consider for clipping
     * Overall arbitrary choice, but we should be mostly good using that number for spheres/rings/whatsoever
     */
    private static float _radiusForMaxNearPlane = -1;
    /// <summary>
    /// The radius is the distance from the centre to a corner of the near-plane rectangle, using
    /// the largest near distance and half of the largest FoV. With the 90 degree limit the half
    /// angle is 45 degrees, so h equals the near distance: a 0.3 near plane gives h 0.3, w about
    /// 0.533 and a radius about 0.61. It is cached in the static field after the first read.
    /// </summary>
    public static float radiusForMaxNearPlane
    {
        get
        {
            if (_radiusForMaxNearPlane < 0)
            {
                var maxPlane = Mathf.Max(Config.data.thirdPersonNearPlane, Config.data.firstPersonNearPlane,Config.data.cashierPersonNearPlane);
                var maxFov = 0.5f * Mathf.Max(maxThirdPersonFov, maxFirstPersonFov) * Mathf.Deg2Rad;
                var h = maxPlane * Mathf.Tan(maxFov);
                var w = h * maxAspect;
                _radiusForMaxNearPlane = Mathf.Sqrt(w*w + h*h);
            }

            return _radiusForMaxNearPlane;
        }
    }


    protected override void onAwake()
    {
        base.onAwake();
        // Audio is applied on awake so volumes are right before any save or drive session calls
        // applySettings.
        applyAudioSettings();
    }

    protected override void onEnable()
    {
        // While enabled, every settings save reapplies everything; onDisable removes the callback
        // again.
        CustomSettings.registerOnSaveCallback(applySettings);
    }

    protected override void onDisable()
    {
        CustomSettings.unregisterOnSaveCallback(applySettings);
    }

    protected void OnDriveSessionStart()
    {
        // Goes through a coroutine so applyCo can apply a second time one frame later.
        StartCoroutine(applyCo());
    }

    protected void Update()
    {
        if (Registry.player == null)
        {
            return;
        }

        if (inputBehavior == null)
        {
            // The behavior is fetched lazily because it may not exist yet. Until one is found, the
            // camera mode is taken as first person.
            inputBehavior = PlayerController.getCharacterBehavior() as DriverInputBehavior;
            lastCameraMode = inputBehavior == null
                ? CustomSettings.Settings.CameraMode.FirstPerson
                : inputBehavior.getCurrentCameraMode();
        }
        if (inputBehavior != null)
        {
            // Target FoV for the previous frame's state, used only as the starting value of a new
            // smoother so a transition begins from the old setting.
            var fovSetting = lastCameraMode != CustomSettings.Settings.CameraMode.FirstPerson && !lastInCashierMode
                ? CustomSettings.data.thirdPersonFoV
                : CustomSettings.data.firstPersonFoV;

            var cameraModeChanged = !(lastCameraMode == inputBehavior.getCurrentCameraMode());
            var inCashierModeChanged = !(lastInCashierMode == Registry.player.inCashierMode());

            if (Registry.player.inCashierMode())
            {
                lastTimeInCashierMode = Time.time;
            }

            // Any camera mode change restarts the smoother. A cashier toggle restarts it only when
            // the last mode was third person, since first person uses the first person FoV either
            // way.
            if (smoothValue == null || cameraModeChanged ||
                (inCashierModeChanged && lastCameraMode == CustomSettings.Settings.CameraMode.ThirdPerson))
            {
                smoothValue = new Smoother.Value<float>(fovSetting);
            }

            lastCameraMode = inputBehavior.getCurrentCameraMode();
            lastInCashierMode = Registry.player.inCashierMode();

            // Third person FoV only when not first person and not in cashier mode; otherwise the
            // first person FoV.
            var newFov = lastCameraMode != CustomSettings.Settings.CameraMode.FirstPerson && !lastInCashierMode
                ? CustomSettings.data.thirdPersonFoV
                : CustomSettings.data.firstPersonFoV;
            var cam = GARRETRACamera.main;
            if (cam != null)
            {
                // ActionCam is at a fixed FoV.
                if (Registry.Session.isActionCamActive)
                {
                    cam.fieldOfView = _defaultActionCamFov;
                }
                else
                {
                    // Moves the shared smoothValue toward newFov over fovSmoothDuration seconds,
                    // so edits to the FoV setting ease in as well.
                    cam.fieldOfView = Smoother.linear(ref smoothValue, newFov, fovSmoothDuration);
                }

                // The cashier near plane is kept for half a second after leaving cashier mode.
                // After that, the first person plane applies inside a first person camera volume
                // or near static geometry, and the third person plane everywhere else.
                if ((Time.time - lastTimeInCashierMode) < 0.5f)
                {
                    cam.nearClipPlane = Config.data.cashierPersonNearPlane;
                }
                else if ((lastCameraMode == CustomSettings.Settings.CameraMode.FirstPerson &&
                          FirstPersonCamVolume.isPlayerInAnyVolume()) || Registry.player.isNearStaticGeometry())
                {
                    cam.nearClipPlane = Config.data.firstPersonNearPlane;
                }
                else
                {
                    cam.nearClipPlane = Config.data.thirdPersonNearPlane;
                }
            }
        }
        else
        {
            Debug.LogError(
                "BUSSettingsApplier: Could not find any DriverInputBehavior on the player controller. If this error keeps getting displayed, FOV values won't be applied!",
                gameObject);
            // Retries the lookup each frame until a DriverInputBehavior appears.
            inputBehavior = PlayerController.getCharacterBehavior() as DriverInputBehavior;
        }
    }

    // in addition to simply calling applySettings(), apply again after another frame has passed
    // this makes the settings work with according to the frame they're getting called which fixes stuff like AA landing on top of other postprocessing effects
    IEnumerator applyCo()
    {
        applySettings();
        yield return null;
        applySettings();
    }

    private void applySettings()
    {
        // Only cameras held by weather entries are touched; entries without a camera are skipped.
        if (GARRETRAFriendSingleton<WeatherSystem>.instance(this) != null)
        {
            foreach (var weatherEntry in GARRETRAFriendSingleton<WeatherSystem>.instance(this).getWeatherEntries())
            {
                var cam = weatherEntry.camera;

                if (cam == null)
                {
                    continue;
                }

                cam.farClipPlane = CustomSettings.data.viewDistance;

                var ssaoEffect = cam.GetComponent<SSAOEffect>();
                if (ssaoEffect != null)
                {
                    // Both SSAO components follow one setting, as do the two bloom components
                    // below; each is toggled only if it is present on the camera.
                    ssaoEffect.enabled = CustomSettings.data.usePSESSAO;
                }
                var ssaoProEffect = cam.GetComponent<SSAOPro>();
                if (ssaoProEffect != null)
                {
                    ssaoProEffect.enabled = CustomSettings.data.usePSESSAO;
                }

                var bloomEffect = cam.GetComponent<BloomAndLensFlares>();
                if (bloomEffect != null)
                {
                    bloomEffect.enabled = CustomSettings.data.usePSEBloomAndLensFlares;
                }

                var sebloomEffect = cam.GetComponent<SENaturalBloomAndDirtyLens>();
                if (sebloomEffect != null)
                {
                    sebloomEffect.enabled = CustomSettings.data.usePSEBloomAndLensFlares;
                }

                var aaEffect = cam.GetComponent<AntialiasingAsPostEffect>();
                if (aaEffect != null)
                {
                    aaEffect.enabled = CustomSettings.data.usePSEAntiAliasing;
                }

                GlobalFog fog = null;
                
                // A new fog component gets its fixed height, scale, colour and shader once; later
                // calls only update the distances.
                if (!_ownGlobalFogInstances.TryGetValue(cam, out fog))
                {
                    fog = cam.gameObject.AddComponent<GlobalFog>();

                    fog.fogMode = GlobalFog.FogMode.AbsoluteYAndDistance;
                    fog.height = 80.0f;
                    fog.heightScale = 50.0f;
                    fog.globalFogColor = new Color(0.9f, 0.95f, 0.97f, 1.0f);
                    fog.fogShader = Shader.Find("Hidden/GlobalFog");
                }

                _ownGlobalFogInstances[cam] = fog;

                // Skips a cached component that Unity reports as null once destroyed.
                if (fog != null)
                {
                    // Fog fades in over the last third of the view distance, but over at least 60
                    // units. A view distance of 300 gives start 201 and end 300; below about 182
                    // the 60 floor wins, so 120 gives start 60.
                    var distance = Mathf.Max(CustomSettings.data.viewDistance * 0.33f, 60.0f);
                    fog.startDistance = CustomSettings.data.viewDistance - distance;
                    fog.endDistance = CustomSettings.data.viewDistance;
                }
            }
        }
        else
        {
            Debug.Log("WeatherSystem is null!", gameObject);
        }

        if (GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance(this))
        {
            // LOD distances scale to 110% of the view distance, so 300 becomes 330.
            GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance(this).scaleLodDistances(CustomSettings.data.viewDistance*1.1f);
        }
        else
        {
            Debug.Log("GARRETRALodSystemBase is null!", gameObject);
        }

        applyAudioSettings();
    }

    private void applyAudioSettings()
    {
        QuadaTixListener.setBaseVolume(CustomSettings.data.audioGlobalVolume);
        // The FX slider is turned into a clamped decibel value by the helper and written to the
        // mixer's exposed MainFXVolume parameter.
        fxMixerGroup.audioMixer.SetFloat("MainFXVolume",
            HelperFunctions.getClampedDecibelAttenuation(CustomSettings.data.audioFXVolume));

        // Music, voice over and the in-game log are each updated only if their singleton exists;
        // the subtitle setting also toggles the log's visuals.
        if (GARRETRAFriendSingleton<MusicManager>.instance(this))
        {
            GARRETRAFriendSingleton<MusicManager>.instance(this).setVolume(CustomSettings.data.audioMusicVolume);
        }

        if (GARRETRAFriendSingleton<VoiceOverSystem>.instance(this))
        {
            GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).setVoiceOverVolume(CustomSettings.data.audioSpeechVolume);
            GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).showSubtitles = CustomSettings.data.showSubtitles;
        }

        if (GARRETRASingleton<IngameLog>.inst)
        {
            GARRETRASingleton<IngameLog>.inst.enableVisuals(CustomSettings.data.showSubtitles);
        }
    }
}
