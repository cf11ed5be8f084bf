/*
 * Mission 06 sets three goals. Goal A needs two stops in each of Suburban, Residential and
 * Industry. Goal B needs one route within the configured interval that covers all four districts
 * with at most seven stops. Goal C needs enough owned busses whose model year reaches a configured
 * year. Status updates keep districts up to Industry unlocked, and ending the mission unlocks up
 * to InnerCity.
 */
using System.Collections.Generic;

/** 1. 2 stops in each district (incl industrial)
 *  2. Route connecting all districts within the configured interval
 *  3. Own enough modern busses
 */
public class Mission06HeavyMetal : Mission
{
    /// <summary>
    /// Modern is left out of goal A, so only these three districts need two stops each.
    /// </summary>
    readonly List<District> districtsForGoalA = new List<District>{
        District.Suburban, District.Residential, District.Industry
    };


    readonly List<District> districtsForGoalB = new List<District>{
        District.Suburban, District.Residential, District.Modern, District.Industry
    };

    /// <summary>
    /// Stop cap for goal B, larger than the cap of five used for three districts in mission 05.
    /// </summary>
    const int _maxStopsOnFastRoute = 7;


    public Mission06HeavyMetal()
    {
        _goals = new List<Goal>
        {
            new Goal()
            {
                loca = BUSLocaKeys.mission_06_GoalA,
                processor = routeWithTwoStopsInCertainDistricts,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_06_GoalB_,
                processor = fastConnectAllDistricts,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_06_GoalC__,
                processor = modernBussesOwned,
            },
        };
    }


    public override GARRETRALocaKey getTitleLoca()
    {
        return BUSLocaKeys.mission_06_Title;
    }


    public override GARRETRALocaKey getDescriptionLoca()
    {
        return BUSLocaKeys.mission_06_Description;
    }


    public override GARRETRALocaKey getRewardLoca()
    {
        return BUSLocaKeys.mission_06_Reward;
    }


    public override string localizeGoal(GARRETRALocaKey goal)
    {
        if (goal == BUSLocaKeys.mission_06_GoalB_)
            return Language.Get(goal, Config.data.mission06BmaxIntervalMinutes);
        if (goal == BUSLocaKeys.mission_06_GoalC__)
            return goal.localize(new object[] { Config.data.mission06CminModernBusses, Config.data.mission06CmanufacturingYearForModernBusses });
        return base.localizeGoal(goal);
    }


    public override void onMissionStart()
    {
        triggerDialogs(BUSLocaKeys.vo_mission_06_BriefStart0, BUSLocaKeys.vo_mission_06_BriefStart1, BUSLocaKeys.vo_mission_06_BriefStart2);
    }


    public override void updateMissionStatus()
    {
        base.updateMissionStatus();
        getCompany().unlockDistrictUpTo(District.Industry);
    }


    protected override void onMissionEnd()
    {
        getCompany().unlockDistrictUpTo(District.InnerCity);
        base.onMissionEnd();
    }


    bool routeWithTwoStopsInCertainDistricts()
    {
        return routeWithTwoStopsPerDistrict(districtsForGoalA);
    }


    bool fastConnectAllDistricts()
    {
        return fastConnectRouteExists(Config.data.mission06BmaxIntervalMinutes, districtsForGoalB, _maxStopsOnFastRoute);
    }


    /// <summary>
    /// Counts owned busses whose model year is at least the configured year, skipping busses whose
    /// model is not found. For example, with a minimum of 3, a year of 2010, and models from 2008,
    /// 2012 and 2015, found is 2 and the goal is not met. Several busses of the same model each
    /// count.
    /// </summary>
    bool modernBussesOwned()
    {
        int found = 0;
        foreach (var bus in getCompanyData().ownedBusses)
        {
            var bm = Config.data.getBusModel(bus.busModel);
            if (bm == null)
                continue;
            if (bm.yearOfManifacture >= Config.data.mission06CmanufacturingYearForModernBusses)
                found++;
        }
        return found >= Config.data.mission06CminModernBusses;
    }
}
