using UnityEngine;

public abstract class Behavior
{
    public static class Priority
    {
        public const int BaseInputSequence = 1010;
        public const int CashierInputBehavior = 1010;
        public const int VehicleMirrorInputBehavior = 1010;
        public const int DriverInputBehavior = 1000;
        public const int VehicleInputBehavior = 1000;

        public const int BusPassengerCashierAI = 15;
        public const int PassengerTroubleMakerAI = 15;
        public const int PassengerDoorBlockAI = 15;
        public const int BusPassengerAI = 10;
        public const int CrosswalkPassengerAI = 0;
        public const int PassengerLateRunningAI = -10;
        public const int BusstopPassengerAI = -15;
        public const int PassengerArguingAI = -50;
        public const int NPCDialogueAI = -500;
        public const int PassengerIdleAI = -1000;

        public const int CrosswalkVehicleAI = 20;
        public const int VehicleJamAI = 20;
        public const int EmergencyVehicleAI = 10;
        public const int VehicleEmergencyAvoidAI = 10;
        public const int VehicleIntersectionAI = 0;
        public const int VehicleBlockingStopAI = -20;
        public const int VehicleIdleAI = -1000;
    }

    private int _priority;

    public Behavior(int priority)
    {
        _priority = priority;
    }

    public int getPriority()
    {
        return _priority;
    }

    public virtual bool isInputBehavior()
    {
        return false;
    }

    public virtual bool allowMultipleInstancesOnPuppet()
    {
        return false;
    }

    public virtual void addedToPuppet(Puppet pup)
    {
    }

    public virtual void removedFromPuppet(Puppet pup)
    {
    }

    public virtual bool executeOn(Puppet p, float dt)
    {
        return true;
    }

#if DEVELOPMENT_BUILD || UNITY_EDITOR
    /// <summary>
    /// Can be overwritten for debuginformation that should be shown in the character monitor
    /// </summary>
    public virtual void drawMonitorInfo(Puppet p)
    {
        Debug.Log("Behavior.drawMonitorInfo should not be called from a build.");
    }
    #endif
}
