using UnityEngine;

namespace QuadaTix {
	/// <summary>
	/// Same start/stop detection as SATObjectMotion, using angular speed in degrees per second.
	/// </summary>
	public class SATObjectRotation : QuadaTixTrigger {
		
		/* Private fields and variables */
		private Transform _trans;								// The trigger's transform	
		private Quaternion _rot;								// The object's current rotation
		private Smoother.Value<float> _speed;					// The object's current speed
		private bool _moving;									// Whether the object currently is moving
		
		private float _lastStartTime = -1;						// The last time a motion play was started
		private float _inverseUpdateInterval = 1;				// The inverse of the update interval (1 / total seconds) - for calculations

		/* Public fields and variables */
		public float minTimeBetweenPlays = 0.1f;				// The minimal delay to be awaited between subsequent triggers
		public float updateInterval = 0.1f;						// How often to check for movements (in seconds)
		public float minSpeedForMotion = 5f;					// The minimal speed to be reached that motion starts
		public float maxSpeedForRest = 1f;						// The maximal speed of a motion to be reached that rest is assumed
		public bool playWhenAtRest;								// Whether to play when motion stops or starts
		public bool detectLocalRotationOnly;					// If checked, rotation of the object is calculated relative to its parent
		
		/* Method definitions */
		protected override void onEnable () 
		{
			InvokeRepeating (checkMotion, updateInterval);	// check motions periodically in custom intervals (delta time is not appropriate for that)

		}
		
		protected override void onAwake () 
		{
			// Cached once, so updateInterval must be positive and later changes are not picked up.
			_inverseUpdateInterval = 1.0f / updateInterval;
			_lastStartTime = Time.time - minTimeBetweenPlays;
			_trans = this.transform;							// The object's reference
			
			// The reference rotation must be taken in the same space that checkMotion samples.
			if (detectLocalRotationOnly)
			{
				_rot = _trans.localRotation;					// if only the local rotation is calculated, use the object's rotation relative to its parent
			} 
			else 
			{
				_rot = _trans.rotation;
			}
			_speed = new Smoother.Value<float> (0);
		}
				
		private void checkMotion ()
		{
			Quaternion newRot;									// The new rotation of the object
				
			if (detectLocalRotationOnly)
			{
				newRot = _trans.localRotation;
			} 
			else 
			{
				newRot = _trans.rotation;
			}
				
			// Angle between samples. With a 0.1 s interval, 2 degrees gives 20 degrees/s, above
			// the default 5, so motion starts.
			float newSpeed = Quaternion.Angle (newRot, _rot);		// The traveled distance in degree in the last frame
			float smoothedSpeed = Smoother.exponential (ref _speed, newSpeed * _inverseUpdateInterval, 0.5f);  // Smoothed speed based on the values in the last frames
			_rot = newRot;
				
			if (_moving)										// If it is currently moving...
			{
				// Setting maxSpeedForRest to -1 means rest is never detected once rotating.
				if (maxSpeedForRest >= 0 && smoothedSpeed < maxSpeedForRest) 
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
				// The cooldown limits only starts of rotation.
				if (minSpeedForMotion >= 0 && smoothedSpeed > minSpeedForMotion && Time.time > _lastStartTime + minTimeBetweenPlays) 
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
