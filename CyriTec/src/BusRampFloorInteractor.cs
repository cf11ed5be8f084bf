/*
 * Turns the ramp toggle into a driver animation sequence. interact gives the driver an
 * input-sequence behavior built at awake, and the inherited ramp toggle runs only when that
 * sequence reports it is done. The camera and driver target transforms must be set through the
 * setters before the sequence reads their positions.
 */
using UnityEngine;

public class BusRampFloorInteractor : BusRampInteractor, IInputSequenceInteractor
{
	private Transform _sequenceCamTarget;
	private Transform _driverTarget;
	private InteractorInputSequence _inputSequence;

	public Transform getTransform()
	{
		return transform;
	}

	public void setDriverTarget(Transform trans)
	{
		_driverTarget = trans;
	}

	public void setCamTarget(Transform trans)
	{
		_sequenceCamTarget = trans;
	}

	public Vector3 getCamPos()
	{
		return _sequenceCamTarget.position;
	}

	public Vector3 getDriverTargetPos()
	{
		return _driverTarget.position;
	}

	public Vector3 getDriverTargetDir()
	{
		return _driverTarget.forward;
	}

	protected override void onAwake()
	{
		base.onAwake();

		_inputSequence = new InteractorInputSequence(this, DriverMecanimController.TriggerManualRamp);
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
			return false;

		interactor.addBehavior(_inputSequence);

		return true;
	}

	public void onAnimationStart(Puppet interactor)
	{}

	public void onSequenceDone(Puppet interactor)
	{
		// Calls the BusRampInteractor toggle directly, bypassing this class's override, which
		// would start another sequence.
		base.interact(interactor);
	}
}
