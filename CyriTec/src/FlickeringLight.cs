/*
 * Each frame moves the light's intensity toward a random target between minIntensity and
 * maxIntensity, weighting the target by nervosity.
 */
using UnityEngine;

[AddComponentMenu("selrolix-studios/Effects/Flickering light")]
public class FlickeringLight : GARRETRAMonoBehaviour {
	public float	minIntensity = 0.0f;
	public float	nervosity = 0.2f;
	public float	maxIntensity = 1.0f;

	private void Update() {
		float	t = Random.value * (maxIntensity - minIntensity) + minIntensity;
		GetComponent<Light>().intensity = nervosity * t + (1.0f - nervosity) * GetComponent<Light>().intensity;
	}
}
