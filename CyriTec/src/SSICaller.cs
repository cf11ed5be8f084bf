/*
 * Sequence step that calls an SSICallable component, handing it a completion flag, and when
 * waitUntilFinished is set yields each frame until the flag is set.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SSICaller : ScriptedSequenceItem {

	public bool waitUntilFinished = false;
	public Component callee = null;
	
	private Bool _done = new Bool();
	
	public override IEnumerator executeItem () {
		SSICallable c = callee as SSICallable;
		if((c as Component) != null) {
			c.call(_done);
			if(waitUntilFinished) {
				while(!_done) {
					yield return null;
				}
			}
		}
	}
	
}
