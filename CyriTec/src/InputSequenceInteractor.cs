/*
 * Base for interactions that run as an input sequence: interact adds the subclass's _inputSequence
 * to the puppet as a behavior. The interface exposes the camera and driver target transforms, plus
 * hooks for animation start and sequence end.
 */
using UnityEngine;

public interface IInputSequenceInteractor {
	Transform getTransform();
	Vector3 getCamPos();
	Vector3 getDriverTargetPos();
	Vector3 getDriverTargetDir();
	void onAnimationStart(Puppet interactor);
	void onSequenceDone(Puppet interactor);
}

public abstract class InputSequenceInteractor : Interactible, IInputSequenceInteractor
{
	[SerializeField]
	private Transform sequenceCamTarget;
	[SerializeField]
	private Transform driverTarget;
	/// <summary>
	/// Subclasses must assign this before interact runs; DrinkCoffeeInteractor does so in onAwake.
	/// </summary>
	protected InteractorInputSequence _inputSequence;

	public Transform getTransform()
	{
		return transform;
	}

	public Vector3 getCamPos()
	{
		return sequenceCamTarget.position;
	}

	public Vector3 getDriverTargetPos()
	{
		return driverTarget.position;
	}

	public Vector3 getDriverTargetDir()
	{
		return driverTarget.forward;
	}

	public virtual void onAnimationStart(Puppet interactor)
	{
	}

	public virtual void onSequenceDone(Puppet interactor)
	{
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}
		interactor.addBehavior(_inputSequence);
		return true;
	}
}
