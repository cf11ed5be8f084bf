// Stand-in for UnityEngine audio (engine stand-in): AudioSource, AudioClip, AudioListener and the UnityEngine.Audio mixer types; settings and mixer values kept, nothing is heard.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public AudioMixerGroup outputAudioMixerGroup;
		public float volume = 1f, pitch = 1f, panStereo, spatialBlend, dopplerLevel = 1f, spread, minDistance = 1f, maxDistance = 500f, time;
		public bool loop, mute, playOnAwake = true, ignoreListenerPause, ignoreListenerVolume, bypassEffects;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		bool _playing;
		float _start;

		// Playing lasts the clip's length (scaled by pitch), or until stopped when looping.
		public bool isPlaying { get { return _playing && clip != null && (loop || Time.time - _start < clip.length / Mathf.Max(Mathf.Abs(pitch), 0.0001f)); } }
		public void Play() { _playing = true; _start = Time.time - time; }
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
		public void Stop() { _playing = false; time = 0f; }
		public void Pause() { if (_playing) time = Time.time - _start; _playing = false; }
		public void UnPause() { Play(); }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
		public static float volume = 1f;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> _values = new Dictionary<string, float>();
		readonly Dictionary<string, AudioMixerSnapshot> _snapshots = new Dictionary<string, AudioMixerSnapshot>();
		public AudioMixerGroup outputAudioMixerGroup;
		public bool SetFloat(string name, float value) { _values[name] = value; return true; }
		public bool GetFloat(string name, out float value) { return _values.TryGetValue(name, out value); }
		public bool ClearFloat(string name) { return _values.Remove(name); }
		// Snapshots are made by name the first time they are asked for.
		public AudioMixerSnapshot FindSnapshot(string name)
		{
			AudioMixerSnapshot s;
			if (!_snapshots.TryGetValue(name, out s)) _snapshots[name] = s = new AudioMixerSnapshot { name = name, audioMixer = this };
			return s;
		}
		public AudioMixerSnapshot currentSnapshot { get; internal set; }
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { if (snapshots.Length > 0) currentSnapshot = snapshots[0]; }
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer;
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; internal set; }
		public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.currentSnapshot = this; }
	}
}
