/*
 * Chooses a passenger's look-at target from its first behaviour and then defers to the base
 * controller. A passenger waiting at a stop watches a bus moving in either direction from up to 40
 * m and 70 degrees, a passenger at the cashier always looks at the driver, a seated passenger
 * looks nowhere, and any other NPC uses the player or bus rule of the base class.
 */
using UnityEngine;

public class HeadIKControllerNPC : HeadIKController
{
    [SerializeField]
    protected float lookAtBusFromBusstopDistance = 40f;

    [SerializeField]
    protected float lookAtBusFromBusstopAngle = 70f;

    private CharacterNPC _charNPC;

    protected override void onAwake()
    {
        base.onAwake();

        _charNPC = GetComponent<CharacterNPC>();
    }

    protected override void updateLookAtTarget( out float targetWeight, out Vector3 pos )
    {
        targetWeight = 0f;

        pos = Registry.player.getPosition();
        Bus driverBus = Registry.player.getDrivenVehicle() as Bus;
        Behavior b = _charNPC == null ? null : _charNPC.getFirstBehavior();
        // The absolute speed means a reversing bus also counts, unlike the base class, which only
        // reacts to forward speed.
        if (b is BusstopPassengerAI && driverBus != null && HelperFunctions.abs(driverBus.getForwardSpeed()) > 0.5f)
        {
            pos = driverBus.getPosition();
            pos += Vector3.up * 1.7f;
            setAsTargetIfValid(pos, out targetWeight, lookAtBusFromBusstopDistance, lookAtBusFromBusstopAngle);
        }
        else if (b is BusPassengerCashierAI && driverBus != null)
        {
            pos = Registry.player.getPosition();
            // Looks 1 m above the player and half a metre back along the bus's forward axis, at
            // full weight and with no distance or angle check.
            pos += Vector3.up * 1f - driverBus.transform.forward * 0.5f;
            targetWeight = 1f;
        }
        else if( b is BusPassengerAI )
        {
            // don't pay attention to bus behind, window facing passengers is handled by passenger sitting AI center 
        targetWeight = 0f;
        }
        else
        {
            base.updateLookAtTarget(out targetWeight, out pos);
        }
    }
}
