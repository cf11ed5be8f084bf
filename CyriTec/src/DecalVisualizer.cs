/*
 * Projects one customization slot onto a bus mesh through the sibling GARRETRADecalProjector,
 * building a material copy that carries the slot's texture and tint.
 */
using UnityEngine;

public class DecalVisualizer : GARRETRAMonoBehaviour
{
	private Material _matInstance;

	private Transform _trans;

	private GARRETRADecalProjector _decal;

	protected override void onAwake()
	{
		_trans = base.transform;
		_decal = GetComponent<GARRETRADecalProjector>();
		clearDecal();
	}

	public void clearDecal()
	{
		_decal.clear();
		// Frees the material copy made by the last showDecal call.
		if ((bool)_matInstance)
		{
			Object.Destroy(_matInstance);
		}
	}

	public void showDecal(BusCustomization.DecalData data, MeshRenderer targetMesh, Transform frameOfReference, int shaderIndex)
	{
		Texture texture = data.getTexture();
		if (texture == null)
		{
			_decal.clear();
			return;
		}
		// The shader index wraps by the material count; for example, index 6 with four materials
		// picks the third one.
		_matInstance = Object.Instantiate(Config.data.customizationDecalMaterials[shaderIndex % Config.data.customizationDecalMaterials.Count]);
		_matInstance.SetTexture("_MainTex", texture);
		if (data.color.HasValue)
		{
			_matInstance.SetColor("_Color", data.color.GetValueOrDefault(Color.white));
		}
		_decal.setMaterial(_matInstance);
		// The slot's position and rotation are relative to frameOfReference and are turned into
		// world space here.
		_trans.position = frameOfReference.TransformPoint(data.pos.GetValueOrDefault());
		_trans.rotation = frameOfReference.rotation * data.rot;
		_trans.localScale = data.size;
		_decal.setTargetRenderer(targetMesh, false);
		_decal.updateDecal();
	}

	protected override void onDestroy()
	{
		clearDecal();
	}
}
