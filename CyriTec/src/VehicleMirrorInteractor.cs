/*
 * Interaction on a vehicle mirror that toggles a mirror view for the driver of that vehicle. One
 * VehicleMirrorInputBehavior is set up with the vehicle, camera position, mirror and this
 * interactible. Mirror mode means that behavior currently has a puppet, and interact adds it to
 * the driver or removes it.
 */
using UnityEngine;

public class VehicleMirrorInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Bus targetVehicle;
	public Transform targetCameraPosition;
	private MeshRenderer _mirror;

	/// <summary>
	/// These keys are passed straight to Language.Get.
	/// </summary>
	public string actionLocaKeyEnter = "action_";
	public string actionLocaKeyExit = "action_";

	/// <summary>
	/// One behavior instance is shared by every interaction with this mirror.
	/// </summary>
	private VehicleMirrorInputBehavior _behavior = new VehicleMirrorInputBehavior();

	public override string getActionString(Puppet pup)
	{
		return (!isInMirrorMode()) ? Language.Get(actionLocaKeyEnter) : Language.Get(actionLocaKeyExit);
	}
	
	public override string getHotkeyAction()
	{
		return "Mirror View";
	}
	
	public override int getPriority()
	{
		return 8000;
	}

	public bool isInMirrorMode()
	{
		return _behavior.getCurrPuppet() != null;
	}
	
	protected override void onStart()
	{
		base.onStart();
		if (targetVehicle == null)
		{
			targetVehicle = GetComponentInParent<Bus>();
		}
		// GetComponentInParent also checks this object itself before its parents.
		_mirror = transform.GetComponentInParent<MeshRenderer>();
		_behavior.setTargetVehicle(targetVehicle);
		_behavior.setTargetCameraPos(targetCameraPosition);
		_behavior.setMirror(_mirror);
		_behavior.setDefaultInteractible(this);
		if (_mirror != null)
		{
			// Bounds extents are half sizes, so the trigger is a quarter of the mirror's width and
			// height. Example: a mirror 0.4 by 0.6 wide gives a scale of 0.1, 0.15, 0.05.
			Vector3 scale = new Vector3(_mirror.bounds.extents.x * 0.5f, _mirror.bounds.extents.y * 0.5f, 0.05f);
			transform.localScale = scale;
			transform.rotation = _mirror.transform.rotation;
			transform.position = _mirror.transform.position;
		}
	}
	
	protected override void onDestroy()
	{
		base.onDestroy();
		_behavior.onDestroy();
	}

	public override bool isValidFor(Puppet pup)
	{
		if (targetVehicle == null)
		{
			return false;
		}
		Driver driver = pup as Driver;
		if (driver == null)
		{
			return false;
		}
		// Only a driver driving this vehicle, and not in cashier mode, may use the mirror.
		if (driver.getDrivenVehicle() != targetVehicle)
		{
			return false;
		}
		if (driver.inCashierMode())
		{
			return false;
		}
		return true;
	}
	
	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}
		if (!isInMirrorMode())
		{
			interactor.addBehavior(_behavior);
		}
		else
		{
			// Removes the first VehicleMirrorInputBehavior found on the interactor and stops
			// there.
			for (int i = 0; i < interactor.getBehaviorCount(); i++)
			{
				VehicleMirrorInputBehavior behavior = interactor.getBehavior(i) as VehicleMirrorInputBehavior;
				if (behavior != null)
				{
					interactor.removeBehavior(behavior);
					break;
				}
			}
		}
		return true;
	}
}
