/*
 * Base step; subclasses override executeItem, which the sequence runs as a coroutine.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ScriptedSequenceItem : ScriptableObject {
	
	public virtual IEnumerator executeItem() {
		Debug.Log("ScriptableSequence: No Item-Execution method defined!");
		yield return null;
	}
	
}
