/*
 * Sequence step that plays a named Animator state and can hold the sequence until the chosen layer
 * leaves that state.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class SSIAnimator : ScriptedSequenceItem
{
	public bool			waitUntilFinished;
	public Animator		animation;
	public int			animationLayer;
	public string		stateToPlay = string.Empty;

	public override IEnumerator	executeItem()
	{
		if (animation != null)
		{
			animation.Play(stateToPlay);
			if (waitUntilFinished)
			{
				// One frame passes first so the state switch takes effect. The check then compares
				// against the full name, layer name plus "." plus state.
				yield return null;
				while (animation.GetCurrentAnimatorStateInfo(animationLayer).IsName(animation.GetLayerName(animationLayer) + "." + stateToPlay))
					yield return null;
			}
		}
	}
}
