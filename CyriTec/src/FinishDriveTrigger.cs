using UnityEngine;

/// <summary>
/// Ensures that if the company behavior is valid for the player (appropriate for end of the drive), it actually enters it
/// </summary>
public class FinishDriveTrigger : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend
{
    [SerializeField]
    private TriggerDelegate _playerTrigger;

    protected override void onAwake()
    {
        _playerTrigger.registerOnTriggerEnter(triggerBy);
    }

    protected override void onDestroy()
    {
        _playerTrigger.unregisterOnTriggerEnter(triggerBy);
    }

    private void triggerBy(Collider coll)
    {
        // Only the player's own collider ends the drive.
        if(coll != null && coll.gameObject == Registry.player.gameObject)
            trigger();
    }

    public void trigger()
    {
        // Switches to company management only after the route is completed and outside the
        // tutorial.
        if (Registry.Session.routeCompleted && !Registry.Tutorial.doingTutorial)
        {
            if (Registry.Tutorial.doingTutorial)
                GARRETRAFriendSingleton<Company>.instance<FinishDriveTrigger>(this).resetTick();
            GARRETRASingleton<GameSessionManager>.inst.switchToCompanyManagement();
        }
    }
}
