// Stand-in for UnityEngine audio (engine stand-in): AudioSource, AudioClip, AudioListener and the UnityEngine.Audio mixer types; settings and mixer values kept, nothing is heard.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }

		/// <summary>A silent clip of lengthSamples samples at frequency Hz.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public AudioMixerGroup outputAudioMixerGroup;
		public float volume = 1f, pitch = 1f, panStereo, spatialBlend, dopplerLevel = 1f, minDistance = 1f, maxDistance = 500f, time;
		public bool loop, playOnAwake = true, ignoreListenerPause;
		public int priority = 128;
		bool _playing, _paused;
		float _start;

		// Playing lasts the clip's length (scaled by pitch), or until stopped when looping.
		public bool isPlaying { get { return _playing && clip != null && (loop || Time.time - _start < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.0001f)); } }
		public void Play() { _playing = true; _start = Time.time - time; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
		public void Stop() { _playing = _paused = false; time = 0f; }
		public void Pause() { if (_playing) { time = Time.time - _start; _playing = false; _paused = true; } }
		public void UnPause() { if (_paused) { _paused = false; Play(); } }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> _values = new Dictionary<string, float>();
		readonly Dictionary<string, AudioMixerSnapshot> _snapshots = new Dictionary<string, AudioMixerSnapshot>();
		public bool SetFloat(string name, float value) { _values[name] = value; return true; }
		// Snapshots are made by name the first time they are asked for.
		public AudioMixerSnapshot FindSnapshot(string name)
		{
			AudioMixerSnapshot s;
			if (!_snapshots.TryGetValue(name, out s)) _snapshots[name] = s = new AudioMixerSnapshot { name = name };
			return s;
		}
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}

	public class AudioMixerSnapshot : Object
	{
		public void TransitionTo(float timeToReach) { }
	}
}
