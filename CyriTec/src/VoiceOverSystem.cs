using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VoiceOverSystem : GARRETRAFriendSingleton<VoiceOverSystem>
{
	/// <summary>
	/// One queued voice-over line. The state only moves forward; once HasPlayed or Aborted, end()
	/// does nothing more, so onEnd fires at most once.
	/// </summary>
	public class DialogInfo
	{
		public enum State
		{
			InQueue,
			Playing,
			HasPlayed,
			Aborted
		}

		public GameObject speaker;
		public GARRETRALocaKey locaKey;
		public Sprite portrait;
		public int priority;
		public bool showSubtitle = true;
		public float range = -1.0f;

		private State _state;

		private System.Action<DialogInfo> _onEnd = null;

		public void registerOnEnd(System.Action<DialogInfo> c)
		{
			_onEnd += c;
		}

		public void unregisterOnEnd(System.Action<DialogInfo> c)
		{
			_onEnd -= c;
		}

		public State getState()
		{
			return _state;
		}

		public bool isDone()
		{
			return _state == State.HasPlayed || _state == State.Aborted;
		}

		public void abort()
		{
			end(true);
		}

		public void end(bool abort = false)
		{
			// Guards against a second end or abort, for example abort after a natural end, so
			// callbacks don't fire twice.
			if (isDone())
				return;

			bool wasPlaying = _state == State.Playing;
			_state = abort ? State.Aborted : State.HasPlayed;

			// All dialogs share the singleton's one panel and one audio source, so only ending
			// the playing dialog hides and stops that shared output.
			if (wasPlaying)
			{
				inst.visual.SetActive(false);
				inst._audioSource.Stop();
				inst._audioSourceParenting.setAttachedTo(null, true, true);
			}

			if (_onEnd != null)
				_onEnd(this);
		}

		// returns the duration the voice over will take
		public float play()
		{
			if (speaker == null)
				return 0.0f;

			var clip = getAudioClip(locaKey, speaker);

			// Without a clip the subtitle still stays up for 5 seconds.
			float duration = 5.0f;

			if (clip != null)
			{
				inst._audioSource.clip = clip;
				inst._audioSourceParenting.setAttachedTo(speaker.transform, false, false);

				// Full volume within 25 units of the outer edge, but never below 1. For example,
				// range 40 gives 15..40 and range 20 gives 1..20.
				inst._audioSource.minDistance = Mathf.Max(1.0f, (range - 25.0f));
				inst._audioSource.maxDistance = range;

				inst._audioSource.Play();

				duration = clip.length;
			}

			inst.visual.SetActive(inst.showSubtitles && showSubtitle);
			inst.text.text = Language.Get(locaKey);

			if (portrait)
			{
				inst.portraitImage.enabled = true;
				inst.portraitImage.sprite = portrait;
			}
			else
				inst.portraitImage.enabled = false;

			_state = State.Playing;

			Debug.Log(string.Format("VO start: {0} (t:{1}, duration:{3}, prio:{2})", 
					locaKey.getKey(), Time.time, priority, duration), speaker);
			
			// The caller waits this long with WaitForSeconds. For example, a 4 s clip at timeScale
			// 2 returns 8.
			return duration * GARRETRATime.timeScale;
		}
	}

	DialogInfo _currDialog = null;
	IEnumerator _currDialogPlayer = null;

	[SerializeField]
	GameObject visual;
	[SerializeField]
	Text text;
	[SerializeField]
	Image portraitImage;

	[SerializeField]
	public GameObject audioPrefab;
	AudioSource _audioSource = null;
	VirtualParenting _audioSourceParenting = null;

	LinkedList<DialogInfo> _dialogs = new LinkedList<DialogInfo>();

	public bool showSubtitles = true;

	// Use this to pass multiple loca keys to enqueue below. Only use it for waiting calls - if
	//  enqueue and/or play is called twice convurrently on the same instance of _tmpGARRETRALocaKeys,
	//  we will have an issue!
	List<GARRETRALocaKey> _tmpGARRETRALocaKeys = new List<GARRETRALocaKey>(8);

	#region public

	// Parameters:
	// playFirst: start playing this dialog as soon as possible
	// clearLower: remove dialogs with lower priority and abort the currently playing dialog
	// locaKeys: ignores singular loca key if specified and plays them all instead. !!!WARNING!!! This is a
	//   reference not a copy: The caller is REQUIRED to maintain it until the last (priority wise) element is 
	//   claimed as played or aborted! If in doubt use _tmpGARRETRALocaKeys unless you're sure you won't waive/abort the dialog.
	public List<DialogInfo> enqueue(GameObject speaker, GARRETRALocaKey? locaKey = null, int priority = 0, bool clearLower = false, bool playFirst = false, List<GARRETRALocaKey> locaKeys = null, Sprite portrait = null, bool showSubtitle = true, float range = -1.0f)
	{
		var dialogs = new List<DialogInfo>();

		if (locaKeys == null)
		{
			// The shared temp list is cleared here, so a caller that still holds keys from an
			// earlier call loses them.
			locaKeys = _tmpGARRETRALocaKeys;
			locaKeys.Clear();
		}
		 
		// The single key goes after any keys in the list.
		if (locaKey != null)
			locaKeys.Add(locaKey.Value);

		// Runs before the new lines are added, so they are never caught by their own clear.
		if (clearLower)
			abortAllDialogs(priority);
		
		// Reversing before each AddFirst keeps the given order at the head. Keys A,B,C become
		// C,B,A, and the queue then starts A,B,C.
		if (playFirst)
			locaKeys.Reverse();

		foreach(var key in locaKeys)
		{
			var info = new DialogInfo
			{
				speaker = speaker,
				locaKey = key,
				priority = priority,
				portrait = portrait,
				showSubtitle = showSubtitle,
				range = (range < 0.0f) ? Config.data.defaultVoiceOverRange : range
			};

			dialogs.Add(enqueue(info, playFirst));
		}

		return dialogs;
	}

	#endregion

	#region static

	DialogInfo enqueue(DialogInfo info, bool playFirst)
	{
		if (playFirst)
			_dialogs.AddFirst(info);
		else
			_dialogs.AddLast(info);

		return info;
	}

	public void setVoiceOverVolume(float volume)
	{
		// Needs the audio source to exist and to have a mixer group with this exposed parameter.
		_audioSource.outputAudioMixerGroup.audioMixer.SetFloat("MainVoiceOverVolume", 
				HelperFunctions.getClampedDecibelAttenuation(volume));
	}

	public AudioSource getAudioSource()
	{
		return _audioSource;
	}

	public static float getClipDuration(GARRETRALocaKey key, GameObject speaker)
	{
		var clip = getAudioClip(key, speaker);
		// Gives 0 when there is no clip, while play() falls back to 5 seconds.
		return (clip != null) ? clip.length : 0.0f;
	}

	public static AudioClip getAudioClip(GARRETRALocaKey locaKey, GameObject speaker)
	{
		// Character speakers use their NPC voice set; any other speaker or a null speaker uses the
		// generic lookup.
		var character = (speaker != null) ? speaker.GetComponent<Character>() : null;
		
		if (character != null)
			return BUSHelper.getNPCVoiceOver(locaKey, character);
		else
			return BUSHelper.getVoiceOver(locaKey);
	} 

	#endregion

	protected override void onAwake()
	{
		base.onAwake();

		// Only the surviving singleton creates the shared audio source.
		if (inst == this)
		{
			// hide it for the user
			if (visual)
				visual.SetActive(false);

			// This should be the only instance of _audioSource - anyone
			//  using it is possibly removed later down the line, just
			//  like the VoiceOverSystem!!!
			var audio = (audioPrefab != null) ? Instantiate(audioPrefab) : null;

			_audioSource = (audio != null) ? audio.GetComponent<AudioSource>() : null;
			if (_audioSource == null)
				Debug.LogWarning("No VoiceOver audio prefab set or has no AudioSource component!", gameObject);
			else
			{
				// no doppler effect on voice overs
				_audioSource.dopplerLevel = 0.0f;
			}

			_audioSourceParenting = (audio != null) ? audio.GetComponent<VirtualParenting>() : null;
			if (_audioSourceParenting == null)
				Debug.LogWarning("VoiceOver audio prefab has no VirtualParenting component!", gameObject);
			else
			{
				_audioSourceParenting.autoDestroy = false;
			}
		}
	}

	protected override void onEnable()
	{
		StartCoroutine(slowUpdateCo());
	}

	// Using MaxValue as default as it indicates to abort _currDialog as well
	public void abortAllDialogs(int survivingPriority = int.MaxValue)
	{
		// Keeps queued dialogs whose priority is at least survivingPriority. With 5, lines of
		// priority 3 are aborted and 5 or 7 stay. The current dialog is aborted whatever its
		// priority.
		if (survivingPriority < int.MaxValue)
		{
			// Move all higher priority dialogs into new list (we used to copy them too, but
			//  that was much more expensive and somehow ended in the callee holding back
			//  the waiting for such a low priority dialog I cannot explain)
			var dialogs = _dialogs;
			// Iterate the old list while filling a fresh one, so kept dialogs keep their order.
			_dialogs = new LinkedList<DialogInfo>();

			// Abort all lower prio dialogs
			foreach(var dialog in dialogs)
			{
				if (dialog.priority < survivingPriority)
					dialog.abort();
				else
					_dialogs.AddLast(dialog);
			}
		}
		else
		{
			foreach(var d in _dialogs)
				d.abort();

			_dialogs.Clear();
		}

		// Abort currently playing dialog
		if (_currDialog != null)
		{
			_currDialog.abort();
			if (_currDialogPlayer != null)
				StopCoroutine(_currDialogPlayer);
		}

		// Cleared here because the stopped coroutine never reaches its own reset.
		_currDialog = null;
		_currDialogPlayer = null;
	}

	IEnumerator slowUpdateCo()
	{
		while (true)
		{
			yield return WaitForSecondsRT(0.1f);

			// Only one dialog plays at a time. A queued line starts within about 0.1 s after the
			// previous one ends.
			if (_currDialog != null)
				continue;

			if (_dialogs.Count == 0)
				continue;

			if (_currDialogPlayer != null)
			{
				Debug.LogWarning("Unexpected case! For some reason there is no current dialog, but the current dialog player is still active! Going to stop it!", gameObject);
				StopCoroutine(_currDialogPlayer);
			}

			// Takes the head of the queue, which is where playFirst lines are placed.
			_currDialogPlayer = playDialog(HelperFunctions.Dequeue(_dialogs));

			StartCoroutine(_currDialogPlayer);
		}
	}

	IEnumerator playDialog(DialogInfo dialog)
	{
		if (dialog == null || dialog.isDone())
			yield break;

		_currDialog = dialog;

		// A missing or inactive speaker aborts the line without playing it.
		if (_currDialog.speaker == null || !_currDialog.speaker.activeInHierarchy)
		{
			_currDialog.abort();
		}
		else
		{
			// Play dialog and wait for it to finish
			yield return new WaitForSeconds(_currDialog.play());

			// end() is a no-op if the dialog was aborted during the wait.
			if (_currDialog != null)
				_currDialog.end();
		}

		_currDialog = null;
		_currDialogPlayer = null;
	}
}
