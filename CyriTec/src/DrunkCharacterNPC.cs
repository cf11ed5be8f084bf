/*
 * Extends the NPC with a drunk passenger's ticket exchange at the bus. requestTicket must come
 * first: it stores the bus, attaches an interactor that calls reject when used, and queues a
 * request line whose dialogs are kept. From then on gotValidTicket or reject closes the exchange,
 * both sending a message with the bus and this NPC and both removing the interactor.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrunkCharacterNPC : CharacterNPC
{
    private static readonly List<GARRETRALocaKey> TicketRequest = new List<GARRETRALocaKey>()
    {
        BUSLocaKeys.vo_pax_drunk_requestA, BUSLocaKeys.vo_pax_drunk_requestB, BUSLocaKeys.vo_pax_drunk_requestC,
        BUSLocaKeys.vo_pax_drunk_requestD, BUSLocaKeys.vo_pax_drunk_requestE
    };

    private static readonly List<GARRETRALocaKey> WhenRejected = new List<GARRETRALocaKey>()
    {
        BUSLocaKeys.vo_pax_drunk_deniedA, BUSLocaKeys.vo_pax_drunk_deniedB, BUSLocaKeys.vo_pax_drunk_deniedC,
        BUSLocaKeys.vo_pax_drunk_deniedD, BUSLocaKeys.vo_pax_drunk_deniedE
    };

    [SerializeField]
    private PassengerInteractor drunkPassengerInteractorPrefab;

    private SmartBus _bus;
    private PassengerInteractor _interactor;

    private List<VoiceOverSystem.DialogInfo> _dialogs;

    public void requestTicket(SmartBus bus)
    {
        _bus = bus;

        if (drunkPassengerInteractorPrefab)
        {
            // The interactor is only created when a prefab is assigned; without it the request
            // line still plays but reject can only be called directly.
            _interactor = Object.Instantiate(drunkPassengerInteractorPrefab, Vector.Zero, Vector.IdentityQuat) as PassengerInteractor;
            if (_interactor != null)
            {
                _interactor.transform.SetParent(transform, false);
                _interactor.setActionString(BUSLocaKeys.action_rejectDrunk);
                _interactor.registerOnInteract(reject);
            }
        }

        // The returned dialogs are kept so reject can abort the request line before playing the
        // rejection.
        _dialogs = VoiceOverSystem.instance(this).enqueue(gameObject, HelperFunctions.getRandom(TicketRequest));
    }

    public void gotValidTicket()
    {
        // Needs requestTicket to have run first, since _bus is used here.
        Messenger<GameObject>.Invoke(MsgEvent.onGaveTicketToDrunk, _bus.gameObject, gameObject);
        removeInteracor();
    }

    public void reject(GameObject go, Puppet pax)
    {
        if (_dialogs != null)
        {
            foreach (var dialog in _dialogs)
            {
                dialog.abort();
            }
        }

        VoiceOverSystem.instance(this).enqueue(gameObject, HelperFunctions.getRandom(WhenRejected));
        Messenger<GameObject>.Invoke(MsgEvent.onRejectedDrunk, _bus.gameObject, gameObject);
        // The cashier behaviour is removed before the NPC is forced out of the bus.
        removeBehaviors(typeof(BusPassengerCashierAI));

        _bus.forcePassengerToGetOut(this);

        // If this NPC was the one at the cashier, the cashier and its passenger slot are cleared
        // so the next passenger can be served.
        if (_bus.getCashierPassenger() == this)
        {
            _bus.getCashier().reset();
            _bus.resetCashierPassenger();
        }

        removeInteracor();
    }

    private void removeInteracor()
    {
        // Unregisters the callback before destroying and clears the field, so a second call does
        // nothing.
        if (_interactor)
        {
            _interactor.unregisterOnInteract(reject);
            Destroy(_interactor);
            _interactor = null;
        }
    }
}
