/*
 * Holiday event that only supplies its dialog texts and always reports a successful activation; it
 * also holds public factors for passengers at stops and for cashier requests.
 */
using UnityEngine;

public class SpecialEventHoliday : SpecialEventBase, GARRETRAFriendSingleton<UISoundController>.Friend
{
    public float minAvgPassengersAtStopFactor = 3f;
    //try to spawn more cashier requests
    public float cashierProbabilityOverride = 0.9f;
    public float cashierRequestsCountFactor = 2f;

    public override GARRETRALocaKey getDialogTitle() {
        return BUSLocaKeys.specialEvent_Holiday;
    }

    public override GARRETRALocaKey getDialogText() {
        return BUSLocaKeys.specialEvent_HolidayText;
    }

    public override bool activate(AIDirector aiDirector) {
        // Nothing to set up here, so activation always succeeds.
        return true;
    }
}
