using UnityEngine;

namespace QuadaTix {
	/// <summary>
	/// Plays or stops audio when a named Messenger event arrives from a chosen object.
	/// </summary>
	public class SATStandardGameEvent : QuadaTixTrigger {
		
		/* Public fields and variables */
		[HideInInspector]
		public string callbackName = string.Empty;		/* The event name to receive triggers. Triggers may consist of multiple
														objects  which communicate by the names of their events. Use these
														names as callback names. They must all be unique at scene level. */
		public GameObject receiveEventsFrom;			// The object whose callback this trigger is to listen for
		public GameObject forcedSoundSource;			/* An optional sound source to play the audio from when the event is received
														instead of the object which triggers the event */
		
		/* Private fields and variables */
		GameObject _obj;
		
		protected override void onAwake () 
		{
			// The sender is cached, so the removal in onDestroy uses the same key even if
			// receiveEventsFrom changes later.
			_obj = receiveEventsFrom != null ? receiveEventsFrom : this.gameObject;
			Messenger<GameObject>.AddListener(callbackName, _obj, callback);
		}

		protected override void onDestroy ()
		{
			Messenger<GameObject>.RemoveListener(callbackName, _obj, callback);
		}

		/// <summary>
		/// forcedSoundSource, when set, replaces the object passed by the sender as the place the
		/// sound comes from.
		/// </summary>
		public void callback (GameObject soundSource) 
		{
			if (forcedSoundSource == null) 
			{
				trigger (soundSource);
			} 
			else 
			{
				trigger (forcedSoundSource);
			}
		}
	} //class
} //namespace
