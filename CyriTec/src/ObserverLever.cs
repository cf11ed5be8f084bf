/*
 * Base for cockpit controls that move a lever transform toward maxPos through a
 * TransformInterpolator and can tint the lever's emission. onStart must run before updateLever or
 * setColor, because it creates the interpolator and looks up the Standard shader.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObserverLever : GARRETRAMonoBehaviour {
	public Transform lever;
	public Transform maxPos;

	public bool colorChangable;
	private Shader _supportedShader;
	private List<Material> _changeableMaterials;

	protected TransformInterpolator _interpolator;

	protected override void onStart() {
		_interpolator=new TransformInterpolator(lever, maxPos);
		_supportedShader=Shader.Find("Standard");
	}

	public float updateLever(float target, float duration) {
		return _interpolator.smoothSampleAndApply(target, lever, duration);
	}

	public void setColor(Color c) {
		if (!colorChangable) {
			return;
		}

		if (_supportedShader==null) {
			return;
		}

		// The list is built once, on first use. It keeps only material slots whose shared shader
		// is Standard. Renderer.materials gives per-renderer copies, so the tint stays local to
		// this lever.
		if (_changeableMaterials==null) {
			_changeableMaterials=new List<Material>();
			Renderer[] ren=lever.GetComponentsInChildren<Renderer>();
			for (int i=0;i<ren.Length;++i) {
				for (int j=0;j<ren[i].sharedMaterials.Length;++j) {
					if (ren[i].sharedMaterials[j].shader==_supportedShader) {
						_changeableMaterials.Add(ren[i].materials[j]);
					}
				}
			}
		}

		for (int i=0;i<_changeableMaterials.Count;++i) {
			if (_changeableMaterials[i]==null) {
				continue;
			}
			_changeableMaterials[i].SetColor("_EmissionColor",c);
		}
	}
}
