/*
 * Base for statistics pages that show a Steam leaderboard split into a friends list and a global
 * list. On the first enter it instantiates the leaderboard prefab under this object and keeps it
 * for later enters. An update is a chain of callbacks: friends scores are downloaded and trimmed
 * around the player, then the player's own global rank is requested, then the global top entries
 * are downloaded and shown. After that the busy flag clears and the updating overlay hides.
 * Subclasses set the leaderboard name before calling updateLeaderboards and may swap the converter
 * that turns raw entries into display strings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyriTec;

public abstract class StatisticsLeaderboardState : BasicMenuState, GARRETRAFriendSingleton<Company>.Friend
{
    [SerializeField]
    private GameObject statsLeaderboardPrefab;

    [SerializeField]
    protected string leaderboardNamePrefix = string.Empty;

    [SerializeField]
    protected GARRETRALocaKey leaderboardTitleID;

    [SerializeField]
    protected GARRETRALocaKey leaderboardDescriptionID;

    [SerializeField]
    protected Sprite leaderboardIcon;

    [SerializeField]
    int maxLeaderboardEntriesCount = 12;

    [SerializeField]
    bool scrollable;

    protected bool _prefabInstantiated = false;
    protected UIStatisticsLeaderboard _statsLeaderboard;
    protected string _currentDisplayingLeaderboardName = string.Empty;

    /// <summary>
    /// Converts (name, rank, score) triples to strings; by default the score is shown as currency.
    /// </summary>
    protected System.Converter<Triple<string,int,int>, Triple<string, string, string>> _converter = CurrencyConverter;
    /// <summary>
    /// Rank and score of the player when they fall outside the global top list; -1 means there is
    /// no row to append.
    /// </summary>
    int _myRank = -1;
    int _myScore = -1;
    /// <summary>
    /// The flag is static, so it is shared by every leaderboard state, not only this instance.
    /// </summary>
    static bool _leaderboardsUpdating = false;

    GameObject _leaderboardUpdatingOverlay;

    #region BasicMenuState Implementation
    protected override void onEnter()
    {
        // The prefab is created once and reused on later enters.
        if(!_prefabInstantiated)
        {
            GameObject statsLeaderboardGO = GameObject.Instantiate(statsLeaderboardPrefab);

            RectTransform rt = (RectTransform)statsLeaderboardGO.transform;
            rt.SetParent(transform, false);
            rt.localScale = Vector.One;

            _statsLeaderboard = statsLeaderboardGO.GetComponent<UIStatisticsLeaderboard>();
            _leaderboardUpdatingOverlay = _statsLeaderboard.getUpdatingOverlay();
            _prefabInstantiated = true;

            _statsLeaderboard.showScrollButtons(scrollable);
        }

        setupLeaderboardVisuals();
    }

    protected abstract override void onLeave();
    #endregion

    #region leaderboards
    protected virtual void setupLeaderboardVisuals()
    {
        // The title is the localized title plus a single-player or multiplayer suffix, depending
        // on whether the company is shared.
        var title = leaderboardTitleID.localized + " " + (!GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().isShared ? BUSLocaKeys.ui_statistics_leaderboard_singleplayer.localized : BUSLocaKeys.ui_statistics_leaderboard_multiplayer.localized);

        _statsLeaderboard.setup(leaderboardIcon, title, leaderboardDescriptionID);
    }

    #region converter
    protected static Triple<string, string, string> ScoreConverter(Triple<string,int,int> input)
    {
        return new Triple<string, string, string>(input.first, input.second.ToString(), input.third.ToString());
    }

    protected static Triple<string, string, string> CurrencyConverter(Triple<string, int, int> input)
    {
        return new Triple<string, string, string>(input.first, input.second.ToString(), input.third.toCurrency());
    }
    #endregion

    protected virtual void updateLeaderboards()
    {
        // If an earlier chain is still marked as running, this instance's handlers are removed
        // first so late results from it do not fill the new lists.
        if (_leaderboardsUpdating)
        {
            GARRETRASingleton<SteamManager>.inst.unregisterLeaderboardReturnCallback(handleFriendsScoresDownloaded);
            GARRETRASingleton<SteamManager>.inst.unregisterLeaderboardReturnCallback(handleGlobalScoresDownloaded);
            GARRETRASingleton<SteamManager>.inst.unregisterScoreDownloadedCallback(handleMyGlobalScoreDownloaded);
        }

        _statsLeaderboard.clearEntries();

        _leaderboardsUpdating = true;
        _leaderboardUpdatingOverlay.SetActive(true);
        GARRETRASingleton<SteamManager>.inst.registerLeaderboardReturnCallback(handleFriendsScoresDownloaded);
        // The range 0 to int.MaxValue asks for every friends entry.
        GARRETRASingleton<SteamManager>.inst.downloadFriendsLeaderboard(_currentDisplayingLeaderboardName, 0, int.MaxValue);
    }

    protected void handleFriendsScoresDownloaded(List<Triple<string, int, int>> returnedEntries)
    {
        GARRETRASingleton<SteamManager>.inst.unregisterLeaderboardReturnCallback(handleFriendsScoresDownloaded);
        var converted = returnedEntries.ConvertAll(_converter.Invoke);
        int index = 0;
        // This finds the index of the player's own entry, or 0 if their Steam name is not found.
        for (int i = 0; i < converted.Count; i++)
        {
            if (converted[i].first == GARRETRASingleton<SteamManager>.inst.getSteamName())
            {
                index = i;
                break;
            }
        }
        // Entries before the window are dropped so the player sits around the middle of the shown
        // rows.
        int startIndex = index - maxLeaderboardEntriesCount / 2;
        if (startIndex > 0)
        {
            converted.RemoveRange(0, startIndex - 1);
        }
        // The list is then cut to the maximum: 20 remaining entries with a maximum of 12 lose the
        // last 8.
        if (converted.Count > maxLeaderboardEntriesCount)
        {
            converted.RemoveRange(maxLeaderboardEntriesCount, converted.Count - maxLeaderboardEntriesCount);
        }
        _statsLeaderboard.fillFriendsEntries(converted);
        GARRETRASingleton<SteamManager>.inst.registerScoreDownloadedCallback(handleMyGlobalScoreDownloaded);
        GARRETRASingleton<SteamManager>.inst.getMyScore(_currentDisplayingLeaderboardName);
    }
    
    protected void handleGlobalScoresDownloaded(List<Triple<string, int, int>> returnedEntries)
    {
        GARRETRASingleton<SteamManager>.inst.unregisterLeaderboardReturnCallback(handleGlobalScoresDownloaded);
        var converted = returnedEntries.ConvertAll(_converter.Invoke);
        // The player's own row is appended last when their rank lies outside the downloaded top
        // entries.
        if(_myRank != -1)
        {
            converted.Add(_converter.Invoke(new Triple<string, int, int>(GARRETRASingleton<SteamManager>.inst.getSteamName(), _myRank, _myScore)));
        }

        _statsLeaderboard.fillGlobalEntries(converted);
        _leaderboardsUpdating = false;
        _leaderboardUpdatingOverlay.SetActive(false);
    }

    void handleMyGlobalScoreDownloaded(int rank, int score)
    {
        GARRETRASingleton<SteamManager>.inst.unregisterScoreDownloadedCallback(handleMyGlobalScoreDownloaded);
        // With a maximum of 12, rank 5 downloads ranks 1 to 12, which already include the player.
        // Rank 40 downloads ranks 1 to 11 and stores the rank and score so the player's row
        // becomes the 12th.
        if(rank <= maxLeaderboardEntriesCount)
        {
            GARRETRASingleton<SteamManager>.inst.registerLeaderboardReturnCallback(handleGlobalScoresDownloaded);
            GARRETRASingleton<SteamManager>.inst.downloadGlobalLeaderboard(_currentDisplayingLeaderboardName, 1, maxLeaderboardEntriesCount, Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal);
            _myRank = _myScore = -1;
        }
        else
        {
            _myRank = rank;
            _myScore = score;
            GARRETRASingleton<SteamManager>.inst.registerLeaderboardReturnCallback(handleGlobalScoresDownloaded);
            GARRETRASingleton<SteamManager>.inst.downloadGlobalLeaderboard(_currentDisplayingLeaderboardName, 1, maxLeaderboardEntriesCount - 1, Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal);
        }
    }
    #endregion
}
