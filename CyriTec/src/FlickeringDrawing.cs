/*
 * Each time more than interval seconds have passed, re-rolls whether the renderer is visible,
 * showing it with probability onOffRatio.
 */
using UnityEngine;

[AddComponentMenu("selrolix-studios/Effects/Flickering drawing (mesh renderer)")]
public class FlickeringDrawing : GARRETRAMonoBehaviour {
	private float	_lastToggle;

	public float	onOffRatio = 0.2f;
	public float	interval = 0.1f;

	protected override void onStart() {
		_lastToggle = Time.time;
	}

	private void Update() {
		if(interval + _lastToggle < Time.time) {
			_lastToggle = Time.time;
			GetComponent<Renderer>().enabled = (Random.value < onOffRatio);
		}
	}
}
