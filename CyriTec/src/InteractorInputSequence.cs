/*
 * Walks a Driver puppet to a point supplied by an interactor, turns it to face the interactor's
 * target direction, then plays an animation. It removes itself once the time returned for that
 * animation has run out. While the sequence is attached, the camera mode is forced to third person
 * and the previous mode is put back when it is removed. The camera sits at the interactor's camera
 * position and looks toward the interactor's transform. Both animation start and completion notify
 * the interactor before the base class hooks run.
 */
using UnityEngine;

public class InteractorInputSequence : BaseInputSequence
{
	// fallback: sequences running longer than this are aborted
	const float _maxSequenceDuration = 7f;

	IInputSequenceInteractor _interactor;
	Transform _trans;

	Driver _driver;
	CustomSettings.Settings.CameraMode _oroginalCamMode;
	bool _animationTriggered;
	float _waitForAnimation;
	DriverMecanimController _anim;
	CharMecanimController.AnimationTrigger _animation;

	public InteractorInputSequence(IInputSequenceInteractor interactor, CharMecanimController.AnimationTrigger animation)
		: base(1010)
	{
		_interactor = interactor;
		_trans = _interactor.getTransform();
		_animation = animation;
	}

	protected override Vector3 getDesiredCamPos()
	{
		return _interactor.getCamPos();
	}

	protected override Vector3 getDesiredCamDir()
	{
		return (_trans.position - _interactor.getCamPos()).normalized;
	}

	public override void addedToPuppet(Puppet pup)
	{
		Driver drv = pup as Driver;
		if (drv == null)
			return;
		// A second Driver is rejected with an error while one is still attached, and non-Driver
		// puppets are skipped silently.
		if (_driver != null)
		{
			Debug.LogError("A InteractorInputSequence may only be added to one puppet at a time!");
			return;
		}
		_driver = drv;
		// Saved before the override so removedFromPuppet can restore the player's chosen mode.
		_oroginalCamMode = CustomSettings.data.cameraMode;
		CustomSettings.data.cameraMode = CustomSettings.Settings.CameraMode.ThirdPerson;
		_animationTriggered = false;
		_anim = pup.GetComponent<DriverMecanimController>();
		base.addedToPuppet(drv);
	}
	public override void removedFromPuppet(Puppet pup)
	{
		CustomSettings.data.cameraMode = _oroginalCamMode;
		_driver = null;
		base.removedFromPuppet(pup);
	}
	public override bool executeBehavior(Puppet pup, float dt)
	{
		Driver driver = pup as Driver;
		if (driver == null)
			return false;

		// A timed-out sequence is removed without calling onSequenceDone, so the interactor only
		// hears completion after the animation finishes.
		if (Time.time > _startTime + _maxSequenceDuration)
		{
			pup.removeBehavior(this);
			return false;
		}

		driver.hideMesh(false);
		driver.setSitting(false);
		driver.setStrafeInput(0f);
		if (_animationTriggered)
		{
			// For example, if triggerAnimation returned 2, the sequence ends on the first frame
			// after at least 2 seconds of accumulated dt.
			_waitForAnimation -= dt;
			if (_waitForAnimation <= 0f)
			{
				onSequenceDone(pup);
				pup.removeBehavior(this);
				return false;
			}
		}
		else
		{
			Vector3 dist = _interactor.getDriverTargetPos() - driver.getPosition();
			// Only the horizontal distance counts toward the 0.1 arrival threshold.
			dist.y = 0f;
			float distanceToTarget = dist.magnitude;
			if (distanceToTarget > 0.1f)
			{
				// Dividing by a distance above 0.1 gives a unit direction, so there is never a
				// division by zero.
				driver.setForwardDirection(dist / distanceToTarget);
				driver.setForwardInput(1f);
			}
			else
			{
				driver.setForwardDirection(_interactor.getDriverTargetDir());
				driver.setForwardInput(0f);
				// Snaps the driver exactly onto the target so the animation starts from the
				// intended spot.
				driver.setPosition(_interactor.getDriverTargetPos());
				_waitForAnimation = _anim.triggerAnimation(_animation);
				onAnimationStart(pup);
				_animationTriggered = true;
			}
		}

		return true;
	}

	// functions for wether driver has entered the seat succesfully
	protected override void onAnimationStart(Puppet pup)
	{
		_interactor.onAnimationStart(pup);
		base.onAnimationStart(pup);
	}
	protected override void onSequenceDone(Puppet pup)
	{
		_interactor.onSequenceDone(pup);
		base.onSequenceDone(pup);
	}
}
