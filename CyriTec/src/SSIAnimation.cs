/*
 * Sequence step that resets every legacy Animation state to a given normalized time and speed,
 * plays the default clip, and can hold the sequence until playback stops.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class SSIAnimation : ScriptedSequenceItem
{
	public bool			waitUntilFinished;
	public Animation	animation;
	public float		normalizedStartTime = 0.0f;
	public float		speed = 1.0f;

	public override IEnumerator	executeItem()
	{
		if (animation != null)
		{
			foreach (AnimationState state in animation)
			{
				state.speed				= speed;
				state.normalizedTime	= normalizedStartTime;
			}
			animation.Play();
			// The wait ends only when isPlaying turns false, so a looping clip holds the sequence
			// indefinitely.
			if (waitUntilFinished)
				while (animation.isPlaying == true)
					yield return null;
		}
	}
}
