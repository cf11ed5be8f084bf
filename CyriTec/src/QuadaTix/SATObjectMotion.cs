using UnityEngine;

namespace QuadaTix
{
	/// <summary>
	/// Detects start and stop of movement by sampling position every updateInterval and comparing
	/// smoothed speed to two thresholds.
	/// </summary>
	public class SATObjectMotion : QuadaTixTrigger
	{
		/* Private fields and variables */
		private Rigidbody _rb;											// If set, the trigger uses rigidbody motions
		private Transform _trans;										// The trigger's transform
		private Vector3 _pos;											// The object's current position
		private Smoother.Value<float> _speed;							// The object's current speed
		private bool _moving;											// Whether the object currently is moving

		private float _lastStartTime = -1;								// The last time a motion play was started
		private float _inverseUpdateInterval = 1;						// The inverse of the update interval (1 / total seconds) - for calculations

		/* Public fields and variables */
		public float minTimeBetweenPlays = 0.1f;						// The minimal delay to be awaited between subsequent triggers
		public float updateInterval = 0.5f;								// How often to check for movements (in seconds)
		public float minSpeedForMotion = 1;								// The minimal speed to be reached that motion starts  (if -1, this threshold is omitted)
		public float maxSpeedForRest = 0.1f;							// The maximal speed of a motion to be reached that rest is assumed (if -1, this threshold is omitted)
		public bool playWhenAtRest;										// Whether to play when motion stops or starts
		
		/* Method definitions */
		protected override void onEnable () {

			// Sampling runs on updateInterval rather than per frame, so the speed maths below
			// assumes that fixed spacing.
			InvokeRepeating (checkMotion, updateInterval);			// check motions periodically in custom intervals (delta time is not appropriate for that)
		}
		
		protected override void onAwake () 
		{
			// Cached once here, so updateInterval must be positive and changing it later does not
			// affect the speed scale.
			_inverseUpdateInterval = 1.0f / updateInterval;
			// Lets the first start pass as soon as time moves past awake.
			_lastStartTime = Time.time - minTimeBetweenPlays;
			// A collider's attached rigidbody is preferred, for example one on a parent, before a
			// Rigidbody on this object.
			_rb = GetComponent<Collider>() != null ? GetComponent<Collider>().attachedRigidbody : GetComponent<Rigidbody>();
			_trans = this.transform;

			if (_rb)
			{
				_pos = _rb.position;									// if we have a rigidbody, we use its positions, else the object's position
			}
			else 
			{
				_pos = _trans.position;
			}

			_speed = new Smoother.Value<float>(0);
		}
		
		private void checkMotion ()
		{
			Vector3 newPos;												// The new position of the object

			if(_rb) 
			{
				newPos = _rb.position;
			} 
			else 
			{
				newPos = _trans.position;
			}

			float newSpeed = (newPos - _pos).magnitude;					// The traveled distance in the last frame
			// Converts distance per sample into units per second. Moving 0.3 in a 0.5 s interval
			// gives 0.6.
			float smoothedSpeed = Smoother.exponential (ref _speed, newSpeed * _inverseUpdateInterval, 0.5f); // Smoothed speed based on the values in the last frames
			_pos = newPos;
				
			// Between maxSpeedForRest and minSpeedForMotion the state is kept, which stops flicker
			// near one threshold.
			if (_moving)												// If it is currently moving...
			{
				// Setting maxSpeedForRest to -1 means rest is never detected once moving.
				if (maxSpeedForRest >= 0 && smoothedSpeed < maxSpeedForRest) // ...check whether it has stopped
				{
					// triggerAction is overwritten on every change of state, so its inspector
					// value has no effect here.
					triggerAction = playWhenAtRest ? AudioTriggerActions.Play : AudioTriggerActions.Stop;
					_moving = false;
					trigger();
				}
			}
			else 
			{
				// The cooldown limits only starts of motion, not stops.
				if (minSpeedForMotion >= 0 && smoothedSpeed > minSpeedForMotion && Time.time > _lastStartTime + minTimeBetweenPlays) // ...otherwise check whether it has started to move
				{
					_lastStartTime = Time.time;
					triggerAction = playWhenAtRest ? AudioTriggerActions.Stop : AudioTriggerActions.Play;
					_moving = true;
					trigger();
				}
			}
		}
	} //class
} //namespace   
