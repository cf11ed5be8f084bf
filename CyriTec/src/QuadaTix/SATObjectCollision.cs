using UnityEngine;

namespace QuadaTix
{
	/// <summary>
	/// Fires on trigger enter (index 0) or exit (index 1), optionally for one collider only, with a
	/// cooldown.
	/// </summary>
	public class SATObjectCollision : QuadaTixTrigger
	{
		/* Private fields and variables */
		[HideInInspector]
		public int triggerOnFunctionIndex;				// The on event to be triggered on: 0 = onTriggerEnter, 1 = onTriggerLeave
		public Collider onlyTriggerForCollider = null;	// If set, only the configured collider object triggers
		public float minTimeBetweenPlay = 0.1f;			// The minimal delay to be awaited between subsequent triggers
		private float _lastTriggerTime = -1;			// The last time after a trigger

		private void OnTriggerEnter (Collider coll) 
		{
			if(triggerOnFunctionIndex == 0) 
			{
				triggerSound(coll);
			}
		}
		
		private void OnTriggerExit (Collider coll) 
		{
			if(triggerOnFunctionIndex == 1) 
			{
				triggerSound(coll);
			}
		}
		
		
		private void triggerSound (Collider coll) 
		{
			if (onlyTriggerForCollider == null || coll == onlyTriggerForCollider) 
			{
				// -1 lets the first event through. With a 0.1 cooldown and a last trigger at 2.0,
				// events are ignored until time reaches 2.1.
				if (_lastTriggerTime >= 0 && _lastTriggerTime + minTimeBetweenPlay > Time.time) 
				{
					return;
				}

				// The time is stamped only for events that pass the collider filter.
				_lastTriggerTime = Time.time;
				trigger();
			}
		}
	} //class
} //namespace
