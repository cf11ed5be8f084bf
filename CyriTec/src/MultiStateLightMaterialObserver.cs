/*
 * Adds named states to a light, each carrying a material and a float. setMesh picks the first
 * child Renderer and keeps its base material. setLightState then either swaps in the state's
 * shared material, restoring the base material when off, or writes the state's float into
 * floatParameter on that renderer's own material instance.
 */
using System;
using UnityEngine;

public class MultiStateLightMaterialObserver : BasicLightObserver {
	protected Renderer _mesh;
	protected Material _meshMaterial;
	[Tooltip("If true the state materials will be applied, otherwise the shader value is changed.")]
	public bool swapMaterials=true;
	[HeavyDutyInspector.HideConditional("swapMaterials", false)]
	public string floatParameter="_EmissionPower";


	[Serializable]
	public class LightState {
		public string state;
		public Material material;
		public float value;

		public LightState(string state) {
			this.state=state;
		}
	}
	[SerializeField]
	protected LightState _offState=new LightState("offState");
	

	protected override void onStart() {
		base.onStart();

		enableLight(false);
	}

	protected virtual void setLightState(LightState state) {
		// States are compared by name, so any state whose name differs from _offState's name
		// counts as on.
		bool lightOn=state.state!=_offState.state;

		enableLight(lightOn);
		if (swapMaterials) {
			if (_mesh && lightOn) {
				_mesh.sharedMaterial=state.material;
			} else if (_mesh && lightOn==false) {
				_mesh.sharedMaterial=_meshMaterial;
			}
		} else {
			if (_meshMaterial) {
				_meshMaterial.SetFloat(floatParameter, state.value);
			}
		}
	}

	public void setMesh(Transform mesh) {
		if (mesh==null) {
			return;
		}
		_mesh=mesh.GetComponentInChildren<Renderer>();
		if (_mesh==null) {
			return;
		}

		if (swapMaterials) {
			_meshMaterial=_mesh.sharedMaterial;
		} else {
			// Renderer.material returns a per-renderer instance, so SetFloat changes only this
			// mesh and not others that share the material.
			_meshMaterial=_mesh.material;
		}

		enableLight(false);
	}
}
