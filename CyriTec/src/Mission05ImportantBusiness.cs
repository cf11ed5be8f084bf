/*
 * Mission 05 sets five goals over Suburban, Residential and Modern. Goal C cannot be read from
 * saved data, so the constructor subscribes to own-tick-complete messages. On each tick, the
 * handler checks whether the route being driven fast-connects the three districts within the
 * configured interval and stop cap, and whether the driven bus model is a bendy bus. If both hold,
 * it sets a flag that goal C returns. Status updates keep districts up to Modern unlocked, and
 * ending the mission unlocks up to Industry.
 */
using System.Collections.Generic;
using UnityEngine;


/** 1. Route with 2 stations in the 3 new districts
 *  2. Route connecting all 3 new districts within the configured interval
 *  3. Driving bendy bus in the faster route 
 *  4. 5 routes running in parallel
 *  5. Connect the configured share of the stops
 */
public class Mission05ImportantBusiness : Mission
{
    readonly List<District> unlockedDistricts = new List<District>{
        District.Suburban, District.Residential, District.Modern
    };

    /// <summary>
    /// Stop cap passed to both fast-connection checks, so a qualifying route has at most five
    /// stops.
    /// </summary>
    const int _maxStopsOnFastRoute = 5;

    /// <summary>
    /// Latch for goal C. Once set, it is never cleared, so the goal stays met even after the bendy
    /// bus leaves the route.
    /// </summary>
    bool _bendyBusOnFastRoute = false;


    public Mission05ImportantBusiness()
    {
        _goals = new List<Goal>
        {
            new Goal()
            {
                loca = BUSLocaKeys.mission_05_GoalA,
                processor = routeWithTwoStopsPerDistrict,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_05_GoalB_,
                processor = fastConnectAllDistricts,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_05_GoalC_,
                processor = driveBendyBusOnFastRoute,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_05_GoalD,
                processor = fiveActiveRoutes,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_05_GoalE_,
                processor = connectMostBusStops,
            },
        };

        Messenger<GameObject>.AddAnonymousListener(MsgEvent.onOwnTickComplete, onOwnTickComplete);
    }


    public override string localizeGoal(GARRETRALocaKey goal)
    {
        if (goal == BUSLocaKeys.mission_05_GoalB_ || goal == BUSLocaKeys.mission_05_GoalC_)
            return Language.Get(goal, Config.data.mission05BmaxIntervalMinutes);
        if (goal == BUSLocaKeys.mission_05_GoalE_)
            return Language.Get(goal, Mathf.RoundToInt(100.0f * Config.data.mission05EminConnected));
        return base.localizeGoal(goal);
    }


    public override GARRETRALocaKey getTitleLoca()
    {
        return BUSLocaKeys.mission_05_Title;
    }


    public override GARRETRALocaKey getDescriptionLoca()
    {
        return BUSLocaKeys.mission_05_Description;
    }


    public override GARRETRALocaKey getRewardLoca()
    {
        return BUSLocaKeys.mission_05_Reward;
    }


    /// <summary>
    /// Runs on every own-tick message and returns early when no route is being driven. It matches
    /// the company route by the session route ID, then the owned bus by the session bus ID.
    /// </summary>
    void onOwnTickComplete(GameObject obj)
    {
        if (Registry.Session.activeRoute == null || Registry.Session.activeRoute.getRawRoute() == null)
            return;

        var r = getCompanyData().busRoutes.Find(x => x.ID == Registry.Session.activeRoute.getID());

        var connectsDistricts = fastConnectsDistricts(r, Config.data.mission05BmaxIntervalMinutes, unlockedDistricts, _maxStopsOnFastRoute);

        if (!connectsDistricts)
            return;

        var bus = getCompanyData().ownedBusses.Find(b => b.ID == Registry.Session.driveBusID);
        // A missing bus or an unknown model leaves the flag unchanged for this tick.
        if (bus != null)
        {
            var bm = Config.data.getBusModel(bus.busModel);
            if (bm != null)
            {
                if (bm.isBendyBus)
                    _bendyBusOnFastRoute = true;
            }
        }
    }


    public override void onMissionStart()
    {
        triggerDialogs(BUSLocaKeys.vo_mission_05_BriefStart0, BUSLocaKeys.vo_mission_05_BriefStart1, BUSLocaKeys.vo_mission_05_BriefStart2);
    }


    public override void updateMissionStatus()
    {
        base.updateMissionStatus();
        getCompany().unlockDistrictUpTo(District.Modern);
    }


    protected override void onMissionEnd()
    {
        getCompany().unlockDistrictUpTo(District.Industry);
        base.onMissionEnd();
    }


    bool routeWithTwoStopsPerDistrict()
    {
        return routeWithTwoStopsPerDistrict(unlockedDistricts);
    }


    bool fastConnectAllDistricts()
    {
        return fastConnectRouteExists(Config.data.mission05BmaxIntervalMinutes, unlockedDistricts, _maxStopsOnFastRoute);
    }


    bool driveBendyBusOnFastRoute()
    {
        return _bendyBusOnFastRoute;
    }


    bool fiveActiveRoutes()
    {
        if (getCompany().getActiveRouteCount() >= 5)
            return true;

        return false;
    }


    bool connectMostBusStops()
    {
        return connectMostBusStops(unlockedDistricts, Config.data.mission05EminConnected);
    }
}
