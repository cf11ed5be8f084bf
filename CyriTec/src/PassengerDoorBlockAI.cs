/*
 * Keeps a chosen passenger standing in a bus doorway until the player interacts with them.
 * addPuppet stores per-puppet Data, spawns a pooled interactor parented to the puppet and attaches
 * this behavior. A valid interaction plays a random reaction line and clears blockingDoor, after
 * which executeOn removes the behavior and broadcasts onDealtWithDoorBlocker. Removal returns the
 * interactor to the pool. One instance serves several puppets through _data.
 */
using System.Collections.Generic;
using UnityEngine;

public class PassengerDoorBlockAI : Behavior
{
	private class Data : GARRETRAFriendSingleton<VoiceOverSystem>.Friend
	{
		public Puppet pup;

		public SmartBus bus;

		public PassengerInteractor interactor;

		public bool blockingDoor = true;

		public void onInteract(GameObject gameObject, Puppet puppet)
		{
			if (interactor.isValidFor(puppet))
			{
				GARRETRAFriendSingleton<VoiceOverSystem>.instance<PassengerDoorBlockAI.Data>(this).enqueue(pup.gameObject, HelperFunctions.getRandom(PassengerDoorBlockAI.reactionLocas));
				blockingDoor = false;
			}
		}
	}

	private PassengerInteractor _interactorPrefab;

	private Dictionary<Puppet, Data> _data = new Dictionary<Puppet, Data>(1);

	private static readonly List<GARRETRALocaKey> reactionLocas = new List<GARRETRALocaKey>
	{
		BUSLocaKeys.vo_pax_blockingDoorA,
		BUSLocaKeys.vo_pax_blockingDoorB,
		BUSLocaKeys.vo_pax_blockingDoorC,
		BUSLocaKeys.vo_pax_blockingDoorD,
		BUSLocaKeys.vo_pax_blockingDoorE,
		BUSLocaKeys.vo_pax_blockingDoorF,
		BUSLocaKeys.vo_pax_blockingDoorG
	};

	public PassengerDoorBlockAI(PassengerInteractor interactorPrefab)
		: base(15)
	{
		_interactorPrefab = interactorPrefab;
		if (_interactorPrefab == null)
		{
			Debug.LogError("No PassengerInteractor provided for PassengerDoorBlockAI!");
		}
	}

	public void addPuppet(Puppet pup, SmartBus bus)
	{
		Data data = new Data
		{
			pup = pup,
			bus = bus
		};
		// The entry is stored before pup.addBehavior so addedToPuppet finds it. If instantiation
		// fails, the behavior is never attached.
		_data[pup] = data;
		GameObject gameObject = ObjectPoolController.Instantiate(_interactorPrefab.gameObject, Vector.Zero, Vector.IdentityQuat);
		if (gameObject == null)
		{
			Debug.LogError("Failed to instantiate passenger interactor!", pup.gameObject);
			return;
		}
		data.interactor = gameObject.GetComponent<PassengerInteractor>();
		data.interactor.registerOnInteract(data.onInteract);
		data.interactor.transform.SetParent(pup.transform, worldPositionStays: false);
		pup.addBehavior(this);
	}

	public override void addedToPuppet(Puppet pup)
	{
		base.addedToPuppet(pup);
		if (!_data.ContainsKey(pup))
		{
			Debug.LogError("PassengerDoorBlockAI should only be added to puppets using the Behavior's addPuppet method!");
		}
	}

	public override void removedFromPuppet(Puppet pup)
	{
		if (_data.TryGetValue(pup, out var value) && (bool)value.interactor)
		{
			value.interactor.unregisterOnInteract(value.onInteract);
			ObjectPoolController.Destroy(value.interactor.gameObject);
		}
		base.removedFromPuppet(pup);
	}

	public override bool executeOn(Puppet p, float dt)
	{
		if (!(p is CharacterNPC characterNPC))
		{
			return false;
		}
		if (_data.TryGetValue(p, out var value) && value != null)
		{
			// Holds the passenger still each step; parenting to the bus transform keeps them
			// riding with the bus.
			characterNPC.tempDenyDoingNothing();
			characterNPC.setForwardInput(0f);
			if (!value.blockingDoor)
			{
				p.removeBehavior(this);
				Messenger<GameObject>.InvokeAnonymously(MsgEvent.onDealtWithDoorBlocker, p.gameObject);
				return false;
			}
			p.parentTo(value.bus.transform);
		}
		return true;
	}
}
