using UnityEngine;

/// <summary>
/// Turns off this object's renderer on awake, unless DeactivateHideRenderer says not to.
/// </summary>
public class HideRendererOnAwake : GARRETRAMonoBehaviour
{
	protected override void onAwake()
	{
		var deactivate = GARRETRASingleton<DeactivateHideRenderer>.inst;
		if (deactivate && deactivate.deactivateHideRendererOnAwake)
			return;
		var r = GetComponent<Renderer>();
		if (r)
			r.enabled = false;
	}
}
