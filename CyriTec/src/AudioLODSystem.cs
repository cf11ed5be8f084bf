/*
 * Turns off audio sources that are well beyond their own audible range from the active listener,
 * and turns them back on when they return, spreading the checks over frames. Sources are added by
 * a scene scan when this component is enabled and by registerAudioSource calls. A coroutine walks
 * the list round-robin and checks up to checksPerFrame sources each frame. Only sources this
 * system disabled are re-enabled, and those are tracked in a separate set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AudioLODSystem : GARRETRAMonoBehaviourExt
{
    public static AudioLODSystem instance;
    public int checksPerFrame = 5;
    public float deactivationTolerance = 10f;
    public string audioAlwaysActiveTag = "AudioAlwaysActive";
    private List<AudioSource> _allAudioSources = new List<AudioSource>(256);
    private AudioListener _audioListener;
    private HashSet<AudioSource> _deactivatedAudioSources = new HashSet<AudioSource>();



    /// <summary>
    /// Keeps the cached listener while it is enabled and active. Otherwise it scans the scene for
    /// the first enabled, active listener and caches it, returning null if none qualifies.
    /// </summary>
    public AudioListener getAudioListener()
    {
        if (_audioListener == null || !_audioListener.enabled || !_audioListener.gameObject.activeInHierarchy)
        {
            _audioListener = null;
            var listeners = GameObject.FindObjectsOfType<AudioListener>();
            foreach (var listener in listeners)
            {
                if (!listener.gameObject.activeInHierarchy || !listener.enabled)
                {
                    continue;
                }

                _audioListener = listener;
                break;
            }
        }

        return _audioListener;
    }

    /// <summary>
    /// The first instance stays as the singleton; any later one logs a warning and removes itself.
    /// </summary>
    protected override void onAwake()
    {
        if (instance != null)
        {
            Debug.LogWarning(name + ": Only a single Audio LOD System is allowed in a scene!", this);
            Destroy(this);
            return;
        }

        instance = this;
    }

    protected override void onEnable()
    {
        base.onEnable();

        var sources = FindObjectsOfType<AudioSource>();
        foreach (var source in sources)
        {
            this.registerAudioSource(source);
        }

        this.StartCoroutine(new GARRETRACoroutine(this.checkAudioSources), true);
    }

    public void registerAudioSource(AudioSource source)
    {
        // Ignores null sources, sources tagged as always active, and sources already in the list.
        if (source != null && source.tag != this.audioAlwaysActiveTag && !this._allAudioSources.Contains(source))
        {
            this._allAudioSources.Add(source);
        }
    }

    public void unregisterAudioSource(AudioSource source)
    {
        this._allAudioSources.Remove(source);
        this._deactivatedAudioSources.Remove(source);
    }

    private IEnumerator checkAudioSources()
    {
        // The cursor persists across frames, so each frame continues where the last one stopped;
        // starting at -1 makes the first increment land on index 0.
        int i = -1;

        while (true)
        {
            yield return null;

            int numOfAudioSources = this._allAudioSources.Count;
            if (numOfAudioSources <= 0)
                continue;
            if (this.getAudioListener() == null)
                continue;

            Vector3 audioListenerPos = this._audioListener.transform.position;

            // With 12 sources and 5 checks per frame, successive frames check indices 0-4, then
            // 5-9, then 10, 11 and 0.
            int stillToCheck = Mathf.Min(this.checksPerFrame, numOfAudioSources);
            while (stillToCheck > 0)
            {
                if (++i >= numOfAudioSources)
                    i = 0;

                AudioSource source = this._allAudioSources[i];
                if (source == null)
                {
                    // Destroyed sources compare equal to null. Removing one shifts later entries
                    // down, so decrementing i re-checks the same slot, and the removal does not
                    // count as a check.
                    this._allAudioSources.RemoveAt(i--);
                    numOfAudioSources--;
                    if (numOfAudioSources == 0)
                    {
                        break;
                    }
                    continue;
                }

                this.updateAudioSource(source, audioListenerPos);

                stillToCheck--;
            } // while
        } // while
    }

    private void updateAudioSource(AudioSource a, Vector3 audioListenerPos)
    {
        float distSqr = (audioListenerPos - a.transform.position).sqrMagnitude;
        // Squared distances are compared. With maxDistance 20 and tolerance 10 the limit is 900,
        // so a source 31 units away (961) is turned off.
        float maxDistSqr = HelperFunctions.squared(a.maxDistance + this.deactivationTolerance);

        if (distSqr > maxDistSqr)
        {
            if (a.enabled)
            {
                a.enabled = false;
                this._deactivatedAudioSources.Add(a);
            }
        }
        else if (!a.enabled && this._deactivatedAudioSources.Contains(a))
        {
            a.enabled = true;
            this._deactivatedAudioSources.Remove(a);
        }
    }

}
