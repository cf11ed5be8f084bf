/*
 * Crosswalk passenger behavior whose only change is letting several instances sit on one puppet.
 */
using UnityEngine;

public class CrosswalkOnIntersectionPassengerAI : CrosswalkPassengerAI
{

    public CrosswalkOnIntersectionPassengerAI(SmartCrosswalk crossWalk) : base(crossWalk)
    {
    }

    public override bool allowMultipleInstancesOnPuppet()
    {
        return true;
    }

}
