/*
 * Leaderboard page with one board per month, shown as plain scores. On enter it starts at the
 * current Steam month and hooks the scroll buttons. The left and right buttons step one month back
 * or forward, rebuild the board name, download again and refresh button visibility. Steps are
 * limited to the range from the release month to the current Steam time, and the same bounds
 * decide whether each button is shown.
 */
using UnityEngine;
using CyriTec;
using System;

public class StatisticsStartupsState : StatisticsLeaderboardState, GARRETRAFriendSingleton<Company>.Friend
{
    private int _currentDisplayingYear;
    private int _currentDisplayingMonth;

    #region BasicMenuState Implementation
    protected override void onEnter()
    {
        base.onEnter();

        // Scores here are shown as plain numbers, not currency.
        _converter = ScoreConverter;

        _statsLeaderboard.getLeftScrollButton().registerOnInput(handleLeftScrollClicked);
        _statsLeaderboard.getRightScrollButton().registerOnInput(handleRightScrollClicked);


        _currentDisplayingYear = SteamManager.getCurrentSteamTime().Year;
        _currentDisplayingMonth = SteamManager.getCurrentSteamTime().Month;

        // The month is not zero-padded, so March adds "_3" after the year; "_sp" or "_mp" follows,
        // depending on whether the company is shared.
        _currentDisplayingLeaderboardName = leaderboardNamePrefix + _currentDisplayingYear + "_" + _currentDisplayingMonth + (!GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().isShared ? "_sp" : "_mp");

        updateLeaderboards();
        updateScrollbuttons();
    }

    protected override void onLeave()
    {
        // The buttons exist only after the prefab was created, which happens on enter.
        if(_prefabInstantiated)
        {
            _statsLeaderboard.getLeftScrollButton().unregisterOnInput(handleLeftScrollClicked);
            _statsLeaderboard.getRightScrollButton().unregisterOnInput(handleRightScrollClicked);
        }
    }
    #endregion

    #region callbacks
    void handleLeftScrollClicked(byte value)
    {
        var nextDate = new DateTime(_currentDisplayingYear, _currentDisplayingMonth, 1).AddMonths(-1);

        // The second test allows the release month itself even when the release fell after the
        // first day of that month.
        if (nextDate >= SteamManager.releaseDate || (nextDate.Month == SteamManager.releaseDate.Month && nextDate.Year == SteamManager.releaseDate.Year))
        {
            _currentDisplayingYear = nextDate.Year;
            _currentDisplayingMonth = nextDate.Month;

            _currentDisplayingLeaderboardName = leaderboardNamePrefix + _currentDisplayingYear + "_" + _currentDisplayingMonth + (!GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().isShared ? "_sp" : "_mp");
            updateLeaderboards();
            updateScrollbuttons();
        }
    }

    void handleRightScrollClicked(byte value)
    {
        var nextDate = new DateTime(_currentDisplayingYear, _currentDisplayingMonth, 1).AddMonths(1);

        // The first day of the next month must not be after the current Steam time.
        if(nextDate <= SteamManager.getCurrentSteamTime())
        {
            _currentDisplayingYear = nextDate.Year;
            _currentDisplayingMonth = nextDate.Month;

            _currentDisplayingLeaderboardName = leaderboardNamePrefix + _currentDisplayingYear + "_" + _currentDisplayingMonth + (!GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().isShared ? "_sp" : "_mp");

            updateLeaderboards();
            updateScrollbuttons();
        }
    }
    #endregion

    #region class implementation
    void updateScrollbuttons()
    {
        var currentDate = new DateTime(_currentDisplayingYear, _currentDisplayingMonth, 1);
        var nextDate = currentDate.AddMonths(1);
        var prevDate = currentDate.AddMonths(-1);

        _statsLeaderboard.getRightScrollButton().gameObject.SetActive(nextDate <= SteamManager.getCurrentSteamTime());
        _statsLeaderboard.getLeftScrollButton().gameObject.SetActive(prevDate >= SteamManager.releaseDate || (prevDate.Month == SteamManager.releaseDate.Month && prevDate.Year == SteamManager.releaseDate.Year));
    }

    protected override void updateLeaderboards()
    {
        base.updateLeaderboards();
        // The timespan label is the month name and year in the current language's culture.
        _statsLeaderboard.setDisplayedTimespan(new DateTime(_currentDisplayingYear, _currentDisplayingMonth, 1).ToString("MMMM yyyy", Registry.currLanguageCultureInfo));
    }
    #endregion
}
