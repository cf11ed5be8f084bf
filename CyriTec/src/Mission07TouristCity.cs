/*
 * Mission 07 sets three goals over all five districts: an active tourist route that reaches every
 * configured sight within duration and interval limits, a fast route across all districts, and a
 * configured share of stops connected. The mission end is deferred: onMissionEnd starts the end
 * voice-overs, and base.onMissionEnd runs from the callback only if the last dialog reports
 * HasPlayed. A flag stops repeated onMissionEnd calls from starting the dialogs again while they
 * play.
 */
using System.Collections.Generic;
using UnityEngine;

/* 1. tourist route
 * 2. route connecting all districts within the configured interval
 * 3. connect the configured share of the stops
 */
public class Mission07TouristCity : Mission
{
    const int _maxStopsOnFastRoute = 7;

    /// <summary>
    /// Set when the end dialogs start and cleared in the callback whether they played or were
    /// aborted, so a later onMissionEnd call can start them again.
    /// </summary>
    bool missionEndTriggered = false;

    readonly List<District> unlockedDistricts = new List<District>{
        District.Suburban, District.Residential, District.Modern, District.Industry, District.InnerCity
    };


    public Mission07TouristCity()
    {
        _goals = new List<Goal>
        {
            new Goal()
            {
                loca = BUSLocaKeys.mission_07_GoalA__,
                processor = touristRoute,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_07_GoalB__,
                processor = fastConnectAllDistricts,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_07_GoalC_,
                processor = connectMostBusStops,
            },
        };
    }


    public override GARRETRALocaKey getTitleLoca()
    {
        return BUSLocaKeys.mission_07_Title;
    }


    public override GARRETRALocaKey getDescriptionLoca()
    {
        return BUSLocaKeys.mission_07_Description;
    }


    public override GARRETRALocaKey getRewardLoca()
    {
        return BUSLocaKeys.mission_07_Reward;
    }


    public override string localizeGoal(GARRETRALocaKey goal)
    {
        if (goal == BUSLocaKeys.mission_07_GoalA__)
            return goal.localize(new object[] { Config.data.mission07AmaxIntervalMinutes, Config.data.mission07AmaxDurationMinutes });
        if (goal == BUSLocaKeys.mission_07_GoalB__)
            return goal.localize(new object[] { Config.data.mission07BmaxIntervalMinutes, Config.data.mission07AmaxDurationMinutes });
        if (goal == BUSLocaKeys.mission_07_GoalC_)
            return goal.localize(new object[] { Mathf.RoundToInt(100.0f * Config.data.mission07CminConnected) });
        return base.localizeGoal(goal);
    }


    public override void onMissionStart()
    {
        triggerDialogs(BUSLocaKeys.vo_mission_07_BriefStart0, BUSLocaKeys.vo_mission_07_BriefStart1);
    }


    public override void updateMissionStatus()
    {
        base.updateMissionStatus();
        getCompany().unlockDistrictUpTo(District.InnerCity);
    }


    protected override void onMissionEnd()
    {
        if (!missionEndTriggered)
        {
            var dlgs = triggerDialogs(BUSLocaKeys.vo_mission_07_BriefEnd0, BUSLocaKeys.vo_mission_07_BriefEnd1, BUSLocaKeys.vo_mission_07_BriefEnd2);
            // The callback is attached only to the last dialog returned.
            if (dlgs != null && dlgs.Count > 0 && dlgs.last() != null)
                dlgs.last().registerOnEnd(onEndDialogsDone);

            missionEndTriggered = true;
        }
    }


    void onEndDialogsDone(VoiceOverSystem.DialogInfo dlg)
    {
        if (dlg != null)
        {
            // The handler unregisters itself so the same dialog does not call it a second time.
            dlg.unregisterOnEnd(onEndDialogsDone);
            // An aborted sequence only logs a warning, so the mission stays unfinished until
            // onMissionEnd runs again.
            if (dlg.getState() == VoiceOverSystem.DialogInfo.State.HasPlayed)
                base.onMissionEnd();
            else
                Debug.LogWarning("Mission end dialogs were aborted!");
        }
        else
        {
            Debug.LogError("DialogInfo in Mission.onEndDialogsDone was null!");
        }

        missionEndTriggered = false;
    }


    /// <summary>
    /// The first route that passes every check meets the goal. A route passes if it is active,
    /// stays within the duration and interval limits, and contains at least one station of each
    /// configured sight.
    /// </summary>
    bool touristRoute()
    {
        //some active route that visits every sight
        foreach (var route in getCompanyData().busRoutes)
        {
            if (route == null || route.route == null)
                continue;

            if (!route.isActiveRoute())
                continue;

            // Config minutes are multiplied by 60 before comparing, so 20 minutes becomes 1200.
            // Routes whose interval is negative are skipped.
            if (route.duration > Config.data.mission07AmaxDurationMinutes * 60.0f || route.getRouteInterval() < 0 || route.getRouteInterval() > Config.data.mission07AmaxIntervalMinutes * 60.0f)
                continue;

            bool foundAll = true;
            foreach (var sight in Config.data.mission07AsightBusStops)
            {
                // Any one station of a sight is enough. If the sight list is empty, the first
                // active route within the limits passes.
                if (!route.route.containsAny(sight.stations))
                {
                    foundAll = false;
                    break;
                }
            }

            if (foundAll)
            {
                return true;
            }
        }

        return false;
    }


    bool fastConnectAllDistricts()
    {
        return fastConnectRouteExists(Config.data.mission07BmaxIntervalMinutes, unlockedDistricts, _maxStopsOnFastRoute);
    }


    bool connectMostBusStops()
    {
        return connectMostBusStops(unlockedDistricts, Config.data.mission07CminConnected);
    }
}
