/*
 * Plays NPC voice-over lines one at a time through a single shared AudioSource that is moved onto
 * whichever character speaks. A repeating check, enqueueDialogues, acts only while the queue is
 * empty and no tutorial is running. When the player is driving, it may pick bus passengers and
 * queue either a monologue or a two-person dialogue whose lines alternate between them. Lines come
 * from working pools that lose each entry as it is drawn and are refilled from the serialized
 * lists once empty, so every entry is used once before any repeats. slowUpdateCo dequeues one
 * DialogInfo at a time, and playDialog waits out its clip length before ending it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPCDialogueDirector : BaseDirector, GARRETRAFriendSingleton<WeatherSystem>.Friend, GARRETRAFriendSingleton<VoiceOverSystem>.Friend
{
    [System.Serializable]
    public class CharacterAnimatedDialogue
    {
        public AnimationState animation;
        public GARRETRALocaKey dialogueLoca = GARRETRALocaKey.Consts.NotSet;
    }
    [System.Serializable]
    public class DialogueKeys
    {
        public List<CharacterAnimatedDialogue> animatedDialogueKeys = new List<CharacterAnimatedDialogue>();
    }

    /// <summary>
    /// One queued line: its speaker, localisation key and animation, plus a state that moves from
    /// InQueue to Playing and then to HasPlayed or Aborted. It reaches the audio only through the
    /// director passed to the constructor.
    /// </summary>
    public class DialogInfo {
        public Character speaker;
        public GARRETRALocaKey locaKey;
        public AnimationState animation;

        private Action<DialogInfo> _onEnd;
        private PlaybackState _playbackState = PlaybackState.InQueue;
        private NPCDialogueDirector _director;
        public DialogInfo(NPCDialogueDirector director) {
            _director = director;
        }

        public enum PlaybackState { InQueue, Playing, HasPlayed, Aborted }

        public void registerOnEnd(Action<DialogInfo> c) {
            _onEnd += c;
        }
        public void unregisterOnEnd(Action<DialogInfo> c) {
            _onEnd -= c;
        }
        public PlaybackState getState() {
            return _playbackState;
        }
        public bool isDone() {
            return _playbackState == PlaybackState.HasPlayed || _playbackState == PlaybackState.Aborted;
        }
        public void abort() {
            end(true);
        }
        /// <summary>
        /// Once the line is done this returns at once, so the end callbacks run at most once and a
        /// later abort or end changes nothing. Stopping and detaching the shared source here also
        /// silences a line aborted mid-play.
        /// </summary>
        public void end(bool abort = false) {
            if (isDone()) {
                return;
            }

            _playbackState = abort ? PlaybackState.Aborted : PlaybackState.HasPlayed;
            _director.getAudioSource().Stop();
            _director.getAudioSourceParenting().setAttachedTo(null, true, true);

            if (_onEnd != null) {
                _onEnd(this);
            }
        }
        /// <summary>
        /// Returns how long to wait, in seconds, scaled by GARRETRATime.timeScale. For example, a 3
        /// s clip at time scale 1 gives 3. A null speaker returns 0 and leaves the state unchanged.
        /// </summary>
        public float play() {
            if (speaker == null) {
                return 0;
            }

            AudioClip locaClip = BUSHelper.getNPCVoiceOver(locaKey, speaker);
            // A wait of 5 seconds is used when no voice clip exists for this key and speaker; the
            // state still becomes Playing.
            float length = 5;
            if (locaClip != null) {
                _director.getAudioSource().clip = locaClip;
                _director.getAudioSourceParenting().setAttachedTo(speaker.transform, false, false);

                _director.getAudioSource().Play();
                length = locaClip.length;
            }
            _playbackState = PlaybackState.Playing;
            return length * GARRETRATime.timeScale;
        }
    }

    [SerializeField] private GameObject audioPrefab;
    private AudioSource _audioSource;
    private VirtualParenting _audioSourceParenting;

    public enum AnimationState
    {
        Idle = 0,
        TalkingOnPhone,
        Talking,
    }

    public AudioSource getAudioSource() {
        return _audioSource;
    }
    public VirtualParenting getAudioSourceParenting() {
        return _audioSourceParenting;
    }

    /// <summary>
    /// Applied on every enqueue: a voice-over system volume of 0.8 gives 0.8 × 0.7 = 0.56.
    /// </summary>
    [SerializeField] private float voiceOverSystemVolumeModifier = 0.7f;

    /// <summary>
    /// Compared squared in processOnStreetDialogues, so 30 is tested as 900 against sqrMagnitude
    /// and the NPC-to-NPC range of 2 as 4.
    /// </summary>
    [SerializeField] private float maxPassengerDistanceFromPlayer = 30;
    [SerializeField] private float NPC2NPCMaxTalkingRange = 2;
    /// <summary>
    /// The chance per passing check that a driving player's passengers get a line; 0.5 means about
    /// half of such checks.
    /// </summary>
    [SerializeField] private float busPassengerTalkingProbability = 0.5f;

    [SerializeField] private float checkingCooldown = 30;

    [SerializeField] private List<DialogueKeys> monologueKeys = new List<DialogueKeys>();
    [SerializeField] private List<DialogueKeys> dialogueKeys = new List<DialogueKeys>();

    private Queue<DialogInfo> _dialogs = new Queue<DialogInfo>();

    /// <summary>
    /// Working pools that are filled from the serialized lists and shrink as entries are drawn.
    /// They hold the same DialogueKeys objects as those lists.
    /// </summary>
    private List<DialogueKeys> _monologueKeys = new List<DialogueKeys>();
    private List<DialogueKeys> _dialogueKeys = new List<DialogueKeys>();

    private PassengerDirector _passengerDirector;

    /// <summary>
    /// Scratch list reused by the public enqueue when no list is passed. It is cleared on each such
    /// call, so only the returned DialogInfo objects should be kept.
    /// </summary>
    private List<CharacterAnimatedDialogue> _tmpGARRETRALocaKeys = new List<CharacterAnimatedDialogue>(8);

    protected override void onAwake() {
        base.onAwake();

        // Each component is looked up separately on the instantiated prefab; a missing one is
        // logged and its field stays null.
        var line = audioPrefab != null ? Instantiate(audioPrefab) : null;
        _audioSource = line != null ? line.GetComponent<AudioSource>() : null;
        if (_audioSource == null) {
            Debug.LogWarning("No VoiceOver audio prefab set or has no AudioSource component!", gameObject);
        } else {
            // Doppler level 0 keeps Unity from shifting the pitch as the source moves with a
            // speaker.
            _audioSource.dopplerLevel = 0;
        }

        _audioSourceParenting = line != null ? line.GetComponent<VirtualParenting>() : null;
        if (_audioSourceParenting == null) {
            Debug.LogWarning("VoiceOver audio prefab has no VirtualParenting component!", gameObject);
        } else {
            _audioSourceParenting.autoDestroy = false;
        }

        _passengerDirector = GetComponent<PassengerDirector>();
        if (_passengerDirector == null)
        {
            Debug.Log("No passenger director found", gameObject);
        }

        checkForEntriesAndRefill(_monologueKeys, monologueKeys);
        checkForEntriesAndRefill(_dialogueKeys, dialogueKeys);
    }

    protected override void onEnable() {
        base.onEnable();
        // Registers enqueueDialogues with BaseDirector's InvokeRepeating using checkingCooldown
        // (30 by default), then starts the playback loop.
        InvokeRepeating(enqueueDialogues, checkingCooldown);
        StartCoroutine(slowUpdateCo());
    }

    /// <summary>
    /// Turns each key into its own DialogInfo for the same speaker, queues them in order and
    /// returns them so a caller can watch or abort them. If locaKeys is given, a non-null locaKey
    /// is appended to that caller's list before the loop.
    /// </summary>
    public List<DialogInfo> enqueue(Character speaker, CharacterAnimatedDialogue locaKey = null, List<CharacterAnimatedDialogue> locaKeys = null) {
        var arr = new List<DialogInfo>();

        if (locaKeys == null) {
            locaKeys = _tmpGARRETRALocaKeys;
            locaKeys.Clear();
        }
        if (locaKey != null) {
            locaKeys.Add(locaKey);
        }

        foreach (var lKey in locaKeys) {
            var info = new DialogInfo(this);
            info.speaker = speaker;
            info.locaKey = lKey.dialogueLoca;
            info.animation = lKey.animation;
            arr.Add(
                enqueue(
                    info
                )
            );
        }
        return arr;

	}
    private DialogInfo enqueue(DialogInfo info) {
        // Volume is re-read from the voice-over system at every enqueue, so any earlier
        // setVoiceOverVolume value is replaced.
        _audioSource.volume = GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).getAudioSource().volume * voiceOverSystemVolumeModifier;
        _dialogs.Enqueue(info);
        return info;
	}

    private void enqueueDialogues() {
        // Both pools must be non-empty because the pickers index into them. Since each removal is
        // followed by a refill, they only run dry when a serialized list is empty.
        if (!canEnqueueDialogues() || _dialogueKeys.Count == 0 || _monologueKeys.Count == 0)
        {
            return;
        }

        // check if player is in vehicle
        if (Registry.player.isDriving())
        {
            // Only driving is checked here; processInBusDialogues returns early unless the driven
            // vehicle has a SmartBus with passengers.
            if (UnityEngine.Random.Range(0f, 1f) < busPassengerTalkingProbability)
            {
                // we are in a bus.
                processInBusDialogues();
                return;
            }
        }
    }

    /// <summary>
    /// The queue is cleared before the abort so nothing waiting follows the aborted line.
    /// playDialog keeps waiting out the original duration, and its later end() does nothing because
    /// the line is already done.
    /// </summary>
    public void abortAllDialogs() {
        if (_dialogs != null) {
            _dialogs.Clear();
        }
        if (_currDialog != null) {
            _currDialog.abort();
        }
    }

    private void processInBusDialogues()
    {
        var smartBus = Registry.player.getDrivenVehicle().GetComponent<SmartBus>();
        if (smartBus == null)
        {
            return;
        }

        int passengerCount = smartBus.getPassengerCount();
        if (passengerCount == 0)
        {
            return;
        }

        List<Character> passengers = new List<Character>(smartBus.getAllPassengers());
        // One to three passengers produce no line. Four or more give an even chance of a monologue
        // or a paired conversation.
        if (passengerCount > 3) // at least 4 passengers
        {
            if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
            {
                triggerMonologueForBusPassenger(passengerCount, passengers);
            }
            else
            {
                // create paired conversation and target separately
                int firstPassenger = UnityEngine.Random.Range(0, passengerCount);
                int secondPassenger = -1;

                int lowerBound = firstPassenger;
                int upperBound = firstPassenger + 1;

                // to balance the probability, we have to check for indices
                /*
                first index = 3, index range for lower = 0, 1, 2 index range = 4, 5, 6, 7
                [0, 1, 2, , 3, 4, 5, 6, ,7]
                 N  N  N  X  L  L  L  L  L
                 P(N) = 3/7, P(L) = 4/7
                 */
                float probabilityOfBelow = lowerBound / (float)(passengerCount - 1);

                if (UnityEngine.Random.Range(0f, 1f) < probabilityOfBelow)
                {
                    secondPassenger = UnityEngine.Random.Range(0, lowerBound);
                }
                else
                {
                    secondPassenger = UnityEngine.Random.Range(upperBound, passengerCount);
                }

                Character firstCharacter = passengers[firstPassenger];
                Character secondCharacter = passengers[secondPassenger];

                DialogueKeys dialogueTuple = getRandomDialogueAndRemove(_dialogueKeys);
                checkForEntriesAndRefill(_dialogueKeys, dialogueKeys);

                // Even-indexed lines go to the first passenger and odd ones to the second, so a
                // three-line tuple plays first, second, first.
                for (int i = 0; i < dialogueTuple.animatedDialogueKeys.Count; i++)
                {
                    enqueue(i % 2 != 0 ? secondCharacter : firstCharacter, dialogueTuple.animatedDialogueKeys[i]);
                }
            }
        }
    }

    /// <summary>
    /// The whole monologue is queued for one random passenger, passing locaKey as null so the pool
    /// entry's list is not modified.
    /// </summary>
    private void triggerMonologueForBusPassenger(int passengerCount, List<Character> passengers)
    {
        int monologueIndex = UnityEngine.Random.Range(0, passengerCount);
        Character triggeredPassenger = passengers[monologueIndex];

        DialogueKeys monologue = getRandomDialogueAndRemove(_monologueKeys);
        checkForEntriesAndRefill(_monologueKeys, monologueKeys);

        var lkeys = monologue.animatedDialogueKeys;
        enqueue(triggeredPassenger, null, lkeys);
    }

    /// <summary>
    /// Candidates are passengers within maxPassengerDistanceFromPlayer of the player that have no
    /// BusstopPassengerAI, BusPassengerAI or CrosswalkPassengerAI behaviour. A single candidate
    /// gets a solo monologue. Otherwise a random candidate looks for the first other candidate
    /// within NPC2NPCMaxTalkingRange and falls back to a monologue if there is none. If one is
    /// found, both get duo behaviours that share one dialogue, and the starter is flagged true.
    /// </summary>
    private void processOnStreetDialogues()
    {
        List<Character> allPassengers = _passengerDirector.getAllPassengers();
        List<Character> inRangePlayer = allPassengers.FindAll(x => (x.getPosition() - Registry.player.getPosition()).sqrMagnitude
            < maxPassengerDistanceFromPlayer * maxPassengerDistanceFromPlayer
                && !x.hasBehavior<BusstopPassengerAI>() && !x.hasBehavior<BusPassengerAI>() && !x.hasBehavior<CrosswalkPassengerAI>());
        
        if (inRangePlayer.Count == 0)
        {
            return;
        }

        if (inRangePlayer.Count == 1)
        {
            DialogueKeys monologue = getRandomDialogueAndRemove(_monologueKeys);
            checkForEntriesAndRefill(_monologueKeys, monologueKeys);
            inRangePlayer[0].addBehavior(new NPCSoloDialogueAI(this, monologue));
            return;
        }

        Character randomlySelectedPassenger = inRangePlayer[UnityEngine.Random.Range(0, inRangePlayer.Count)];

        Character conversationTarget =
            inRangePlayer.Find(x => (x.getPosition() - randomlySelectedPassenger.getPosition()).sqrMagnitude
            < NPC2NPCMaxTalkingRange * NPC2NPCMaxTalkingRange 
                && !x.hasBehavior<BusstopPassengerAI>() && !x.hasBehavior<BusPassengerAI>() && !x.hasBehavior<CrosswalkPassengerAI>() && x != randomlySelectedPassenger);

        if (conversationTarget == null)
        {
            DialogueKeys monologue = getRandomDialogueAndRemove(_monologueKeys);
            checkForEntriesAndRefill(_monologueKeys, monologueKeys);
            randomlySelectedPassenger.addBehavior(new NPCSoloDialogueAI(this, monologue));
            return;
        }
        
        // conversation starter
        DialogueKeys dialogueTuple = getRandomDialogueAndRemove(_dialogueKeys);
        checkForEntriesAndRefill(_dialogueKeys, dialogueKeys);
        
        randomlySelectedPassenger.addBehavior(new NPCDuoDialogueAI(this, dialogueTuple, conversationTarget as CharacterNPC, true));
        conversationTarget.addBehavior(new NPCDuoDialogueAI(this, dialogueTuple, randomlySelectedPassenger as CharacterNPC, false));
    }

    /// <summary>
    /// The list must be non-empty, since Range(0, 0) returns 0 and the indexer would then throw. A
    /// removed entry cannot be drawn again until a refill: a pool of 3 is empty after three draws.
    /// </summary>
    private DialogueKeys getRandomDialogueAndRemove(List<DialogueKeys> dialogueList)
    {
        int randomTupleIndex = UnityEngine.Random.Range(0, dialogueList.Count);
        DialogueKeys dialogueTuple = dialogueList[randomTupleIndex];
        dialogueList.RemoveAt(randomTupleIndex);
        return dialogueTuple;
    }

    /// <summary>
    /// Refills only an empty pool. An empty originalList leaves the pool empty.
    /// </summary>
    private void checkForEntriesAndRefill(List<DialogueKeys> pool, List<DialogueKeys> originalList)
    {
        if (pool.Count == 0)
        {
            pool.AddRange(originalList);
        }
    }

    /// <summary>
    /// Polls every 0.1 s. Waiting on the nested playDialog coroutine, together with the _currDialog
    /// check, lets only one line use the shared source at a time.
    /// </summary>
    private IEnumerator slowUpdateCo() {
        while (true) {
            yield return WaitForSecondsRT(0.1f);

            if (_currDialog != null) {
                continue;
            }
            if (_dialogs.Count == 0) {
                continue;
            }
            var info = _dialogs.Dequeue();
            yield return StartCoroutine(playDialog(info));
        }
    }

    private DialogInfo _currDialog;
    private IEnumerator playDialog(DialogInfo dialog) {
        // A line already aborted or ended through a returned DialogInfo is skipped without
        // touching the audio.
        if (dialog == null || dialog.isDone()) {
            yield break;
        }

        _currDialog = dialog;
        // A missing or inactive speaker aborts the line, which still fires its end callbacks, and
        // nothing is logged or played.
        if (_currDialog.speaker == null || !_currDialog.speaker.gameObject.activeInHierarchy) {
            _currDialog.abort();
        } else {
            IngameLog.inst.addLine(_currDialog.locaKey);
            // After the wait, end() marks the line HasPlayed unless it was aborted in the
            // meantime.
            yield return new WaitForSeconds(_currDialog.play());

            if (_currDialog != null) {
                _currDialog.end();
            }
        }
        _currDialog = null;
    }

    private bool canEnqueueDialogues() {
        // Only waiting lines block a new batch; a playing line has already left the queue.
        return _dialogs.Count == 0 && !Registry.Tutorial.doingTutorial;
    }

	/// <summary>
	/// This value lasts only until the next enqueue, which recomputes the volume.
	/// </summary>
	public void setVoiceOverVolume(float volume) {
        _audioSource.volume = volume;
    }
}
