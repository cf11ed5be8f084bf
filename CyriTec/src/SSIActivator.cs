/*
 * Sequence step that sets a target's active state, then optionally holds the sequence for wait
 * seconds.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class SSIActivator : ScriptedSequenceItem
{
	public GameObject	target;
	public float		wait;
	public bool			activate = true;

	public override IEnumerator executeItem()
	{
		apply();

		// A wait of zero or less lets the sequence continue at once.
		if (wait > 0.0f)
			yield return new WaitForSeconds(wait);
	}

	protected void apply()
	{
		if (target != null)
			target.SetActive(activate);
	}
}
