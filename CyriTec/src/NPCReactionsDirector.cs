/*
 * Plays short passenger reactions of three kinds, positive, negative and thanks, through one
 * shared AudioSource, reached through static calls on a single instance. A reaction draws a random
 * key of the requested type. It is queued only if the cooldown since the last accepted reaction
 * has passed and the speaker is near the audio listener. slowUpdateCo plays queued reactions one
 * after another, waiting for each clip's length, or 2 seconds when there is no clip. A second
 * instance removes itself in onAwake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPCReactionsDirector : BaseDirector, GARRETRAFriendSingleton<VoiceOverSystem>.Friend {

	[SerializeField] private GameObject audioPrefab;
    private AudioSource _audioSource;
    private VirtualParenting _audioSourceParenting;

    /// <summary>
    /// Moves from InQueue to Playing and then to HasPlayed or Aborted. end is a no-op once done, so
    /// callbacks run at most once.
    /// </summary>
    public class ReactionInfo
    {
        public Character speaker;
        public GARRETRALocaKey locaKey;

        private Action<ReactionInfo> _onEnd;
        private PlaybackState _playbackState = PlaybackState.InQueue;
        private NPCReactionsDirector _director;
        public ReactionInfo(NPCReactionsDirector director)
        {
            _director = director;
        }

        public enum PlaybackState { InQueue, Playing, HasPlayed, Aborted }

        public void registerOnEnd(Action<ReactionInfo> c)
        {
            _onEnd += c;
        }
        public void unregisterOnEnd(Action<ReactionInfo> c)
        {
            _onEnd -= c;
        }
        public PlaybackState getState()
        {
            return _playbackState;
        }
        public bool isDone()
        {
            return _playbackState == PlaybackState.HasPlayed || _playbackState == PlaybackState.Aborted;
        }
        public void abort()
        {
            end(true);
        }
        public void end(bool abort = false)
        {
            if (isDone())
            {
                return;
            }

            _playbackState = abort ? PlaybackState.Aborted : PlaybackState.HasPlayed;
            _director.getAudioSource().Stop();
            _director.getAudioSourceParenting().setAttachedTo(null, true, true);

            if (_onEnd != null)
            {
                _onEnd(this);
            }
        }

        public float play()
        {
            if (speaker == null)
            {
                return 0;
            }

            AudioClip locaClip = BUSHelper.getNPCVoiceOver(locaKey, speaker);
            float length = 2;
            if (locaClip != null)
            {
                _director.getAudioSource().clip = locaClip;
                _director.getAudioSourceParenting().setAttachedTo(speaker.transform, false, false);

                _director.getAudioSource().Play();
                length = locaClip.length;
            }
            _playbackState = PlaybackState.Playing;
            return length * GARRETRATime.timeScale;
        }

    }

    public AudioSource getAudioSource() {
        return _audioSource;
    }
    public VirtualParenting getAudioSourceParenting() {
        return _audioSourceParenting;
    }

    /// <summary>
    /// Real-time stamp of the last accepted reaction. Starting at 0 means that, with the default
    /// cooldown, the first reaction needs more than 0.3 s since startup.
    /// </summary>
    private float _lastTriggeredTine = 0f;

    [SerializeField] private float voiceOverSystemVolumeModifier = 0.7f;

    [SerializeField] private float maxPassengerDistanceFromPlayer = 40;
    [SerializeField] private float passengerReactionsCooldown = 0.3f;

    public enum ReactionType
    {
        Positive,
        Negative,
        Thanks
    }

    [SerializeField] private List<GARRETRALocaKey> positiveReactions = new List<GARRETRALocaKey>();
    [SerializeField] private List<GARRETRALocaKey> negativeReactions = new List<GARRETRALocaKey>();
    [SerializeField] private List<GARRETRALocaKey> thanksReactions = new List<GARRETRALocaKey>();

    private Queue<ReactionInfo> _dialogs = new Queue<ReactionInfo>();



    /// <summary>
    /// Set by the first instance to run onAwake; the static triggerReaction overloads forward to
    /// it, so they need such an instance.
    /// </summary>
    private static NPCReactionsDirector _inst = null;

    private static List<Character> _tmpPassengerList = new List<Character>(32);



    public static void triggerReaction(ReactionType type)
    {
        _inst.triggerReaction_(type);
    }

    public static void triggerReaction(ReactionType type, Character speaker)
    {
        _inst.triggerReaction_(type, speaker);
    }

    private void triggerReaction_(ReactionType type)
    {
        // Only a Bus qualifies; any other driven vehicle, or none, gives no reaction.
        Bus drivenBus = (Registry.player.getDrivenVehicle() as Bus);
        if (drivenBus == null)
        {
            return;
        }
        SmartBus smartBus = drivenBus.GetComponent<SmartBus>();
        if (smartBus.getPassengerCount() <= 0)
        {
            return;
        }

        _tmpPassengerList.Clear();
        _tmpPassengerList.AddRange(smartBus.getAllPassengers());
       
        int randomPassenger = UnityEngine.Random.Range(0, _tmpPassengerList.Count);
        Character chr = _tmpPassengerList[randomPassenger];

        triggerReaction_(type, chr);
    }

    /// <summary>
    /// The list for the requested type must be non-empty. The key is drawn before the cooldown
    /// check, so a reaction inside the cooldown is dropped, not delayed.
    /// </summary>
    private void triggerReaction_(ReactionType type, Character speaker)
    {
        GARRETRALocaKey reactionKey = GARRETRALocaKey.Consts.NotSet;

        switch (type)
        {
            case ReactionType.Negative:
                reactionKey = negativeReactions[UnityEngine.Random.Range(0, negativeReactions.Count)];
                break;
            case ReactionType.Thanks:
                reactionKey = thanksReactions[UnityEngine.Random.Range(0, thanksReactions.Count)];
                break;
            case ReactionType.Positive:
                reactionKey = positiveReactions[UnityEngine.Random.Range(0, positiveReactions.Count)];
                break;
        }

        // With the last reaction at 10.0 s and a cooldown of 0.3, calls up to 10.3 s are dropped.
        // The stamp then resets even if enqueue rejects the speaker.
        if (_lastTriggeredTine + passengerReactionsCooldown < Time.realtimeSinceStartup)
        {
            enqueue(speaker, reactionKey);
            _lastTriggeredTine = Time.realtimeSinceStartup;
        }
    }

    private void enqueue(Character speaker, GARRETRALocaKey locaKey) {
        if (speaker == null) {
            return;
        }

        // Uses the real distance to the QuadaTixListener with 20% slack, so the default 40 allows
        // up to 48 units.
        if (Vector3.Distance(speaker.getPosition(), GARRETRASingleton<QuadaTixListener>.inst.transform.position) > maxPassengerDistanceFromPlayer * 1.2f) {
            return;
        }

        var info = new ReactionInfo(this);
        info.speaker = speaker;
        info.locaKey = locaKey;

        enqueue(info);
    }

    private void enqueue(ReactionInfo info) {
        // Volume is rebuilt from the voice-over system each time, replacing any setVoiceOverVolume
        // value.
        _audioSource.volume = GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).getAudioSource().volume * voiceOverSystemVolumeModifier;
        _dialogs.Enqueue(info);
    }

    /// <summary>
    /// There is no current-reaction check here; waiting on the nested coroutine keeps reactions
    /// from overlapping.
    /// </summary>
    private IEnumerator slowUpdateCo() {
        while (true) {
            yield return WaitForSecondsRT(0.1f);

            if (_dialogs.Count == 0) {
                continue;
            }
            var info = _dialogs.Dequeue();
            yield return StartCoroutine(playDialog(info));
        }
    }

    private ReactionInfo _currReaction;
    private IEnumerator playDialog(ReactionInfo reaction)
    {
        if (reaction == null || reaction.isDone())
        {
            yield break;
        }

        _currReaction = reaction;
        if (_currReaction.speaker == null || !_currReaction.speaker.gameObject.activeInHierarchy)
        {
            _currReaction.abort();
        }
        else
        {
            IngameLog.inst.addLine(_currReaction.locaKey);
            yield return new WaitForSeconds(_currReaction.play());

            if (_currReaction != null)
            {
                _currReaction.end();
            }
        }
        _currReaction = null;
    }



    protected override void onAwake() {
        base.onAwake();

        // A duplicate logs, destroys only this component and returns before creating any audio
        // object.
        if (_inst != null)
        {
            Debug.LogError("Only one instance of NPCReactionsDirector is allowed!", gameObject);
            Destroy(this);
            return;
        }
        _inst = this;

        var line = audioPrefab != null ? Instantiate(audioPrefab) : null;
        _audioSource = line != null ? line.GetComponent<AudioSource>() : null;
        if (_audioSource == null) {
            Debug.LogWarning("No VoiceOver audio prefab set or has no AudioSource component!", gameObject);
        } else
        {
            _audioSource.dopplerLevel = 0;
        }

        _audioSourceParenting = line != null ? line.GetComponent<VirtualParenting>() : null;
        if (_audioSourceParenting == null)
        {
            Debug.LogWarning("VoiceOver audio prefab has no VirtualParenting component!", gameObject);
        } else
        {
            _audioSourceParenting.autoDestroy = false;
        }
    }

    protected override void onEnable() {
        base.onEnable();
        StartCoroutine(slowUpdateCo());
    }

    protected override void onDestroy() {
        base.onDestroy();
        // Only the registered instance clears the static, so destroying a rejected duplicate
        // leaves the first one reachable.
        if (this == _inst) {
            _inst = null;
        }
    }

	public void setVoiceOverVolume(float volume) {
        _audioSource.volume = volume;
    }
}
