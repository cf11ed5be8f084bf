// Stand-in for the ClockStone Audio Toolkit (AudioController, AudioItem, AudioCategory,
// AudioObject) and the QuadaTixController/QuadaTixItem/QuadaTixObject names under which the
// game's QuadaTix folder calls the same classes. Nothing is played: Play makes an AudioObject
// (under the given parent) that is over at the end of the frame unless stopped before.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour {
	public GameObject AudioObjectPrefab;

	static readonly Dictionary<string, AudioItem> _items = new Dictionary<string, AudioItem>();

	public static AudioObject Play(string audioID, Transform parent = null, float volume = 1f, float delay = 0f, float startTime = 0f) {
		var go = new GameObject("AudioObject " + audioID);
		if (parent != null) go.transform.SetParent(parent, false);
		AudioObject audioObject = go.AddComponent<AudioObject>();
		audioObject.audioID = audioID;
		audioObject.volume = volume;
		Object.Destroy(go);
		return audioObject;
	}

	public static void Stop(string audioID) {
		foreach (AudioObject audioObject in Object.FindObjectsOfType<AudioObject>()) {
			if (audioObject.audioID == audioID) audioObject.Stop();
		}
	}

	public static AudioItem GetAudioItem(string audioID) {
		AudioItem item;
		if (!_items.TryGetValue(audioID, out item)) {
			item = new AudioItem { category = new AudioCategory(), overrideAudioSourceSettings = true, audioSource_MaxDistance = 500f };
			_items[audioID] = item;
		}
		return item;
	}
}

public class AudioCategory {
	public GameObject AudioObjectPrefab;
	public AudioController audioController;
}

public class QuadaTixItem {
	public AudioCategory category;
	public bool overrideAudioSourceSettings;
	public float audioSource_MaxDistance;
}

public class AudioItem : QuadaTixItem {
}

public class QuadaTixObject : MonoBehaviour {
	public string audioID;
	public float volume = 1f;
	public bool isFadingOut { get; private set; }
	bool _stopped, _paused;

	public bool IsPlaying() { return !_stopped && !_paused; }
	public bool IsPaused() { return _paused; }
	public void Pause() { _paused = true; }
	public void Unpause() { _paused = false; }

	public void Stop(float fadeOut = 0f) {
		if (_stopped) return;
		_stopped = true;
		isFadingOut = fadeOut > 0f;
		Object.Destroy(gameObject);
	}
}

public class AudioObject : QuadaTixObject {
}

public class QuadaTixController : AudioController {
}
