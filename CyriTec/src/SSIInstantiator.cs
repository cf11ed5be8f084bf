/*
 * Step that spawns the prefab through the object pool at the given transform's position and
 * rotation or, without one, at the prefab's own, then finishes at once.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SSIInstantiator : ScriptedSequenceItem {

	public GameObject prefab = null;
	public Transform instantiatePos = null;
	
	public override IEnumerator executeItem () {
		if(prefab != null) {
			Vector3 pos = instantiatePos != null ? instantiatePos.position : prefab.transform.position;
			Quaternion rot = instantiatePos != null ? instantiatePos.rotation : prefab.transform.rotation;
			ObjectPoolController.Instantiate(prefab, pos, rot);
		}
		yield break;
	}
}
