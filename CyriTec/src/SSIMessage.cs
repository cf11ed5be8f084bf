/*
 * Step that broadcasts a named message with a GameObject argument, anonymously when no sender is
 * set; empty or whitespace-only names send nothing.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SSIMessage : ScriptedSequenceItem {

	public Object sender = null;
	public string message = string.Empty;
	public GameObject arg = null;
	
	public override IEnumerator executeItem () {
		apply();
		yield break;
	}
	
	protected void apply() {
		if(message.Trim() == string.Empty) return;
		if(sender == null) {
			Messenger<GameObject>.InvokeAnonymously(message, arg);
		} else {
			Messenger<GameObject>.Invoke(message, sender, arg);
		}
	}
}
