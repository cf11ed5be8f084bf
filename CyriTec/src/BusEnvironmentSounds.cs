using UnityEngine;
using System.Collections.Generic;

public class BusEnvironmentSounds : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<WeatherSystem>.Friend
{
    [System.Serializable]
    public class PassengerSoundEntry
    {
        [HideInInspector]
        public int triggerAudioCategory;
        public int countThreshold = 2;
        [HideInInspector]
        public string triggerEvent = "UnSet";
    }

    [HideInInspector]
    public List<PassengerSoundEntry> passengerSounds = new List<PassengerSoundEntry>();

    private Bus _currentBus;
    private SmartBus _currentSmartBus;
    private AudioObject _currentPlayingPassengerSound;
    private int _currentPlayingPassengerSoundIndex = -1;
    private List<AudioSource> environmentSounds = new List<AudioSource>();
    /// <summary>
    /// Keeps the unscaled volumes so each ambient change scales from the original level instead of
    /// compounding.
    /// </summary>
    private Dictionary<AudioSource, float> originalVolume = new Dictionary<AudioSource, float>();
    private float ambientVolume = -1;

    protected override void onAwake()
    {
        base.onAwake();
        // Sorted by ascending threshold, so slowUpdate can treat a higher index as a busier bus.
        passengerSounds.Sort(delegate(PassengerSoundEntry x, PassengerSoundEntry y) { return x.countThreshold - y.countThreshold; });
    }

    protected override void onEnable()
    {
        base.onEnable();
        InvokeRepeating(slowUpdate, 0.5f);
        if (_currentPlayingPassengerSound != null && _currentPlayingPassengerSound.IsPaused())
            _currentPlayingPassengerSound.Unpause();
    }

    protected override void onDisable()
    {
        base.onDisable();
        // The sound is paused rather than stopped so onEnable can resume it.
        if (_currentPlayingPassengerSound != null) _currentPlayingPassengerSound.Pause();
        CancelInvoke(slowUpdate);
    }

    protected override void onStart()
    {
        base.onStart();
        environmentSounds.AddRange(GetComponentsInChildren<AudioSource>());
        ambientVolume = CustomSettings.data.audioAmbientVolume;
        foreach (var source in environmentSounds)
        {
            originalVolume[source] = source.volume;
            source.volume = originalVolume[source] * ambientVolume;
        }
    }

    void slowUpdate()
    {
        if (Registry.player == null) return;
        int soundToPlayIndex = -1;
        var newDriveBus = Registry.player.getLastDrivenVehicle() as Bus;
        // SmartBus is looked up only when the driven vehicle changes. A vehicle that is not a Bus
        // casts to null, which stops the crowd sound.
        if (_currentBus != newDriveBus)
        {
            _currentBus = newDriveBus;
            _currentSmartBus = _currentBus != null ? _currentBus.GetComponent<SmartBus>() : null;
        }
        if (_currentSmartBus != null)
        {
            for (int i = 0; i < passengerSounds.Count; i++)
            {
                var passengerSound = passengerSounds[i];
                // The test is strictly greater. With thresholds 2 and 5, 6 riders pick index 1, 3
                // riders pick index 0, and 2 riders pick none.
                if (_currentSmartBus.getPassengerCount() > passengerSound.countThreshold)
                {
                    soundToPlayIndex = Mathf.Max(soundToPlayIndex, i);
                }
            }
        }
        // The sound restarts only on an index change, so the same crowd loop is not retriggered
        // every half second.
        if (soundToPlayIndex != -1 && soundToPlayIndex != _currentPlayingPassengerSoundIndex)
        {
            _currentPlayingPassengerSoundIndex = soundToPlayIndex;
            if (_currentPlayingPassengerSound != null)
            {
                AudioController.Stop(_currentPlayingPassengerSound.audioID);
            }
            _currentPlayingPassengerSound = AudioController.Play(passengerSounds[soundToPlayIndex].triggerEvent, _currentSmartBus.transform);
        }
        else if (soundToPlayIndex == -1 && _currentPlayingPassengerSound != null)
        {
            AudioController.Stop(_currentPlayingPassengerSound.audioID);
            _currentPlayingPassengerSound = null;
            _currentPlayingPassengerSoundIndex = -1;
        }
    }


	public void Update()
	{
        // Polled every frame, but volumes are rewritten only when the setting changes.
        if (ambientVolume != CustomSettings.data.audioAmbientVolume)
        {
			ambientVolume = CustomSettings.data.audioAmbientVolume;
			foreach (var source in environmentSounds)
			{
				source.volume = originalVolume[source] * ambientVolume;
			}
        }
	}
}
