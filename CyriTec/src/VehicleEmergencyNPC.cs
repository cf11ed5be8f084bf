/*
 * Emergency NPC vehicle that flags when traffic on its lane lies ahead or just behind, and adds
 * its own avoid behavior to every nearby NPC while that NPC stays nearby.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleEmergencyNPC : VehicleNPC
{
    private VehicleEmergencyAvoidAI _avoidAi;
    private bool _overtakeInLane;

    public bool shouldOvertakeInLane()
    {
        return _overtakeInLane;
    }

    protected override void onAwake()
    {
        base.onAwake();
        _avoidAi = new VehicleEmergencyAvoidAI(this);
        _overtakeInLane = false;
    }

    protected override void onFullSensorUpdatePerformed()
    {
        base.onFullSensorUpdatePerformed();
        _overtakeInLane = false;
        foreach(KeyValuePair<Vehicle, VehicleNearbyData> entry in _vehiclesNearBy)
        {
            if(entry.Key == null)
            {
                continue;
            }

            // Any same-direction vehicle on this lane qualifies while its forward distance plus
            // its length exceeds -15. Example: distance -20 with length 10 gives -10, which
            // qualifies.
            if(entry.Value.isAheadOrCloseBehindOnMyLane && entry.Value.fwdDist + entry.Key.getTotalLength() > -15 && HelperFunctions.dot(entry.Key.getForwardDirection(), getForwardDirection()) > 0)
            {
                _overtakeInLane = true;
                break;
            }
        }
    }

    protected override void onNearbyVehicleAdded(Vehicle veh)
    {
        base.onNearbyVehicleAdded(veh);
        VehicleNPC npc = veh as VehicleNPC;
        if(npc != null)
        {
            npc.addBehavior(_avoidAi);
        }
    }

    /// <summary>
    /// The behavior is removed before the base removal runs, the reverse of the order used when
    /// adding.
    /// </summary>
    protected override void onNearbyVehicleRemoved(Vehicle veh)
    {
        VehicleNPC npc = veh as VehicleNPC;
        if (npc != null)
        {
            npc.removeBehavior(_avoidAi);
        }

        base.onNearbyVehicleRemoved(veh);
    }
}
