/*
 * Fires the shared static animation triggers on the animator and returns each trigger's duration
 * so callers can wait that long.
 */
using UnityEngine;

public class DriverMecanimController : CharMecanimController
{
    public static readonly AnimationTrigger TriggerManualRamp = new AnimationTrigger("TriggerManualRamp");
    public static readonly AnimationTrigger TriggerDrinkCoffee = new AnimationTrigger("TriggerDrinkCoffee");

    [SerializeField]
    private float _manualRampAnimationDuration = 2;

    [SerializeField]
    private float _drinkCoffeeAnimationDuration = 2;

    protected override void onAwake()
    {
        base.onAwake();
        // The triggers are static, so the durations set by the last instance to awake apply to
        // every user.
        TriggerManualRamp.duration = _manualRampAnimationDuration;
        TriggerDrinkCoffee.duration = _drinkCoffeeAnimationDuration;
    }

    public float triggerAnimation(AnimationTrigger trigger)
    {
        _anim.SetTrigger(trigger);
        return trigger.duration;
    }
}
