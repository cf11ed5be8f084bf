/*
 * Step that polls the finder's found objects each physics step until their count equals
 * targetCount (exactCount) or at least reaches it; with no finder it ends at once.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SSIWaitForTriggerVolume : ScriptedSequenceItem {

	public ColliderFinder finder = null;
	public bool exactCount = false;
	public int targetCount = 1;
	
	public override IEnumerator executeItem () {
		if(finder == null) yield break;
		while(true) {
			if(exactCount && finder.foundObjects().Count == targetCount) break;
			if(!exactCount && finder.foundObjects().Count >= targetCount) break;
			yield return new WaitForFixedUpdate();
		}
	}
	
}
