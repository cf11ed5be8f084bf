/*
 * Drives a two-week top earners leaderboard screen. It keeps a displayed year and odd week number
 * and turns them into a leaderboard name made of the prefix, the year, the week and the week plus
 * one. The left and right scroll buttons step that pair back or forward by two weeks. Every step
 * rebuilds the name, then calls updateLeaderboards to reload the entries and redraw the date
 * range, then calls updateScrollbuttons to hide a button whose next step would fall before the
 * release week or after the current Steam time. onEnter registers the scroll handlers, and onLeave
 * unregisters them once the prefab exists.
 */
using System;
using UnityEngine;

public class StatisticsTopEarnersState : StatisticsLeaderboardState
{
    /// <summary>
    /// Year and first week number of the displayed pair; together they build the leaderboard name
    /// and the Monday from which the date range is derived.
    /// </summary>
    private int _currentDisplayingYear;

    private int _currentDisplayingWeek;

    public StatisticsTopEarnersState()
    {
    }

    protected override void onEnter()
    {
        base.onEnter();
        _statsLeaderboard.getLeftScrollButton().registerOnInput(handleLeftScrollClicked);
        _statsLeaderboard.getRightScrollButton().registerOnInput(handleRightScrollClicked);
        int biWeeklyWeekNumber = GARRETRASingleton<SteamManager>.inst.getBiWeeklyWeekNumber();
        // Example: week 5 gives the prefix, the year, then "_5_6", naming the pair of weeks 5 and
        // 6.
        _currentDisplayingLeaderboardName = leaderboardNamePrefix + SteamManager.getCurrentSteamTime().Year.ToString() + "_" + biWeeklyWeekNumber.ToString() + "_" + Convert.ToString(biWeeklyWeekNumber + 1);
        _currentDisplayingWeek = biWeeklyWeekNumber;
        _currentDisplayingYear = SteamManager.getCurrentSteamTime().Year;
        updateLeaderboards();
        updateScrollbuttons();
    }

    protected override void setupLeaderboardVisuals()
    {
        string title = leaderboardTitleID.localized;
        _statsLeaderboard.setup(leaderboardIcon, title, leaderboardDescriptionID);
    }

    protected override void onLeave()
    {
        if (_prefabInstantiated)
        {
            _statsLeaderboard.getLeftScrollButton().unregisterOnInput(handleLeftScrollClicked);
            _statsLeaderboard.getRightScrollButton().unregisterOnInput(handleRightScrollClicked);
        }
    }

