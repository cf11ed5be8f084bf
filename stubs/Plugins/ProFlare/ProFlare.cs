// Stand-in for ProFlare (lens flares: ProFlare, ProFlareElement, ProFlareBatch): settings are kept, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class ProFlareElement {
	public float Scale = 1f;
	public float rotationSpeed;
	public float rotationOverTime;
}

public class ProFlare : MonoBehaviour {
	public List<ProFlareElement> Elements = new List<ProFlareElement>();
	public float GlobalScale = 1f;
	public float GlobalBrightness = 1f;
}

public class ProFlareBatch : MonoBehaviour {
	public Camera FlareCamera;

	public void SwitchCamera(Camera camera) {
		FlareCamera = camera;
	}
}
