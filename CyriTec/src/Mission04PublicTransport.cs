/*
 * Mission 04 sets four hintless goals: a route with two stops in each of Suburban and Residential,
 * a configured reputation level, three active routes, and every stop in those two districts
 * connected. Each status update re-applies the unlock up to Residential after the base update.
 * Ending the mission unlocks up to Modern. The goal B text is filled in with the reputation
 * threshold rounded to a whole number.
 */
using System.Collections.Generic;
using UnityEngine;


/** 1. Route with 2 stations in both districts
 *  2. Reach reputation level
 *  3. 3 routes running in parallel
 *  4. Connect 100% of all stops
 */
public class Mission04PublicTransport : Mission
{
    /// <summary>
    /// District list shared by goal A and goal D.
    /// </summary>
    readonly List<District> unlockedDistricts = new List<District>{
        District.Suburban, District.Residential
    };


    public Mission04PublicTransport()
    {
        _goals = new List<Goal>
        {
            new Goal()
            {
                loca = BUSLocaKeys.mission_04_GoalA,
                processor = routeWithTwoStopsPerDistrict,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_04_GoalB_,
                processor = reachReputation,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_04_GoalC,
                processor = threeActiveRoutes,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_04_GoalD,
                processor = connectAllBusstops,
            },
        };
    }


    public override GARRETRALocaKey getTitleLoca()
    {
        return BUSLocaKeys.mission_04_Title;
    }


    public override GARRETRALocaKey getDescriptionLoca()
    {
        return BUSLocaKeys.mission_04_Description;
    }


    public override GARRETRALocaKey getRewardLoca()
    {
        return BUSLocaKeys.mission_04_Reward;
    }


    public override string localizeGoal(GARRETRALocaKey goal)
    {
        if (goal == BUSLocaKeys.mission_04_GoalB_)
            return Language.Get(goal, Mathf.RoundToInt(Config.data.mission04BminReputationLevel).ToString("D"));
        return base.localizeGoal(goal);
    }


    public override void onMissionStart()
    {
        triggerDialogs(BUSLocaKeys.vo_mission_04_BriefStart0, BUSLocaKeys.vo_mission_04_BriefStart1, BUSLocaKeys.vo_mission_04_BriefStart2);
    }


    public override void updateMissionStatus()
    {
        base.updateMissionStatus();
        getCompany().unlockDistrictUpTo(District.Residential);
    }


    protected override void onMissionEnd()
    {
        getCompany().unlockDistrictUpTo(District.Modern);
        base.onMissionEnd();
    }


    bool routeWithTwoStopsPerDistrict()
    {
        return routeWithTwoStopsPerDistrict(unlockedDistricts);
    }


    bool reachReputation()
    {
        // Compares against the unrounded config value, so a threshold of 3.6 needs a level of at
        // least 3.6, even though the text shows 4.
        if (getCompanyData().reputationLevel >= Config.data.mission04BminReputationLevel)
            return true;

        return false;
    }


    bool threeActiveRoutes()
    {
        if (getCompany().getActiveRouteCount() >= 3)
            return true;

        return false;
    }


    bool connectAllBusstops()
    {
        // A share of 1.0f means every stop in the listed districts must be connected.
        return connectMostBusStops(unlockedDistricts, 1.0f);
    }
}
