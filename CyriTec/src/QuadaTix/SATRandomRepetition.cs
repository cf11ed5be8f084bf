using System;
using UnityEngine;

namespace QuadaTix {
	/// <summary>
	/// Fires the trigger again and again at random intervals after an initial delay.
	/// </summary>
	public class SATRandomRepetition : QuadaTixTrigger {

		/* Private variables and fields */
		private float _nextTriggerTime;												// The next time the trigger is to be fired 

		/* Public variables and fields */
		public float minPeriod = 1;													/* The minimal time delta between checking whether the trigger should be fired
		 																			resp. the delta to become recalculated once the trigger was fired  */
		public float maxPeriod = 1;													// The maximal time delta between checking whether the trigger should be fired
		public float startDelay;													// A delay for the first trigger

		/* Method definitions */
		protected override void onStart() 
		{
			_nextTriggerTime = Time.time + startDelay;
		}
		
		private void Update() 
		{
			// Fires at most once per frame, so periods shorter than a frame still give one trigger
			// per frame.
			if (_nextTriggerTime < Time.time) // if the next trigger is due, execute the audio trigger and recalculate the next trigger time
			{
					trigger(this.gameObject);
					// The next interval is drawn from minPeriod to maxPeriod. With 1 and 3, it
					// falls between 1 and 3 s after this firing.
					_nextTriggerTime = Time.time + UnityEngine.Random.Range(minPeriod, maxPeriod);
			}
		}
	} //class
} //namespace   
