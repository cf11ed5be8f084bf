using System.Collections.Generic;
using UnityEngine;

namespace QuadaTix {
	/// <summary>
	/// triggerOnFunctionIndex picks the moment: 0 fires at start, 1 fires on destroy.
	/// </summary>
	public class SATObjectAppearDisappear : QuadaTixTrigger {

		/* Private fields and variables */
		[HideInInspector]
		public int triggerOnFunctionIndex;			// The on event to be triggered on: 0 = onStart, 1 = onDestroy
		public float delay;

		/* Method definitions */
		 protected override void onStart () 
		{
			StartCoroutine(onStartCo ());

		}
		
		System.Collections.IEnumerator onStartCo () 
		{
			if (triggerOnFunctionIndex == 0)
			{
				// This delay applies only to the start case and comes before any triggerDelay.
				if(delay > 0)
				{
					yield return new WaitForSeconds(delay);
				}
				trigger();
			}
		}
		
		protected override void onDestroy () 
		{
			if (triggerOnFunctionIndex == 1) 
			{
				trigger();
			} 
		}
	} //class
} //namespace
