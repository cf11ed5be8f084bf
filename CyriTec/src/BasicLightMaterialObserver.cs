/*
 * Extends the light toggle to a renderer's material. With swapMaterials on, it swaps the
 * renderer's shared material between enabledMaterial and the renderer's original material. With it
 * off, it writes 1 or 0 to a named float and white or black to a named color on the renderer's own
 * material instance. onStart switches the light off and binds optionalTargetRenderer; setMesh can
 * rebind later and switches off again.
 */
using HeavyDutyInspector;
using UnityEngine;

public class BasicLightMaterialObserver : BasicLightObserver
{
	public bool swapMaterials = true;

	[HideConditional("swapMaterials", true)]
	public Material enabledMaterial;

	[SerializeField]
	private Renderer optionalTargetRenderer;

	[HideConditional("swapMaterials", false)]
	public string floatParameter = string.Empty;

	[HideConditional("swapMaterials", false)]
	public string colorAlphaParameter = string.Empty;

	protected Renderer _mesh;

	protected Material _meshMaterial;

	protected override void onStart()
	{
		base.onStart();
		enableLight(false);
		setMesh(optionalTargetRenderer);
	}

	protected override void enableLight(bool enable)
	{
		base.enableLight(enable);
		if (swapMaterials)
		{
			if ((bool)_mesh && enable)
			{
				_mesh.sharedMaterial = enabledMaterial;
			}
			else if ((bool)_mesh && !enable)
			{
				_mesh.sharedMaterial = _meshMaterial;
			}
		}
		else
		{
			if ((bool)_meshMaterial && floatParameter != string.Empty)
			{
				_meshMaterial.SetFloat(floatParameter, (!enable) ? 0f : 1f);
			}
			if ((bool)_meshMaterial && colorAlphaParameter != string.Empty)
			{
				Color value = (!enable) ? Color.black : Color.white;
				_meshMaterial.SetColor(colorAlphaParameter, value);
			}
		}
	}

	public void setMesh(Transform mesh)
	{
		if (!(mesh == null))
		{
			setMesh(mesh.GetComponentInChildren<Renderer>());
		}
	}

	public void setMesh(Renderer mesh)
	{
		if (!(mesh == null))
		{
			_mesh = mesh;
			if (swapMaterials)
			{
				// The original shared material is kept so switch-off can restore it.
				_meshMaterial = _mesh.sharedMaterial;
			}
			else
			{
				// material returns this renderer's own instance, so the property writes below
				// leave other renderers untouched.
				_meshMaterial = _mesh.material;
			}
			enableLight(false);
		}
	}
}
