// Stand-in for UnityEngine animation (engine stand-in): AnimationCurve evaluates for real (Hermite between keys); Animator parameters, Animation states and clips are kept, nothing is animated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public int tangentMode;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; tangentMode = 0; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] m_Keys;
		public WrapMode preWrapMode = WrapMode.ClampForever, postWrapMode = WrapMode.ClampForever;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } set { m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); } }
		public int length { get { return m_Keys.Length; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) { return Linear(timeStart, value, timeEnd, value); }

		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			if (m_Keys.Any(k => k.time == key.time)) return -1;
			keys = m_Keys.Concat(new[] { key }).ToArray();
			return Array.FindIndex(m_Keys, k => k.time == key.time);
		}
		public void RemoveKey(int index) { keys = m_Keys.Where((k, i) => i != index).ToArray(); }

		// Outside the keys the end values hold (clamp); Loop and PingPong wrap the time.
		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			Keyframe a = m_Keys[0], b = m_Keys[m_Keys.Length - 1];
			float span = b.time - a.time;
			if (span > 0f && (time < a.time && preWrapMode != WrapMode.ClampForever || time > b.time && postWrapMode != WrapMode.ClampForever))
			{
				WrapMode w = time < a.time ? preWrapMode : postWrapMode;
				if (w == WrapMode.Loop) time = a.time + Mathf.Repeat(time - a.time, span);
				else if (w == WrapMode.PingPong) time = a.time + Mathf.PingPong(time - a.time, span);
			}
			if (time <= a.time) return a.value;
			if (time >= b.time) return b.value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time, t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * k0.outTangent * dt + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
		}
	}

	public class AnimationClip : Object
	{
		public float length, frameRate = 60f;
		public WrapMode wrapMode;
		public bool legacy;
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public float speed { get; internal set; }
		public bool loop { get; internal set; }
		public int fullPathHash { get { return Animator.StringToHash(name ?? ""); } }
		public int shortNameHash { get { return Animator.StringToHash(name == null ? "" : name.Substring(name.LastIndexOf('.') + 1)); } }
		public bool IsName(string name) { return this.name != null && (this.name == name || this.name.EndsWith("." + name)); }
		public bool IsTag(string tag) { return false; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _params = new Dictionary<string, object>();
		readonly Dictionary<int, string> _states = new Dictionary<int, string>();
		public float speed = 1f;
		public bool applyRootMotion;
		public RuntimeAnimatorController runtimeAnimatorController;
		public int layerCount { get { return Math.Max(1, _states.Count); } }

		public static int StringToHash(string name) { unchecked { int h = 23; foreach (char c in name) h = h * 31 + c; return h; } }
		T get<T>(string name) { object v; return _params.TryGetValue(name, out v) && v is T t ? t : default(T); }
		public void SetBool(string name, bool value) { _params[name] = value; }
		public bool GetBool(string name) { return get<bool>(name); }
		public void SetFloat(string name, float value) { _params[name] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { return get<float>(name); }
		public void SetInteger(string name, int value) { _params[name] = value; }
		public int GetInteger(string name) { return get<int>(name); }
		public void SetTrigger(string name) { _params[name] = true; }
		public void ResetTrigger(string name) { _params.Remove(name); }

		public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex; }
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int l = Math.Max(0, layer);
			_states[l] = stateName.Contains(".") ? stateName : GetLayerName(l) + "." + stateName;
		}
		public void CrossFade(string stateName, float transitionDuration, int layer = -1) { Play(stateName, layer); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			string s;
			_states.TryGetValue(layerIndex, out s);
			return new AnimatorStateInfo { name = s, speed = speed };
		}
		public void Rebind() { _params.Clear(); _states.Clear(); }
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float speed = 1f, weight, normalizedTime, time;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	// Legacy animation: a state per clip; playing lasts the clip's length over the state's speed, or until stopped when looping.
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> _states = new List<AnimationState>();
		AnimationState _playing;
		float _start;
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		public AnimationState this[string name] { get { return _states.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return _states.ToList().GetEnumerator(); }
		public void AddClip(AnimationClip clip, string newName) { _states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode }); }
		public int GetClipCount() { return _states.Count; }

		public bool Play() { return clip != null ? Play(clip.name) : _states.Count > 0 && Play(_states[0].name); }
		public bool Play(string animation)
		{
			if (this[animation] == null && clip != null && clip.name == animation) AddClip(clip, animation);
			_playing = this[animation];
			if (_playing == null) return false;
			_playing.enabled = true;
			_start = Time.time - _playing.normalizedTime * _playing.length / Mathf.Max(Mathf.Abs(_playing.speed), 0.0001f);
			return true;
		}
		public void Stop() { if (_playing != null) _playing.enabled = false; _playing = null; }
		public bool isPlaying
		{
			get
			{
				if (_playing == null) return false;
				WrapMode w = _playing.wrapMode == WrapMode.Default ? wrapMode : _playing.wrapMode;
				return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever || Time.time - _start < _playing.length / Mathf.Max(Mathf.Abs(_playing.speed), 0.0001f);
			}
		}
		public bool IsPlaying(string name) { return isPlaying && _playing.name == name; }
		public void Rewind() { foreach (var s in _states) s.time = s.normalizedTime = 0f; }
		public void Sample() { }
	}
}
