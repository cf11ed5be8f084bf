/*
 * Fills a panel of text fields with company statistics read from the company data, the hired
 * drivers and the bus routes. Values are written once per enter, so the panel shows a snapshot
 * that does not update while it stays open; leaving does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CyriTec;

public class StatisticsCompanyStatsState : BasicMenuState, GARRETRAFriendSingleton<Company>.Friend
{
    [SerializeField] Text districtsUnlockedValue;
    [SerializeField] Text ownedBussesValue;
    [SerializeField] Text hiredDriversValue;
    [SerializeField] Text routesNoValue;
    [SerializeField] Text kilometersDrivenValue;
    [SerializeField] Text accumulatedDelaysValue;
    [SerializeField] Text totalPassengersValue;
    [SerializeField] Text speedingTicketsValue;
    [SerializeField] Text jumpedRedLightsValue;
    [SerializeField] Text accidentsValue;
    [SerializeField] Text accidentsCostValue;
    [SerializeField] Text busStopStopsValue;
    [SerializeField] Text networkLengthValue;
    [SerializeField] Text coffeesConsumedValue;
    [SerializeField] Text hornUsesValue;

    #region BasicMenuState Implementation
    protected override void onEnter()
    {
        var companyData = GARRETRAFriendSingleton<Company>.instance(this).getCompanyData();

        districtsUnlockedValue.text = companyData.unlockedDistricts.ToString();
        ownedBussesValue.text = companyData.ownedBusses.Count.ToString();
        hiredDriversValue.text = GARRETRAFriendSingleton<Company>.instance(this).getHiredDrivers().Count.ToString();
        routesNoValue.text = GARRETRAFriendSingleton<Company>.instance(this).getAllBusRoutes().Count.ToString();

        // Distance is divided by 1000 and shown with two decimals and group separators by the N2
        // format.
        kilometersDrivenValue.text = (companyData.totalDistanceDriven/1000).ToString("N2");

        var ts = TimeSpan.FromSeconds(companyData.totalAccumulatedDelays);

        // TotalHours is used for the hours so they do not wrap at a day: 90061 seconds gives
        // 25:01:01.
        accumulatedDelaysValue.text = ((long)ts.TotalHours).ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
        totalPassengersValue.text = companyData.totalPassengersTransported.ToString();

        speedingTicketsValue.text = companyData.totalSpeedingTickets.ToString();
        jumpedRedLightsValue.text = companyData.totalJumpedRedLights.ToString();

        accidentsValue.text = companyData.totalAccidentsCount.ToString();
        accidentsCostValue.text = companyData.totalAccidentsCosts.toCurrency();

        busStopStopsValue.text = companyData.totalBusStopStops.ToString();
        // Network length is computed from the routes and divided by 1000 like the driven distance.
        networkLengthValue.text = (BUSHelper.getRouteNetworkLength(companyData.busRoutes) / 1000).ToString("N2");

        coffeesConsumedValue.text = companyData.totalCoffeesConsumed.ToString();
        hornUsesValue.text = companyData.totalHornUseCount.ToString();
    }

    protected override void onLeave()
    {
        
    }
    #endregion
}
