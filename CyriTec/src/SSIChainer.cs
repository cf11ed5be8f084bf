/*
 * Step that starts another ScriptedSequence and, when waitUntilFinished is set, yields each frame
 * while it still runs.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SSIChainer : ScriptedSequenceItem {

	public bool waitUntilFinished = false;
	public ScriptedSequence other = null;
	
	public override IEnumerator executeItem () {
		if(other != null) {
			other.startSequence();
			if(waitUntilFinished) {
				while(other.isRunning()) {
					yield return null;
				}
			}
		}
	}
	
}
