/*
 * Input behavior for mirror view. While it is on a driving driver, it frees the cursor, picks
 * interactibles across the whole driven vehicle, and removes itself when the driver stops driving
 * or presses Confirm or Mirror View. Adding it widens the quick menu's interactible range to the
 * vehicle's total length, and removing it sets that override back to 0. Setters supply the vehicle
 * colliders, the mirror, the camera target and a fallback interactible.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleMirrorInputBehavior : InputBehavior
{
	private Puppet _puppet;
	private Transform _targetCamPos;
	private MeshRenderer _mirror;
	private Interactible _defaultInteractible;

	/// <summary>
	/// Filled by setTargetVehicle with every collider under the bus, then passed to interactible
	/// picking on each frame.
	/// </summary>
	private List<Collider> _allVehicleColliders = new List<Collider>();

	public VehicleMirrorInputBehavior() : base(1010) { }

	public void setTargetVehicle(Bus targetVehicle)
	{
		_allVehicleColliders.Clear();
		if (targetVehicle)
		{
			_allVehicleColliders.AddRange(
				targetVehicle.GetComponentsInChildren<Collider>());
		}
	}

	public void setTargetCameraPos(Transform target)
	{
		_targetCamPos = target;
	}

	public void setMirror(MeshRenderer m)
	{
		_mirror = m;
	}

	public Puppet getCurrPuppet()
	{
		return _puppet;
	}

	public void setDefaultInteractible(Interactible i)
	{
		_defaultInteractible = i;
	}

	public void onDestroy()
	{
		Driver driver = _puppet as Driver;
		if (driver != null)
		{
			_puppet.removeBehavior(this);
		}
	}

	public override void addedToPuppet(Puppet pup)
	{
		// Only one puppet is tracked; a second add logs an error and replaces the first.
		if (_puppet != null)
		{
			Debug.LogError(
				"This behavior is designed to be only added to ONE single puppet. Adding more may result in weird behavior! " +
				_puppet + " vs. " + pup);
		}
		_puppet = pup;

		Driver driver = _puppet as Driver;
		if (driver != null && driver.getDrivenVehicle())
		{
			GARRETRASingleton<QuickMenuController>.inst.setInteractiblesRangeOverride(
				driver.getDrivenVehicle().getTotalLength());
		}
	}

	public override void removedFromPuppet(Puppet pup)
	{
		Driver driver = _puppet as Driver;
		if (driver != null)
		{
			GARRETRASingleton<QuickMenuController>.inst.setInteractiblesRangeOverride(0.0f);
		}
		_puppet = null;
	}

	public override bool executeBehavior(Puppet pup, float dt)
	{
		Driver driver = pup as Driver;
		if (driver == null)
		{
			return false;
		}

		if (!driver.isDriving() || driver.getDrivenVehicle() == null
			|| InputSetup.GetButtonDown("Confirm")
			|| InputSetup.GetButtonDown("Mirror View"))
		{
			pup.removeBehavior(this);
			return false;
		}

		setFocusedInteractible(DefaultInputBehavior.interactiblePicking(GARRETRACamera.main,
			driver.getDrivenVehicle().getTotalLength(),
			pup, _allVehicleColliders));
		// When picking finds nothing and the quick menu is closed, the default interactible is
		// focused instead, so something stays focused.
		if (getFocusedInteractible() == null &&
			!GARRETRASingleton<QuickMenuController>.inst.isMenuShowing())
		{
			setFocusedInteractible(_defaultInteractible);
		}
		driver.hideMesh(false);

		return true;
	}

	public override void updateCameraFor(Puppet pup)
	{
		// The cursor is unlocked and shown on every camera update while this behavior is active.
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;

		if (_targetCamPos != null)
		{
			_cameraPosition = _mirror.transform.position;
			_cameraDirection = _mirror.transform.forward;
		}
		else
		{
			_cameraPosition = _puppet.getPosition();
			_cameraDirection = _puppet.getForwardDirection();
		}

		applyCameraTransition();
	}
}
