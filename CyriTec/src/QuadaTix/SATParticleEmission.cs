using UnityEngine;
 
namespace QuadaTix 
{
	/// <summary>
	/// Plays while the particle count is inside [min, max] and stops outside it.
	/// </summary>
	public class SATParticleEmission : QuadaTixTrigger 
	{

		/* Private fields and variables */
		private AudioTriggerActions _lastAction = AudioTriggerActions.Stop;		// The last play action -- used to avoid playing the repetitive trigger multiple times

		/* Public fields and variables */
		public ParticleSystem particleSystemToObserve;					// The particle system to be checked
		public int minParticleCountToTrigger = 1;						// The minimal threshold to trigger the sound
		public int maxParticleCountToTrigger = 1000;					// The maximal threshold -- the sound is stopped when this number of particles is recorded
		public bool triggerRepetitiveIfAboveLimit;						// Whether to replay the audio trigger in each frame if the particle count is within the thresholds

		/* Method definitions */
		protected override void onAwake() 
		{
			if (!particleSystemToObserve) 
			{
				particleSystemToObserve = (ParticleSystem) GetComponent(typeof(ParticleSystem));
			}

			// Forced to Play, and _lastAction starts as Stop, so the first in-range frame plays. A
			// first out-of-range frame sends nothing.
			if (triggerAction != AudioTriggerActions.Play)  // start with play
				triggerAction = AudioTriggerActions.Play;
		}
		
		// no need for a coroutine if we just perform a check in update
		private void Update() 
		{
			if (!particleSystemToObserve) 
			{
				return;
			}

			// This check and the one below are exact opposites, so each frame runs exactly one of
			// them. If min exceeds max, it is always the stop branch.
			if (particleSystemToObserve.particleCount >= minParticleCountToTrigger && particleSystemToObserve.particleCount <= maxParticleCountToTrigger) 
			{
				triggerAction = AudioTriggerActions.Play;

				// In repetitive mode Play or Stop is sent every frame. Play is still subject to
				// probability and the distance check.
				if (triggerRepetitiveIfAboveLimit) 
				{
					trigger(this.gameObject);
				} 
				else 
				{
					if (_lastAction != triggerAction)
						trigger (this.gameObject);
				}
				// Recorded even if the probability roll skipped the play, so that range is not
				// retried until the count leaves it.
				_lastAction = triggerAction;
			}
			
			if (particleSystemToObserve.particleCount < minParticleCountToTrigger || particleSystemToObserve.particleCount > maxParticleCountToTrigger) 
			{
				triggerAction = AudioTriggerActions.Stop;
				
				if (triggerRepetitiveIfAboveLimit) 
				{
					trigger(this.gameObject);
				} 
				else 
				{
					if (_lastAction != triggerAction)
						trigger (this.gameObject);
				}

				_lastAction = triggerAction;
			}
		}
	} //class
} //namespace   
