// Stand-in for UnityEngine animation (engine stand-in): AnimationCurve evaluates for real (Hermite between keys); Animator parameters and played states are kept; legacy Animation has no clips (art is not loaded), so it plays nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;
		/// <summary>
		/// Private here, unlike Unity, whose AnimationCurve constructor taking keyframes is public,
		/// so Linear is the only way this stub builds a curve.
		/// </summary>
		AnimationCurve(params Keyframe[] keys) { m_Keys = keys.OrderBy(k => k.time).ToArray(); }
		public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } }
		public int length { get { return m_Keys.Length; } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}

		// Outside the keys the end values hold.
		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[m_Keys.Length - 1].time) return m_Keys[m_Keys.Length - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time, t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * k0.outTangent * dt + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public bool IsName(string name) { return this.name != null && (this.name == name || this.name.EndsWith("." + name)); }
	}

	// Parameters are kept; there is no state machine, so the current state is the one last played.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _params = new Dictionary<string, object>();
		readonly Dictionary<int, string> _states = new Dictionary<int, string>();
		public float speed = 1f;

		T get<T>(string name) { object v; return _params.TryGetValue(name, out v) && v is T t ? t : default(T); }
		public void SetBool(string name, bool value) { _params[name] = value; }
		public void SetFloat(string name, float value) { _params[name] = value; }
		/// <summary>
		/// dampTime and deltaTime are ignored and the value is set at once, where Unity moves the
		/// parameter toward it with damping.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { return get<float>(name); }
		public void SetInteger(string name, int value) { _params[name] = value; }
		/// <summary>
		/// The trigger stays true because nothing here consumes it, where Unity resets a trigger
		/// once a transition uses it.
		/// </summary>
		public void SetTrigger(string name) { _params[name] = true; }

		/// <summary>
		/// Only layer 0 gets Unity's default name; other layers get "Layer n" here rather than the
		/// names set in the controller.
		/// </summary>
		public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex; }
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int l = Math.Max(0, layer);
			_states[l] = stateName.Contains(".") ? stateName : GetLayerName(l) + "." + stateName;
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			string s;
			_states.TryGetValue(layerIndex, out s);
			return new AnimatorStateInfo { name = s };
		}
	}

	public class AnimationState
	{
		public float speed = 1f, normalizedTime;
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> _states = new List<AnimationState>();
		public IEnumerator GetEnumerator() { return _states.GetEnumerator(); }
		public bool isPlaying { get { return false; } }
		public bool Play() { return _states.Count > 0; }
	}
}