    private void handleLeftScrollClicked(byte value)
    {
        DateTime currentMonday = getCurrentDisplayingWeekMonday();
        // Steps back one whole pair. The release date is walked back to its own Monday, so a pair
        // starting in the release week still passes the test below.
        DateTime previousMonday = GARRETRASingleton<SteamManager>.inst.getCalendar().AddWeeks(currentMonday, -2);
        DateTime releaseMonday = SteamManager.releaseDate;
        while (releaseMonday.DayOfWeek != DayOfWeek.Monday)
        {
            releaseMonday = GARRETRASingleton<SteamManager>.inst.getCalendar().AddDays(releaseMonday, -1);
        }
        // When the earlier pair would begin before the release Monday, the fields stay as they are
        // and the same leaderboard name is rebuilt and reloaded.
        if (previousMonday >= releaseMonday)
        {
            _currentDisplayingWeek = GARRETRASingleton<SteamManager>.inst.getCalendar().GetWeekOfYear(previousMonday, System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
            // Pairs start on odd weeks, so an even result is moved down: week 8 becomes 7, giving
            // the suffix "_7_8".
            if (_currentDisplayingWeek % 2 == 0)
            {
                _currentDisplayingWeek--;
            }
            // The year comes from the Monday itself, so stepping back over New Year switches to
            // the previous year's numbering.
            _currentDisplayingYear = previousMonday.Year;
        }
        _currentDisplayingLeaderboardName = leaderboardNamePrefix + _currentDisplayingYear.ToString() + "_" + _currentDisplayingWeek.ToString() + "_" + Convert.ToString(_currentDisplayingWeek + 1);
        updateLeaderboards();
        updateScrollbuttons();
    }

    private void handleRightScrollClicked(byte value)
    {
        DateTime currentMonday = getCurrentDisplayingWeekMonday();
        DateTime nextMonday = GARRETRASingleton<SteamManager>.inst.getCalendar().AddWeeks(currentMonday, 2);
        DateTime currentSteamTime = SteamManager.getCurrentSteamTime();
        // Steps forward only if the next pair has already begun by Steam time, so no future
        // leaderboard is requested.
        if (nextMonday <= currentSteamTime)
        {
            _currentDisplayingWeek = GARRETRASingleton<SteamManager>.inst.getCalendar().GetWeekOfYear(nextMonday, System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
            if (_currentDisplayingWeek % 2 == 0)
            {
                _currentDisplayingWeek--;
            }
            _currentDisplayingYear = nextMonday.Year;
        }
        _currentDisplayingLeaderboardName = leaderboardNamePrefix + _currentDisplayingYear.ToString() + "_" + _currentDisplayingWeek.ToString() + "_" + Convert.ToString(_currentDisplayingWeek + 1);
        updateLeaderboards();
        updateScrollbuttons();
    }

    private void updateScrollbuttons()
    {
        DateTime currentMonday = getCurrentDisplayingWeekMonday();
        DateTime previousMonday = GARRETRASingleton<SteamManager>.inst.getCalendar().AddWeeks(currentMonday, -2);
        DateTime nextMonday = GARRETRASingleton<SteamManager>.inst.getCalendar().AddWeeks(currentMonday, 2);
        DateTime releaseMonday = SteamManager.releaseDate;
        while (releaseMonday.DayOfWeek != DayOfWeek.Monday)
        {
            releaseMonday = GARRETRASingleton<SteamManager>.inst.getCalendar().AddDays(releaseMonday, -1);
        }
        // Uses the same tests as the two scroll handlers, so a button is hidden exactly when its
        // handler would not move the displayed pair.
        _statsLeaderboard.getLeftScrollButton().gameObject.SetActive(previousMonday >= releaseMonday);
        DateTime currentSteamTime = SteamManager.getCurrentSteamTime();
        _statsLeaderboard.getRightScrollButton().gameObject.SetActive(nextMonday <= currentSteamTime);
    }

    protected override void updateLeaderboards()
    {
        base.updateLeaderboards();
        // Starts from 1 January plus the week count in whole weeks, then moves back to a Monday.
        DateTime spanStart = GARRETRASingleton<SteamManager>.inst.getCalendar().AddWeeks(new DateTime(_currentDisplayingYear, 1, 1), _currentDisplayingWeek);
        // (DayOfWeek + 6) % 7 is the distance back to Monday: Sunday (0) gives 6, Monday (1) gives
        // 0, Wednesday (3) gives 2.
        spanStart = spanStart.AddDays(-(((int)spanStart.DayOfWeek + 6) % 7));
        // 13 days after the Monday is the Sunday that closes the two-week range.
        DateTime spanEnd = GARRETRASingleton<SteamManager>.inst.getCalendar().AddDays(spanStart, 13);
        bool spanCrossesYear = spanStart.Year != spanEnd.Year;
        // The start date shows its year only when the range crosses into a new year; both dates
        // use the current language culture.
        _statsLeaderboard.setDisplayedTimespan(spanStart.ToString("dd MMM" + (spanCrossesYear ? " yyyy" : string.Empty), Registry.currLanguageCultureInfo) + " - " + spanEnd.ToString("dd MMM yyyy", Registry.currLanguageCultureInfo));
    }

    private DateTime getCurrentDisplayingWeekMonday()
    {
        // Gives the same Monday that updateLeaderboards computes, found here by stepping back one
        // day at a time; both scroll handlers and updateScrollbuttons step from it.
        DateTime monday = new DateTime(_currentDisplayingYear, 1, 1);
        monday = GARRETRASingleton<SteamManager>.inst.getCalendar().AddWeeks(monday, _currentDisplayingWeek);
        while (monday.DayOfWeek != DayOfWeek.Monday)
        {
            monday = GARRETRASingleton<SteamManager>.inst.getCalendar().AddDays(monday, -1);
        }
        return monday;
    }
}
