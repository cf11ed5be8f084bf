/*
 * Moves a driver into or out of a vehicle; the action text reads as enter or exit depending on
 * whether the driver is driving. On boarding, the driver's position is stored relative to the
 * vehicle. On leaving, that point moves with the vehicle and is used as the exit spot, unless a
 * driverExitPoint is assigned.
 */
using UnityEngine;

public class EnterVehicleInteractor : Interactible
{
	[Header("If left empty, vehicle is searched in parents.")]
	public Vehicle targetVehicle;

	public Transform driverExitPoint;

	/// <summary>
	/// Local-space offset, so the exit point follows the vehicle after it has moved; it stays zero,
	/// the vehicle origin, until a driver boards through this instance.
	/// </summary>
	private Vector3 _lastDriverEnterPosRel;

	private readonly GARRETRALocaKey _enterActionLocaKey = BUSLocaKeys.action_enterCockpit;
	private readonly GARRETRALocaKey _exitActionLocaKey = BUSLocaKeys.action_exitCockpit;

	public override string getActionString(Puppet pup)
	{
		Driver driver = pup as Driver;
		if (driver != null)
		{
			return Language.Get(!driver.isDriving()
				? _enterActionLocaKey
				: _exitActionLocaKey);
		}
		return string.Empty;
	}

	public override string getHotkeyAction()
	{
		return "Exit Vehicle";
	}

	public override int getPriority()
	{
		return (int) Priority.EnterVehicle;
	}

	protected override void onStart()
	{
		base.onStart();

		if (targetVehicle == null)
		{
			targetVehicle = GetComponentInParent<Vehicle>();
		}
	}

	public override bool isValidFor(Puppet pup)
	{
		if (targetVehicle == null)
		{
			return false;
		}
		Driver driver = pup as Driver;
		if (driver == null || driver.inCashierMode() || driver.hasBehavior<VehicleMirrorInputBehavior>())
		{
			return false;
		}
		if (driver.isDriving() && targetVehicle.getDriver() != driver)
		{
			return false;
		}
		// Boarding needs an empty vehicle and the player inside some first-person camera volume.
		if (!driver.isDriving() &&
			(targetVehicle.hasDriver() || !FirstPersonCamVolume.isPlayerInAnyVolume()))
		{
			return false;
		}
		// A driver can always leave, but boarding needs the vehicle nearly stopped: speed at most
		// 0.1, since 0.1² = 0.01.
		return driver.isDriving() || targetVehicle.getVelocity().sqrMagnitude <= 0.01f;
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}

		Driver driver = interactor as Driver;
		if (driver.isDriving())
		{
			Vector3 exitPoint = driverExitPoint
				? driverExitPoint.position
				: targetVehicle.transform.TransformPoint(_lastDriverEnterPosRel);
			Vector3 exitDir = driverExitPoint
				? driverExitPoint.forward
				: driver.getForwardDirection();
			driver.unboardVehicle(exitPoint, exitDir, false);
		}
		else
		{
			_lastDriverEnterPosRel = targetVehicle.transform.InverseTransformPoint(driver.getPosition());
			driver.boardVehicle(targetVehicle, driver.getDrivingBehavior());
		}
		return true;
	}
}
