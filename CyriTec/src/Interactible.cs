/*
 * Base for everything the player can interact with: each instance joins a static registry on awake
 * and leaves it on destroy. Subclasses supply the action text, hotkey name, priority, validity
 * test and the interaction itself. The target transform is the first trigger collider among the
 * children that sits on an interactible layer, or else the object's own transform.
 * getInteractiblesInRadius filters the registry by validity for the player and by distance.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Interactible : GARRETRAMonoBehaviour
{
	public enum Priority
	{
		BusDoor = 1000,
		EnterVehicle = 2000,
		BusstopBrake = 3000,
		CashierModel = 4000,
		Ignition = 5000,
		OpenTablet = 6000,
		Kneeling = 7000,
		VehicleMirror = 8000,
		Passenger = 9000,
		CashierCoinButton = 10000,
		CruiseControl = 11000,
		Door = 12000,
		HandBrake = 13000,
		BusRamp = 14000,
		GearShift = 15000,
		LightToggle = 16000,
		TurnEngineOn = 17000,
		BusDoorJammed = 18000,
		SoundHorn = 19000,
		VehLightSwitch = 20000,
		WarningLight = 21000,
		BusDoorJamUnlocker = 22000,
		Wiper = 23000,
		BusRampFloor = 24000,
		DrinkCoffee = 25000,
		BusRadio = 26000,
		AirCondition = 27000,
	};

	/// <summary>
	/// Shared by all subclasses; the read-only view from getAllInteractibles reflects later
	/// additions and removals.
	/// </summary>
	private static List<Interactible> _allInteractibles =
		new List<Interactible>(256);

	public static IList<Interactible> getAllInteractibles()
	{
		return _allInteractibles.AsReadOnly();
	}

	private Transform _targetTransform;

	public abstract string getActionString(Puppet pup);
	public abstract string getHotkeyAction();
	public abstract int getPriority();
	public abstract bool isValidFor(Puppet pup);
	public abstract bool interact(Puppet interactor);

	public Transform getTargetTransform()
	{
		return _targetTransform;
	}

	protected override void onAwake()
	{
		base.onAwake();
		_allInteractibles.Add(this);
		_targetTransform = transform;
		Collider[] cols = transform.GetComponentsInChildren<Collider>();
		foreach (Collider col in cols)
		{
			if (col.isTrigger && LayersExtension.AddInteractibles(Layers.Start())
				    .contains(col.gameObject.layer))
			{
				_targetTransform = col.transform;
				break;
			}
		}
	}

	protected override void onDestroy()
	{
		base.onDestroy();
		_allInteractibles.Remove(this);
	}

	public static IList<Interactible> getInteractiblesInRadius(Vector3 position, float radius)
	{
		float radSqr = radius * radius;
		return _allInteractibles.FindAll(x =>
		{
			// Distance uses the object's own position, not the target transform, and the test is
			// strict: with radius 2, an object exactly 2 away is left out.
			return x.isValidFor(Registry.player) &&
			       (position - x.getPosition()).sqrMagnitude < radSqr;
		});
	}

	public Vector3 getPosition()
	{
		return transform.position;
	}
}
