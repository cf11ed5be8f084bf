// Stand-in for the camera image effects the game toggles (Unity Standard Assets GlobalFog,
// SSAOEffect, BloomAndLensFlares, AntialiasingAsPostEffect; SSAOPro; Sonic Ether's
// SENaturalBloomAndDirtyLens; RainEffect): settings are kept, nothing is rendered.
using UnityEngine;

public class GlobalFog : MonoBehaviour {
	public enum FogMode { AbsoluteYAndDistance }

	public FogMode fogMode = FogMode.AbsoluteYAndDistance;
	public float startDistance;
	public float endDistance;
	public float height;
	public float heightScale;
	public Color globalFogColor = Color.gray;
	public Shader fogShader;
}

public class SSAOEffect : MonoBehaviour {
}

public class SSAOPro : MonoBehaviour {
}

public class BloomAndLensFlares : MonoBehaviour {
}

public class SENaturalBloomAndDirtyLens : MonoBehaviour {
}

public class AntialiasingAsPostEffect : MonoBehaviour {
}

public class RainEffect : MonoBehaviour {
}
