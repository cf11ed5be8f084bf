/*
 * Lets the driver drink from a coffee cup once per drive session by running an input sequence that
 * plays the drink animation. When the animation starts, a coroutine waits, attaches the cup handle
 * to the driver's right hand for a set time, then detaches it and restores its saved pose. A
 * separate timed call hides the full-coffee mesh halfway through that window. The _triggered flag
 * blocks repeat drinks until OnDriveSessionStart clears it, refills the cup and shows the interact
 * hint beacon again.
 */
using System.Collections;
using UnityEngine;

public class DrinkCoffeeInteractor : InputSequenceInteractor
{
	[Tooltip("This transform is parented to the driver's hand.")]
	[SerializeField]
	private Transform cupHandle;
	[SerializeField]
	[Tooltip("This gameObject is deactivated when the cup is empty.")]
	private GameObject fullCoffeeLevel;

	[Tooltip("The delay between the start of the animation and the point when the cup should be parented to the driver's hand.")]
	[SerializeField]
	private float animationStartToParentingDelay = 1f;
	[Tooltip("The cup stays parented for this amount of time")]
	[SerializeField]
	private float parentedDuration = 1f;

	/// <summary>
	/// Set by a successful interact and cleared only in OnDriveSessionStart; while it is set,
	/// isValidFor rejects every puppet.
	/// </summary>
	private bool _triggered;
	private VirtualParenting _virtualParenting;
	/// <summary>
	/// -1 means no beacon is held; interact resets it to -1 after removing the beacon.
	/// </summary>
	private int _beaconID = -1;
	private Vector3 _initialPos = Vector3.zero;
	private Quaternion _initialRot = Quaternion.identity;

	public override string getActionString(Puppet pup)
	{
		return BUSLocaKeys.action_drinkCoffee.localized;
	}

	public override string getHotkeyAction()
	{
		return string.Empty;
	}

	public override int getPriority()
	{
		return (int) Priority.DrinkCoffee;
	}

	private void OnDriveSessionStart()
	{
		_triggered = false;
		if (fullCoffeeLevel)
			fullCoffeeLevel.SetActive(true);
		// Removes the previous beacon before a new one is shown, so repeated session starts keep
		// only one stored id.
		GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon(_beaconID);
		_beaconID = GARRETRASingleton<HintBeaconSystem>.inst.showBeacon(HintBeaconSystem.beacons.interact, getTargetTransform(), null, false, -1f, BUSLocaKeys.action_drinkCoffee, false, GARRETRASingleton<GameSessionManager>.inst.getIngameController());
	}

	protected override void onAwake()
	{
		base.onAwake();
		// Built here because the base interact hands _inputSequence to the puppet; the trigger
		// passed selects the drink animation.
		_inputSequence = new InteractorInputSequence(this, DriverMecanimController.TriggerDrinkCoffee);
		if (cupHandle)
			_virtualParenting = cupHandle.GetComponent<VirtualParenting>();
	}

	public override bool isValidFor(Puppet pup)
	{
		return !_triggered && pup is Driver;
	}

	public override bool interact(Puppet interactor)
	{
		bool interacted = base.interact(interactor);
		if (interacted)
		{
			_triggered = true;
			GARRETRASingleton<HintBeaconSystem>.inst.removeBeacon(_beaconID);
			_beaconID = -1;
		}
		return interacted;
	}

	public override void onAnimationStart(Puppet interactor)
	{
		base.onAnimationStart(interactor);
		StartCoroutine(performParenting(interactor));
		// Empties the cup midway through the parented window: with the defaults, 1 + 0.5 × 1 = 1.5
		// seconds after the animation starts.
		Invoke(makeCupEmpty, animationStartToParentingDelay + 0.5f * parentedDuration);
		Messenger<GameObject>.Invoke(SoundEvent.onDrinkingCoffee, gameObject, gameObject);
	}

	private IEnumerator performParenting(Puppet interactor)
	{
		yield return new WaitForSeconds(animationStartToParentingDelay);
		if (cupHandle)
		{
			// The pose is saved just before attaching, so the cup can go back to the same place
			// after it is detached.
			_initialRot = cupHandle.rotation;
			_initialPos = cupHandle.position;
			Driver driver = interactor as Driver;
			if (driver != null)
			{
				if (_virtualParenting == null)
					_virtualParenting = cupHandle.gameObject.AddComponent<VirtualParenting>();
				_virtualParenting.setAttachedTo(driver.getRightHand(), false, true);
			}
		}
		yield return new WaitForSeconds(parentedDuration);
		if (_virtualParenting)
			_virtualParenting.setAttachedTo(null, true, true);
		if (cupHandle)
		{
			cupHandle.position = _initialPos;
			cupHandle.rotation = _initialRot;
		}
	}

	private void makeCupEmpty()
	{
		if (fullCoffeeLevel)
			fullCoffeeLevel.SetActive(false);
	}

	public override void onSequenceDone(Puppet interactor)
	{
		base.onSequenceDone(interactor);
		Messenger<GameObject>.Invoke(MsgEvent.onCoffeeDrink, gameObject, interactor.gameObject);
	}
}
