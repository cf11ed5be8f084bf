// Stand-in for LeanTween (tweening): LeanTween.value runs a float from one value to another over
// game time, calling back every frame from a hidden driver object; cancel and isTweening by id.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr {
	public int uniqueId;
	internal Action<float> onUpdate;
	internal float from, to, duration, passed;
}

public class LeanTween : MonoBehaviour {
	static readonly Dictionary<int, LTDescr> _running = new Dictionary<int, LTDescr>();
	static int _lastId;
	static GameObject _tweenEmpty;

	public static GameObject tweenEmpty {
		get {
			if (_tweenEmpty == null) {
				_running.Clear();
				_tweenEmpty = new GameObject("~LeanTween");
				_tweenEmpty.AddComponent<LeanTween>();
				DontDestroyOnLoad(_tweenEmpty);
			}
			return _tweenEmpty;
		}
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) {
		_ = tweenEmpty;
		var descr = new LTDescr { uniqueId = ++_lastId, onUpdate = callOnUpdate, from = from, to = to, duration = time };
		_running[descr.uniqueId] = descr;
		return descr;
	}

	public static bool isTweening(int uniqueId) {
		return _running.ContainsKey(uniqueId);
	}

	public static void cancel(int uniqueId) {
		_running.Remove(uniqueId);
	}

	void Update() {
		foreach (LTDescr descr in new List<LTDescr>(_running.Values)) {
			descr.passed += Time.deltaTime;
			float t = descr.duration > 0f ? Mathf.Clamp01(descr.passed / descr.duration) : 1f;
			if (t >= 1f) _running.Remove(descr.uniqueId);
			descr.onUpdate(Mathf.Lerp(descr.from, descr.to, t));
		}
	}
}
