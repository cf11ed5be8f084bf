/*
 * Merges the enabled child SkinnedMeshRenderers that have a mesh into one SkinnedMeshRenderer on
 * this object. For each source it queues an entry per submesh, transformed into this object's
 * local space, and collects distinct materials. It appends bones not seen before, with bind poses
 * corrected for that transform, and maps each vertex's bone indexes from the source's bone array
 * to the merged one by bone name. Sources are then destroyed or disabled. Finally the gathered
 * arrays are assigned to a renderer on this object, which is reused if present and added if not.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections.Generic;

[AddComponentMenu("selrolix-studios/Tools/Combine Skinned Meshes")]
public class CombineSkinnedMeshes : GARRETRAMonoBehaviour
{
	public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
	public bool destroyChildrenAfterOptimization = true;
	public bool selfDestroyAfterCombine = true;
	
	[ContextMenu("Combine Now")]
	public void combine() {
		createCombinedMesh();
		if(selfDestroyAfterCombine) {
			// Removes only this component; the game object and the new combined renderer stay.
			DestroyImmediate(this);
		}
	}
	
	void createCombinedMesh() {
		// Maps bone name to its index in the merged bones list; bone weights are remapped through
		// this, so bone names must be unique across all sources.
		var boneHash = new Dictionary<string, int>();
		var bones = new List<Transform>();
		var bindPoses = new List<Matrix4x4>();
		var combines = new List<BoneWeight>();
		var meshInstances = new List<MeshCombineUtility.MeshInstance>();
		var materials = new List<Material>();
		
		Transform rootBone = null;
		
		foreach (var meshr in GetComponentsInChildren<SkinnedMeshRenderer>()) {
			if(meshr == null || !meshr.enabled || meshr.sharedMesh == null) continue;
			
			// Overwritten each pass, so the combined renderer ends up with the last processed
			// source's root bone.
			rootBone = meshr.rootBone;
			
			// prepare the mesh instances for combining
			var combine = new MeshCombineUtility.MeshInstance();
			combine.mesh = meshr.sharedMesh;
			
			for (int i=0; i<meshr.sharedMaterials.Length; i++) {
				if(materials.Contains(meshr.sharedMaterials[i])) continue;
				materials.Add(meshr.sharedMaterials[i]);
			}
			
			// Takes the source's local vertices to world space and then into this object's local
			// space.
			combine.transform = transform.worldToLocalMatrix * meshr.transform.localToWorldMatrix;

			for (int i = 0; i < meshr.sharedMesh.subMeshCount; i++)
			{
				combine.subMeshIndex = i;
				meshInstances.Add(combine);
			}
			// build the list of bones for the combined mesh
			for (int i=0; i<meshr.bones.Length; i++)
			{
				if(!bones.Contains(meshr.bones[i])) {
					int index = bones.Count;
					bones.Add(meshr.bones[i]);
					boneHash[meshr.bones[i].name] = index;
					// The source bind pose is indexed by the source bone slot i; multiplying by
					// the inverse transform lets the bone bind against vertices already in this
					// object's space.
					bindPoses.Add(meshr.sharedMesh.bindposes[i] * combine.transform.inverse);
				}
			}
			for (int i=0; i<meshr.sharedMesh.boneWeights.Length; i++) {
				// Weights are appended in source order, one per source vertex, so they line up
				// only if Combine lays out vertices in the same order.
				combines.Add(recalculateIndexes(meshr.sharedMesh.boneWeights[i], boneHash, meshr.bones));
			}
			
			if(destroyChildrenAfterOptimization) {
				if(Application.isPlaying) {
					// Destroy is deferred to the end of the frame and isn't allowed in edit mode,
					// hence DestroyImmediate there.
					Destroy(meshr.gameObject);
				}
				else {
					DestroyImmediate(meshr.gameObject);
				}
			}
			else {
				meshr.enabled = false;
			}
		}

		var comb = GetComponent<SkinnedMeshRenderer>();
		if(comb == null) {
			comb = gameObject.AddComponent<SkinnedMeshRenderer>();
		}
		
		// combine the mesh
		comb.sharedMesh = MeshCombineUtility.Combine(meshInstances.ToArray());
		comb.shadowCastingMode = shadowCastingMode;
		
		comb.sharedMesh.bindposes = bindPoses.ToArray();
		comb.sharedMesh.boneWeights = combines.ToArray();
		
		// finally assign the bones
		comb.bones = bones.ToArray();
		comb.sharedMaterials = materials.ToArray();

		comb.sharedMesh.RecalculateNormals();
		comb.sharedMesh.RecalculateBounds();
		comb.enabled = true;
		
		comb.rootBone = rootBone;
	}
	
	/// <summary>
	/// Example: source bones [Hip, Spine] and merged index 5 for Spine. A boneIndex1 of 1 gives
	/// meshBones[1] = Spine, which becomes 5. Unused slots (weight 0, index 0) are still looked up.
	/// </summary>
	static BoneWeight recalculateIndexes(BoneWeight bw, Dictionary<string, int> boneHash, Transform[] meshBones) {
		BoneWeight newBW = bw;
		newBW.boneIndex0 = boneHash[meshBones[bw.boneIndex0].name];
		newBW.boneIndex1 = boneHash[meshBones[bw.boneIndex1].name];
		newBW.boneIndex2 = boneHash[meshBones[bw.boneIndex2].name];
		newBW.boneIndex3 = boneHash[meshBones[bw.boneIndex3].name];
		return newBW;
	}

	[ContextMenu("Combine and Save")]
	void combineAndSave() {
	}
}
