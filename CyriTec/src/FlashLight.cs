/*
 * Sets the light to maxIntensity on start, then decays its intensity exponentially. If
 * autoDestroyAtEnd is set, it returns the object through ObjectPoolController after fadeOutTime.
 */
using UnityEngine;

[AddComponentMenu("selrolix-studios/Effects/Flash light (one time)")]
[RequireComponent(typeof(Light))]
public class FlashLight : GARRETRAMonoBehaviour {
	private float	_startTime;

	public float	maxIntensity = 1.0f;
	public float	fadeOutTime = 1.0f;
	public bool		autoDestroyAtEnd = true;
	
	protected override void onStart() {
		GetComponent<Light>().intensity = maxIntensity;
		_startTime = Time.time;

		if(autoDestroyAtEnd) {
			Invoke("killMySelf", fadeOutTime);
		}
	}

	private void Update() {
		float	f = Time.time - _startTime;
		// When f equals fadeOutTime the factor is exp(-5), about 0.7% of maxIntensity.
		GetComponent<Light>().intensity = maxIntensity * Mathf.Exp(-5.0f * f / fadeOutTime);
	}

	private void killMySelf() {
		ObjectPoolController.Destroy(gameObject);
	}
}
