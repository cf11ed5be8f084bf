/*
 * Step that pauses the sequence for waitDuration seconds of scaled game time.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SSIWait : ScriptedSequenceItem {

	public float waitDuration = 1.0f;
	
	public override IEnumerator executeItem () {
		yield return new WaitForSeconds(waitDuration);
	}
	
}
