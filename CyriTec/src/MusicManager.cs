/*
 * Plays background music as random tracks from one playlist per MusicState, with fades at track
 * starts and ends, and switches playlists through a delayed crossfade that can be announced by a
 * transition clip. setNewState records the requested state and a delay; on the first call it also
 * builds two music AudioSources plus a transition source and starts playbackProcess. That
 * coroutine counts the delay down in real time and then calls performStateTransition. The
 * transition plays a clip and crossfades from source 0 to source 1, after which crossFadeCo swaps
 * the sources so the current track is again on source 0. Each source's volume is musicVolume times
 * the track volume times a fade factor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
///     Handles starting, stopping, fading, crossfading of music.
///     Also has the music volume setting.
/// </summary>
public class MusicManager : GARRETRAFriendSingleton<MusicManager>
{
    [Serializable]
    public class MusicTrack
    {
        [Range(0.0f, 1.0f)]
        public float volume               = 1.0f;
        public  AudioClip clip;
    }


    //> Playback of Background Music

    public enum MusicState
    {
        TurnedOff,
        MainMenu,
        CompanyManagement
    }

    /// <summary>
    /// Holds the playback position within one playlist. _trackInfos keeps one instance per
    /// MusicState, indexed by the enum value. Remaining time is counted down by the coroutine and
    /// is not read from the AudioSource.
    /// </summary>
    private class PlaybackInfo
    {
        public int   currTrack  = -1;
        public int   nextTrack  = -1;
        public float trackLength;
        public float trackDurationLeft = -1.0f;
        public bool  performFadeIn     = true;
        private List<MusicTrack> _playlist;


        public PlaybackInfo()
        {
        }


        public void setPlaylist(List<MusicTrack> playlist)
        {
            _playlist = playlist;
        }


        /// <summary>
        /// Picks a random track index. performFadeIn becomes false when the same index is picked
        /// twice in a row, so a repeated track starts at full volume. A second random pick is
        /// stored in nextTrack, and the fade-out in playbackProcess only runs while that index
        /// differs from currTrack. Example: with 3 tracks, currTrack 1 and a new pick of 1 give no
        /// fade-in.
        /// </summary>
        public void switchTrack()
        {
            if (_playlist == null || _playlist.Count <= 0)
            {
                return;
            }

            nextTrack       = UnityEngine.Random.Range(0, _playlist.Count);
            performFadeIn   = nextTrack != currTrack;
            currTrack       = nextTrack;
            nextTrack       = UnityEngine.Random.Range(0, _playlist.Count);

            if (_playlist[currTrack].clip != null)
            {
                trackLength = trackDurationLeft = _playlist[currTrack].clip.length;
            }
            else
            {
                trackLength = trackDurationLeft = 0.0f;
            }
        }


        public void play(AudioSource src)
        {
            if (_playlist == null || _playlist.Count <= 0)
            {
                return;
            }

            // Expects currTrack to be a valid index, so switchTrack must already have run on a
            // non-empty playlist.
            src.clip              = getCurrMusicTrack().clip;
            src.time              = 0;
            // Restarting playback also restarts the countdown that drives fades and track changes.
            trackDurationLeft     = trackLength;
            src.Play();
        }


        public MusicTrack getCurrMusicTrack()
        {
            // Returns null when there is no playlist, or before the first switchTrack while
            // currTrack is still -1.
            return (_playlist == null || currTrack < 0 ? null : _playlist[currTrack]);
        }


        public List<MusicTrack> getPlaylist()
        {
            return _playlist;
        }
    }

    public List<MusicTrack>     mainMenuMusic            = new List<MusicTrack>();
    public List<MusicTrack>     companyManagementMusic   = new List<MusicTrack>();

    /// <summary>
    /// Index 0 is the source currently heard. Index 1 receives the incoming track during a
    /// crossfade.
    /// </summary>
    private AudioSource[]       _audioSources            = new AudioSource[2];
    private PlaybackInfo[]      _trackInfos              = new[]
                                                          {
                                                              new PlaybackInfo(),
                                                              new PlaybackInfo(),
                                                              new PlaybackInfo()
                                                          };
    /// <summary>
    /// Crossfade time per target state, indexed the same way as _trackInfos.
    /// </summary>
    private float[]             _crossFadeDuration       = new float[3];
    private AudioSource         _transitionSource;
    private bool                _crossFading;
    private bool                _fading;
    private MusicState          _currentState            = MusicState.TurnedOff;
    private PlaybackInfo        _currTrackInfo;
    private MusicState          _scheduledChange         = MusicState.TurnedOff;
    /// <summary>
    /// A negative value means no change is pending. playbackProcess counts it down and applies
    /// _scheduledChange once it drops below zero.
    /// </summary>
    private float               _scheduledStateChangeDelay = -1.0f;
    private bool                initialized;
    private float               _lastRealTime;
    private IEnumerator         _playbackProcess;

    public Vector2              fadeInFadeOutDuration = new Vector2(2.0f, 2.0f);


    [Header("Transition Music")]
    public AudioClip            toMainMenuTransition;
    public float                toMainMenuTransitionDelay    = 10.0f;
    public float                toMainMenuCrossfadeTime      = 3.0f;
    public AudioClip            toCompanyManagementTransition;
    public float                toCompanyManagementTransitionDelay = 5.0f;
    public float                toCompanyManagementCrossfadeTime   = 1.0f;
    public AudioClip            toTurnOffTransition;
    public float                toTurnOffTransitionDelay          = 5.0f;


    [Header("Music General")]
    public AudioMixerGroup      musicMixerGroup;


    //> Settings

    public static float musicVolume          = 1.0f;


    protected override void onAwake()
    {
        base.onAwake();

        // This runs before initialize, so setVolume here only stores the value.
        musicVolume = CustomSettings.data.audioMusicVolume;
        //  Initialize volume
        setVolume(musicVolume);
    }


    public void setNewState(MusicState m)
    {
        // Requesting the most recently requested state again is ignored, which also keeps a
        // pending delay from restarting.
        if (_scheduledChange == m)
        {
            return;
        }

        // State to schedule
        _scheduledChange          = m;
        // Coming from TurnedOff the change has no delay, and the coroutine applies it within its
        // first frames.
        _scheduledStateChangeDelay = 0;

        // Perform the state transition from this state and to the schedule state
        int musicType = (int)m;
        // While music is playing, the new state waits for its configured delay. Its track is
        // chosen now.
        if (_currentState != MusicState.TurnedOff)
        {
            switch (m)
            {
                case MusicState.MainMenu:
                    _scheduledStateChangeDelay = toMainMenuTransitionDelay;
                    _trackInfos[musicType].switchTrack();     //  Pick the track that is going to be played next. (Must be picked now cause the current playlist is no longer needed)
                    break;
                case MusicState.CompanyManagement:
                    _scheduledStateChangeDelay = toCompanyManagementTransitionDelay;
                    _trackInfos[musicType].switchTrack();     // Pick the track that is going to be played next. (Must be picked now cause the current playlist is no longer needed)
                    break;
                case MusicState.TurnedOff:
                    _scheduledStateChangeDelay = toTurnOffTransitionDelay;
                    break;
            }
        }

        // Needed to initialize the coroutine playback. 
        if (_currentState == MusicState.TurnedOff)
        {
            //  Only used for the start-up routine.
            if (!initialized)
            {
                initialize();
            }

            // Start the playing coroutine
            turnOff();
            _playbackProcess = playbackProcess();
            StartCoroutine(_playbackProcess);
        }
    }


    public void setVolume(float volume)
    {
        musicVolume = volume;

        if (initialized)
        {
            // If no transition has taken place and no playback has been  taken place, update the volume of the current audiosource
            // Directly change the volume of this one.
            if (!_crossFading && !_fading && _currTrackInfo != null)
            {
                setRelativeVolume(0, 1.0f, _currTrackInfo);
                setRelativeVolume(1, 1.0f, _currTrackInfo);
                musicMixerGroup.audioMixer.SetFloat("MainMusicVolume",
                                                    HelperFunctions.getClampedDecibelAttenuation(volume));
            }

            _transitionSource.volume = 1.0f;
        }
    }

    public MusicState getCurrentState()
    {
        return _currentState;
    }


    public List<MusicTrack> getCurrentPlaylist()
    {
        return getPlaylist(_currentState);
    }


    public List<MusicTrack> getPlaylist(MusicState state)
    {
        switch (state)
        {
            case MusicState.MainMenu:
                return mainMenuMusic;
            case MusicState.CompanyManagement:
                return companyManagementMusic;
            case MusicState.TurnedOff:
                return null;
            default:
                return null;
        }
    }


    //> Playback

    private void initialize()
    {
        //  In case there are entries with missing clips
        for (int i = 0; i < mainMenuMusic.Count; ++i)
        {
            // Decrementing i after RemoveAt rechecks the same index, which now holds the next
            // entry. Example: [a, null, b] removes index 1, and index 1 is then checked again and
            // finds b.
            if (mainMenuMusic[i] == null)
            {
                mainMenuMusic.RemoveAt(i--);
            }
        }

        for (int i = 0; i < companyManagementMusic.Count; ++i)
        {
            if (companyManagementMusic[i] == null)
            {
                companyManagementMusic.RemoveAt(i--);
            }
        }

        _audioSources[0] = setupMusicAudioSource();
        _audioSources[1] = setupMusicAudioSource();

        _transitionSource = setupMusicAudioSource();

        // Index corresponds to Music Type
        _trackInfos[0].setPlaylist(null);
        _trackInfos[1].setPlaylist(mainMenuMusic);
        _trackInfos[2].setPlaylist(companyManagementMusic);

        // Picks a first track for each playlist, so each one has a valid currTrack before it is
        // played.
        _trackInfos[0].switchTrack();
        _trackInfos[1].switchTrack();
        _trackInfos[2].switchTrack();

        // Set up crossFade clips for each playlist / playbackInfo
        _crossFadeDuration[0] = 0f;
        _crossFadeDuration[1] = toMainMenuCrossfadeTime;
        _crossFadeDuration[2] = toCompanyManagementCrossfadeTime;

        initialized = true;
    }


    private AudioSource setupMusicAudioSource()
    {
        AudioSource a              = gameObject.AddComponent<AudioSource>();
        a.loop                     = false;
        a.dopplerLevel             = 0.0f;
        a.ignoreListenerPause      = true;
        a.panStereo                = 0.0f;
        a.spatialBlend             = 0.0f;
        a.playOnAwake              = false;
        a.priority                 = 0;
        a.clip                     = null;
        a.outputAudioMixerGroup    = musicMixerGroup;
        return a;
    }


    /// <summary>
    ///     Plays back the music.
    /// </summary>
    private IEnumerator playbackProcess()
    {
        // Wait a frame for the rest to be initialized before playing.
        yield return null;

        // Playback starts on the TurnedOff info, whose play does nothing. Music begins only once
        // the scheduled state is applied.
        _currTrackInfo = _trackInfos[0];
        _currTrackInfo.play(_audioSources[0]);

        MusicState lastState = _currentState;
        _lastRealTime = Time.realtimeSinceStartup;
        while (true)
        {
            // Real time is used so that the delays, fades and track countdowns are not affected by
            // Time.timeScale.
            float dt = Time.realtimeSinceStartup - _lastRealTime;

            #region State checker - performing state transition between playback type / playlist
            if (_scheduledStateChangeDelay >= 0)
            {
                _scheduledStateChangeDelay -= dt;
                if (_scheduledStateChangeDelay < 0)
                {
                    _currentState = _scheduledChange;
                }
            }

            // A refused transition, because a crossfade is running or the target playlist is
            // empty, leaves lastState unchanged. The transition is then retried every frame.
            if (lastState != _currentState)
            {
                if (performStateTransition(lastState, _currentState))
                {
                    lastState = _currentState;
                    // Skip a frame if the state transition is performed.
                    yield return null;
                }
            }
            #endregion
            // While a crossfade runs, track changes and fades wait, because crossFadeCo sets the
            // volumes.
            if (!_crossFading)
            {
                // Restart on a new song after the last one ended
                if (_currTrackInfo.trackDurationLeft <= 0.0f)
                {
                    _currTrackInfo.switchTrack();
                    _currTrackInfo.play(_audioSources[0]);
                }

                // Fade-out example: with fadeInFadeOutDuration.y at 2 and 1 s left, the source
                // plays at half the track volume.
                if (_currTrackInfo.currTrack != _currTrackInfo.nextTrack &&
                    _currTrackInfo.trackDurationLeft <= fadeInFadeOutDuration.y)
                {
                    // Perform fadeOut
                    _fading = true;
                    setRelativeVolume(0, Mathf.Clamp01(_currTrackInfo.trackDurationLeft / fadeInFadeOutDuration.y), _currTrackInfo);
                }
                else if (_currTrackInfo.performFadeIn &&
                         _currTrackInfo.trackLength - _currTrackInfo.trackDurationLeft <= fadeInFadeOutDuration.x)
                {
                    // Perform fadeIn
                    _fading = true;
                    setRelativeVolume(0, Mathf.Clamp01(_currTrackInfo.trackLength - _currTrackInfo.trackDurationLeft), _currTrackInfo);
                }
                else
                {
                    // Otherwise restore original volume / desired volume
                    _fading = false;
                    // Outside fades, setVolume re-applies the full volumes each frame, which also
                    // removes any leftover fade factor.
                    setVolume(musicVolume);
                }
            }

            // The countdown keeps running during crossfades, so the new track's remaining time
            // stays in step with its playback.
            _currTrackInfo.trackDurationLeft -= dt;

            _lastRealTime = Time.realtimeSinceStartup;
            yield return null;
        }
    }


    /// <summary>
    /// Performs the transition between two music states: plays the transition clip and cross-fades to the new playlist.
    /// </summary>
    public bool performStateTransition(MusicState fromState, MusicState toState)
    {
        // Returning false makes playbackProcess try again on a later frame.
        if (_crossFading)
        {
            // Prevent spamming state transition
            return false;
        }

        int musicType = (int)toState;
        if (toState != MusicState.TurnedOff)
        {
            if (_trackInfos[musicType].getPlaylist() == null || _trackInfos[musicType].getPlaylist().Count <= 0)
            {
                return false;
            }
        }

        // Transition clips play at musicVolume without any per-track factor.
        _transitionSource.volume = musicVolume;

        switch (toState)
        {
            case MusicState.MainMenu:
                if (toMainMenuTransition != null)
                {
                    _transitionSource.PlayOneShot(toMainMenuTransition);
                }
                break;
            case MusicState.CompanyManagement:
                if (toCompanyManagementTransition != null)
                {
                    _transitionSource.PlayOneShot(toCompanyManagementTransition);
                }
                break;
            case MusicState.TurnedOff:
                if (toTurnOffTransition != null)
                {
                    _transitionSource.PlayOneShot(toTurnOffTransition);
                }
                break;
        }

        // In case the state
        if (toState == MusicState.TurnedOff)
        {
            // turnOff stops _playbackProcess, which is the loop that calls this method. Playback
            // therefore ends here until setNewState starts it again.
            turnOff();
            return true;
        }

        // Cross-fade
        MusicTrack fromMusicTrack = _currTrackInfo.getCurrMusicTrack();
        float      trackVolumeFrom= fromMusicTrack != null ? fromMusicTrack.volume : 0.0f;
        _currTrackInfo            = _trackInfos[musicType];
        // Source 1 is muted before play, so the incoming track starts silent and the crossfade
        // raises it.
        setRelativeVolume(1, 0, _currTrackInfo);
        _currTrackInfo.play(_audioSources[1]);
        // The crossfade replaces this track's fade-in.
        _currTrackInfo.performFadeIn = false;

        MusicTrack toMusicTrack    = _currTrackInfo.getCurrMusicTrack();
        float      trackVolumeTo   = toMusicTrack != null ? toMusicTrack.volume : 0.0f;

        crossFade(_crossFadeDuration[musicType], trackVolumeFrom, trackVolumeTo);
        return true;
    }


    public void turnOff()
    {
        if (_playbackProcess != null)
        {
            StopCoroutine(_playbackProcess);
        }

        _audioSources[0].Stop();
        _audioSources[0].clip = null;
        _audioSources[1].Stop();
        _audioSources[1].clip = null;
    }


    //> CrossFading

    private void crossFade(float duration, float trackVolumeFrom, float trackVolumeTo)
    {
        if (_crossFading)
        {
            return;
        }

        StartCoroutine(crossFadeCo(duration, trackVolumeFrom, trackVolumeTo));
    }


    private IEnumerator crossFadeCo(float duration, float trackVolumeFrom, float trackVolumeTo)
    {
        _crossFading = true;

        float fadeInFactor    = 0;       // currFadeOutFactor = (1.0f - fadeInFactor)
        float startTime       = Time.realtimeSinceStartup;
        // Example: with a duration of 3 and 1.5 s elapsed, fadeInFactor is 0.5, so each source
        // plays at half its track volume. A duration of 0 skips the loop and goes straight to the
        // final volumes.
        while (startTime + duration > Time.realtimeSinceStartup)
        {
            fadeInFactor = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / duration);
            setRelativeVolume(0, (1.0f - fadeInFactor), trackVolumeFrom);
            setRelativeVolume(1, fadeInFactor, trackVolumeTo);
            yield return null;
        }

        // Tie loose end
        setRelativeVolume(0, 0.0f, trackVolumeFrom);
        setRelativeVolume(1, 1.0f, trackVolumeTo);

        // After the swap the new track is on source 0, where playbackProcess expects the current
        // track. The old track is then stopped on source 1.
        switchCurrentAudioSource();

        // Stop the playing of the old track
        _audioSources[1].Stop();


        _crossFading         = false;
    }


    private void switchCurrentAudioSource()
    {
        AudioSource lastSrc  = _audioSources[0];
        _audioSources[0]     = _audioSources[1];
        _audioSources[1]     = lastSrc;
    }


    //> Private Helpers

    /// <summary>
    /// Interpolate or use the current real time and duration to set the relative src volume (between 0-1)
    /// </summary>
    /// <param name="src"></param>
    /// <param name="f"></param>
    /// <param name="info"></param>
    private void setRelativeVolume(int src, float f, PlaybackInfo info)
    {
        // When there is no current track, a track volume of 1 is used.
        MusicTrack musicTrack = info.getCurrMusicTrack();
        setRelativeVolume(src, f, musicTrack != null ? musicTrack.volume : 1.0f);
    }

    private void setRelativeVolume(int src, float f, float trackVolume)
    {
        // Example: f 0.5, musicVolume 0.8 and trackVolume 0.5 give 0.5 × 0.4 = 0.2.
        _audioSources[src].volume = Mathf.Clamp01(f) * Mathf.Clamp01((musicVolume * trackVolume));
    }
}
