using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

namespace QuadaTix {
	/// <summary>
	/// Enables and disables registered AudioSources by distance to the active listener, spread over
	/// frames at a fixed budget of checks per second.
	/// </summary>
	public class QuadaTixLODSystem : GARRETRAMonoBehaviourExt {

		/* Private fields and variables */
		private List<AudioSource> _allAudioSources = null;											// All registered audio sources in the scene
		private HashSet<AudioSource> _deactivatedAudioSources = new HashSet<AudioSource>();		// All audio sources which have been found to be out of range

		private AudioListener _audioListener = null; // maintain a reference to the audio listener -- typically the currently active camera in the scene

		/// <summary>
		/// This is a total rate across all sources. For example, 50 checks per second with 200
		/// registered sources revisits each source about every 4 seconds.
		/// </summary>
		public int checksPerSecond = 50;										// How many checks for audio source proximities are made per second
		public float deactivationTolerance = 10f;								/* An audio source that is also QuadaTixObject will be deactivated at maxDistance + deactivationTolerance 
																				to make sure, that it has actually finished fading before being deactivated. 
																				Audio sources that do not use QuadaTixObject will be deactivated as soon as maxDistance is reached, 
																				so they can become audible again if parameters change and are not fully deactivated */

		/* Property getter and setter methods */
		public static QuadaTixLODSystem instance;

		/// <summary>
		/// Returns the cached listener while it is enabled and active. Otherwise it rescans the
		/// scene and caches the first enabled, active listener. Returns null if none exists, and
		/// then every distance check below is skipped.
		/// </summary>
		public AudioListener getAudioListener()
		{
			//If we have an active listener reference, return it
			if (null != _audioListener && true == _audioListener.enabled && true == _audioListener.gameObject.activeInHierarchy)
				return _audioListener;

			//Otherwise, find an active listener and return it
			_audioListener = null;

			var audioListeners = UnityEngine.Object.FindObjectsOfType<AudioListener>();
			foreach (AudioListener listener in audioListeners)
			{
				if( true == listener.gameObject.activeInHierarchy && true == listener.enabled )
				{
					_audioListener = listener;
					break;
				}
			} //find active listener

			return _audioListener;
		} //method

		// maintain a single instance (instead of the singleton pattern)
		protected override void onAwake()
		{ 

			// A second system destroys only this component, not its GameObject, and leaves the
			// first instance in place.
			if (instance != null)
			{
				Debug.LogWarning(this.name + ": Only a single Audio LOD System is allowed in a scene!", this);
				Destroy(this);
				return;
			}
			instance = this;
			_allAudioSources = new List<AudioSource>();
		}

		/* Unity callbacks - as QuadaTixLODSystem object we handle our own GARRETRA update etc callbacks - so we expose them as on{MethodName}. 
		* Always maintain references in derived classes as onAwake, onEnable and onDestroy */
		protected override void onEnable() 
		{
			base.onEnable();
		// Only sources present at enable time are picked up here. Sources created later must call
		// registerAudioSource to take part.
		foreach (AudioSource src in UnityEngine.Object.FindObjectsOfType<AudioSource>()) {
				registerAudioSource (src);
			} //foreach audio source
			StartCoroutine (new GARRETRACoroutine (checkAudioSources), true);
		}

		/// <summary>Registers an audio source for LOD-based activation</summary>
		public void registerAudioSource(AudioSource source)
		{
			// Duplicate registrations are ignored, so the list holds each source at most once.
			if (false == _allAudioSources.Contains(source))
			{
				_allAudioSources.Add(source);
			} //if (_allAudioSources.Contains(sound) == false)
		}

		/// <summary>
		/// Never ends. Each pass walks the list from index 0, and the budget in stillToCheck
		/// decides how many sources are checked per frame.
		/// </summary>
		private IEnumerator checkAudioSources()
		{
			int counter = 0;												// The current number of visited sources (within a batch)
			float stillToCheck = 0f;										// The amount of checks still to be performed

			while (true)
			{
                // With nothing registered, wait a frame and look again.
                if (null == _allAudioSources || 0 >= _allAudioSources.Count)
                {
                    yield return null;
                    continue;
                } //if no audio sources exist

                int ndx = 0;
                bool processing = true;
                while (processing)
                {
                    // Failed updates do not consume budget, so with no listener every update
                    // fails. Without this forced yield after more than a full pass, the loop would
                    // then spin forever within one frame.
                    if (counter > _allAudioSources.Count)  // If all available audio sources were visited within a batch, restart after a yield
                    {
                        counter = 0;
                        stillToCheck = 0;
                        yield return null;
                    } //if counter > _allAudioSources.Count

                    // Accumulates deltaTime * checksPerSecond, for example 0.83 per frame at 60
                    // fps and 50 checks/s. The fractional remainder carries over, so on average 50
                    // sources are checked per second.
                    while (stillToCheck < 1.0f)							// Wait until another check has to be performed (roll over the fractional part). After that reset the visit counter
                    {
                        stillToCheck += Time.deltaTime * checksPerSecond;
                        counter = 0;
                        yield return null;
                    } //while

                    // Keeps the index inside the list if it is shorter than the current position.
                    if( ndx >= _allAudioSources.Count )
                        ndx = 0;

                    // Only a completed check consumes budget. Null sources and a missing listener
                    // cost nothing and move on at once.
                    if (updateAudioSource(_allAudioSources[ndx]))
                        stillToCheck -= 1;

                    ndx++;
                    counter++;
                    processing = (ndx < _allAudioSources.Count);
                } //while processing

			} //while true
		}
		private bool updateAudioSource(AudioSource a)
		{
			if (null == a)
				return false;

			if (getAudioListener() == null)
				return false;

            // Tagged sources count as a completed check but are never disabled.
            if( a.gameObject.tag == "AudioAlwaysActive" )
                return true; // move to next item -- always active sources are never deactivated

			float distance = Vector3.Distance(getAudioListener().transform.position, a.transform.position);

			// One threshold is used both ways. With maxDistance 500 and tolerance 10, the source
			// is disabled beyond 510 and re-enabled at 510 or closer.
			if (distance > a.maxDistance + deactivationTolerance)		// If the source is out of range, disable it and add it to the inactive sources list
			{
				if (a.enabled)
				{
					a.enabled = false;
					_deactivatedAudioSources.Add(a);
				}
			}
			else
			{
				// Only sources this system disabled are re-enabled. Sources disabled elsewhere
				// stay off.
				if (a.enabled == false && _deactivatedAudioSources.Contains(a))
				{
					a.enabled = true;
					_deactivatedAudioSources.Remove(a);
				}
			}
			return true;
		}
	} //class
} //namespace
