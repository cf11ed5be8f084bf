/*
 * Wheelchair passenger that asks one bus at a time for a ramp. A request plays a random spoken
 * line, notifies the bus, and listens for this NPC boarding or leaving that bus and for the bus's
 * last halted stop aborting. Its own boarding event gives a positive reaction and announces the
 * passenger as handled; an abort gives a negative reaction and announces it as abandoned. Each
 * outcome, a request for a different bus and destruction all go through unregisterCallbacks, so
 * listeners for at most one bus and one stop are held.
 */
using UnityEngine;
using System.Collections.Generic;

public class WheelChairNPC : CharacterNPC
{
    private static readonly List<GARRETRALocaKey> RampRequestGetOn = new List<GARRETRALocaKey>{BUSLocaKeys.vo_pax_rampRequest_inA, BUSLocaKeys.vo_pax_rampRequest_inB,
                                                BUSLocaKeys.vo_pax_rampRequest_inC, BUSLocaKeys.vo_pax_rampRequest_inD, BUSLocaKeys.vo_pax_rampRequest_inE, BUSLocaKeys.vo_pax_rampRequest_inF};
    private static readonly List<GARRETRALocaKey> RampRequestGetOff = new List<GARRETRALocaKey>{BUSLocaKeys.vo_pax_rampRequest_outA, BUSLocaKeys.vo_pax_rampRequest_outB,
                                                BUSLocaKeys.vo_pax_rampRequest_outC, BUSLocaKeys.vo_pax_rampRequest_outD, BUSLocaKeys.vo_pax_rampRequest_outE};

    protected override void resetAvoidancePriority()
    {
        _agent.avoidancePriority = Random.Range(wheelchairAvoidPriority.first, wheelchairAvoidPriority.second);
    }

    private SmartBus _registeredOnBus;
    private SmartBusstop _registeredOnStop;
    protected override void onDestroy()
    {
        base.onDestroy();
        unregisterCallbacks();
    }

    //Request a ramp from one bus.
    public void requestRamp(SmartBus bus, bool getOff = false)
    {
        // Repeated requests for the same bus do nothing, so the line and the ramp request happen
        // once per bus.
        if(_registeredOnBus != bus)
        {
            unregisterCallbacks();
            _registeredOnBus = bus;
            GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(this.gameObject, getOff ? RampRequestGetOff.getRandom() : RampRequestGetOn.getRandom());
            bus.getBus().passengerRequestsRamp();
            // Only boarding or unboarding is subscribed, chosen by getOff; unregisterCallbacks
            // removes both, so the choice need not be stored.
            Messenger<GameObject>.AddListener<MsgEvent>(getOff ? MsgEvent.onPassengerBusUnboarding : MsgEvent.onPassengerBusBoarding, _registeredOnBus.getBus().gameObject, onSuccess);
            _registeredOnStop = _registeredOnBus.getLastHaltedBusstop();
            // If the bus has no last halted stop, no abort listener is added and only success can
            // end the request.
            if(_registeredOnStop != null)
                Messenger<GameObject>.AddListener<MsgEvent>(MsgEvent.onBusstopHandlingAborted, _registeredOnStop.gameObject, onAbort);
        }
    }

    private void onSuccess(GameObject pax)
    {
        // Ignores events that arrive after the request was cleared.
        if(!_registeredOnBus)
            return; 
        // The event is raised for every passenger of that bus, so only this NPC's own boarding
        // counts.
        if(pax != this.gameObject)
            return;

        triggerPositiveReaction();
        Messenger<GameObject>.Invoke<MsgEvent>(MsgEvent.onWheelChairHandled, this.gameObject, pax);

        unregisterCallbacks();
    }

    private void onAbort(GameObject pax)
    {
        // Any abort at the registered stop ends the request, whichever object the event names.
        if(!_registeredOnBus)
            return;

        triggerNegativeReaction();
        Messenger<GameObject>.Invoke<MsgEvent>(MsgEvent.onWheelChairAbandoned, this.gameObject, pax);

        unregisterCallbacks();
    }

    private void unregisterCallbacks()
    {
        if(_registeredOnBus != null)
        {
            // Both events are removed because requestRamp may have subscribed to either one.
            Messenger<GameObject>.RemoveListener<MsgEvent>(MsgEvent.onPassengerBusBoarding, _registeredOnBus.getBus().gameObject, onSuccess);
            Messenger<GameObject>.RemoveListener<MsgEvent>(MsgEvent.onPassengerBusUnboarding, _registeredOnBus.getBus().gameObject, onSuccess);
            _registeredOnBus = null;
        }
        if(_registeredOnStop != null)
        {
            Messenger<GameObject>.RemoveListener<MsgEvent>(MsgEvent.onBusstopHandlingAborted, _registeredOnStop.gameObject, onAbort);
            _registeredOnStop = null;
        }
    }
}
