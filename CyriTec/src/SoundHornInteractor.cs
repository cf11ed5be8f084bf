/// <summary>
/// Sounds the horn of the Vehicle found among this object's parents when a driver who is driving,
/// and not in cashier mode, interacts.
/// </summary>
public class SoundHornInteractor : Interactible
{
	private Vehicle _targetVehicle;

	protected override void onStart()
	{
		base.onStart();
		_targetVehicle = GetComponentInParent<Vehicle>();
	}

	public override string getActionString(Puppet pup)
	{
		return BUSLocaKeys.action_soundHorn.localized;
	}

	public override string getHotkeyAction()
	{
		return "Sound Horn";
	}

	public override int getPriority()
	{
		return (int) Priority.SoundHorn;
	}

	public override bool isValidFor(Puppet pup)
	{
		Driver driver = pup as Driver;
		// Any driver who is driving qualifies; the vehicle being driven is not compared with the
		// parent vehicle.
		if (driver == null || !driver.isDriving() || driver.inCashierMode())
		{
			return false;
		}
		return true;
	}

	public override bool interact(Puppet interactor)
	{
		// Unlike most interactors here, interact does not call isValidFor; it only needs a parent
		// vehicle.
		if (_targetVehicle)
		{
			_targetVehicle.soundHorn();
			return true;
		}
		return false;
	}

}
