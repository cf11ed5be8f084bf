using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuadaTix {
	/// <summary>
	/// Base for the SAT* triggers: plays or stops one configured audio item on a target object,
	/// with probability, delay and an optional distance cut-off.
	/// </summary>
	public class QuadaTixTrigger : GARRETRAMonoBehaviour {

		/* Private fields and variables */
		[HideInInspector]
		public int triggerAudioCategory;			// The category of the audio to be triggered
		[HideInInspector]
		public string triggerAudioItem = "UnSet";	// The audio to be triggered
		[HideInInspector]
		public float volume = 1;					// The volume steered from the editor					
		[HideInInspector]
		public string compID = string.Empty;		// An ID for the component instance

		/* Public fields and variables */
		[Tooltip("The selected action is triggered with the following probability.")]
		public float triggerProbability = 1;						// The probability that the audio is triggered at all
        public AudioTriggerActions triggerAction;	// Whether to play or stop the audio
		[Tooltip("The selected action is triggered after this delay.")]
		public float triggerDelay;									// The delay before the action is performed
		public bool performDistanceCheck;							/* Whether to check the distance between the audio listener and the audio source object 
														and only play sound if it's within the item's max audible distance */

		/* Method definitions */
		protected void trigger () 
		{
			trigger(this.gameObject);
		}
		
		protected void trigger (GameObject gobj) 
		{
			// "UnSet" means no item was chosen, so nothing happens.
			if(triggerAudioItem == "UnSet")
				return;
					
			// Probability applies to Play only. With 0.25, about one call in four plays, and 1 or
			// more always plays. Stop is never subject to chance.
			if(triggerAction == AudioTriggerActions.Play && UnityEngine.Random.Range(0f, 1f) <= triggerProbability)
			{
                // if we are checking lod
                // check distance between audio listener and source object -- drop out if source is beyond max distance
                if(performDistanceCheck && null != QuadaTixLODSystem.instance.getAudioListener())
				{
                    
                    // Needs QuadaTixLODSystem.instance to exist whenever performDistanceCheck is
                    // set.
                    Vector3 cameraPos = QuadaTixLODSystem.instance.getAudioListener().transform.position;
					if(Vector3.Distance (gobj.transform.position, cameraPos) > getAudioItemMaxDistance (triggerAudioItem)) 
					{
						return;
					}
				} //performDistanceCheck

				// play the audio item with the configured delay
				if (volume < 0)   // negative implies don't override
				{
					// A negative volume means keep the default, so 1 is passed.
					QuadaTixController.Play (triggerAudioItem, gobj.transform, 1f, triggerDelay, 0f);  // default volume
				}
				else
				{
					QuadaTixController.Play (triggerAudioItem, gobj.transform, volume, triggerDelay, 0f);  // override volume
				}

			} 
			else if (triggerAction == AudioTriggerActions.Stop)
			{
				// Play passes triggerDelay to the controller. Stop waits for it here in a
				// coroutine instead.
				if(triggerDelay > 0)
				{
					StartCoroutine(stopAudioItemCo (gobj));
				}
				else
				{
					CustomTrigger.stopAudioItemOfTransform (triggerAudioItem, gobj.transform);
				}
			}
		}
		
		/// <summary>
		/// Public and parameterless so animation events can call it, since trigger itself is
		/// protected.
		/// </summary>
		public void triggerForAnimationEvents () 
		{
			trigger(this.gameObject);
		}
		
		IEnumerator stopAudioItemCo (GameObject gobj) 
		{
			yield return new WaitForSeconds(triggerDelay);
			CustomTrigger.stopAudioItemOfTransform (triggerAudioItem, gobj.transform);
		}
		
		static public void stopAudioItemOfTransform (string audioItem, Transform parent) 
		{
			// Searches direct children only and stops the first one that is playing this item and
			// not already fading out.
			foreach(Transform child in parent)
			{
				QuadaTixObject com = child.GetComponent<QuadaTixObject>();
				if(com != null && com.isFadingOut == false && com.audioID == audioItem && com.IsPlaying() == true)
				{
					com.Stop();
					break;
				}
			}
		}
		
		/// <summary>
		/// The item's own override wins, then the category's prefab, then the controller's prefab.
		/// </summary>
		static public float getAudioItemMaxDistance (string audioItemName) 
		{
			QuadaTixItem item =  QuadaTixController.GetAudioItem(audioItemName);
				
			if(item.overrideAudioSourceSettings) 
			{
				return item.audioSource_MaxDistance;
			}
			else 
			{
				if(item.category.AudioObjectPrefab != null)
					return item.category.AudioObjectPrefab.GetComponent<AudioSource>().maxDistance;
				else 
					return item.category.audioController.AudioObjectPrefab.GetComponent<AudioSource>().maxDistance;
			}
		}
		
	} //class
} //namespace   
