/*
 * Shows the money and reputation summary and fills a friends and a global leaderboard from Steam.
 * setupAndLoadLeaderboards or refreshLeaderboardEntries restarts refreshLeaderboardEntriesCo,
 * which removes old rows and requests the friends board. The rest runs as a chain of callbacks:
 * friends download, then own score, then global download, each callback unregistering itself
 * before making the next request. The OK and close buttons both fire and clear the result
 * callbacks.
 */
using System;
using Steamworks;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CyriTec;

public class TickCompletedDialogue : BasicDialogue, GARRETRAFriendSingleton<ModManager>.Friend {
    [SerializeField]
    private int maxLeaderboardEntriesCount = 12;

    [SerializeField]
    private UIButton okButton;

    [SerializeField]
    private Text totalMoneyField;

    [SerializeField]
    private Text routeMoneyField;

    [SerializeField]
    private Slider repSlider;

    [SerializeField]
    private RectTransform _friendsLbContainer;

    [SerializeField]
    private RectTransform _globalLbContainer;

    [SerializeField]
    private GameObject entryPrefab;

    [SerializeField]
    private GameObject modNotice;

    /// <summary>
    /// Callbacks fired by notifyListeners and then cleared, so callers must register again for a
    /// later result.
    /// </summary>
    private Action _onResult;

    private IEnumerator<YieldInstruction> _leaderboardRetrievalRoutine;
    
    private List<GameObject> _goEntries = new List<GameObject>();
    
    /// <summary>
    /// Own rank and score to append to the global list. A value of -1 means the player is already
    /// in the top rows and is not appended.
    /// </summary>
    private int _myRank = -1;

    private int _myScore = -1;

    /// <summary>
    /// Built in refreshLeaderboardEntriesCo and reused by the score and global requests, so both
    /// read the same board.
    /// </summary>
    private string _currentDisplayingLeaderboardName = string.Empty;

    public void registerOnResult(Action c) {
        _onResult += c;
    }

    public void unregisterOnResult(Action c) {
        _onResult -= c;
    }

    public void setupAndLoadLeaderboards(long totalMoney, int routeMoney, float repPercentage) {
        this.totalMoneyField.text = totalMoney.toCurrency();
        this.routeMoneyField.text = routeMoney.toCurrency();
        this.repSlider.value = repPercentage;

        // The notice is shown only while a traffic mod is active.
        this.modNotice.SetActive(this.instance<TickCompletedDialogue>().isModTypeActive(ModManager.ModType.Traffic));

        if (this._leaderboardRetrievalRoutine != null) {
            StopCoroutine(this._leaderboardRetrievalRoutine);
        }

        this._leaderboardRetrievalRoutine = this.refreshLeaderboardEntriesCo();

        StartCoroutine(this._leaderboardRetrievalRoutine);
    }

    public void refreshLeaderboardEntries() {
        if (this._leaderboardRetrievalRoutine != null) {
            StopCoroutine(this._leaderboardRetrievalRoutine);
        }

        this._leaderboardRetrievalRoutine = this.refreshLeaderboardEntriesCo();
        
        this.modNotice.SetActive(this.instance<TickCompletedDialogue>().isModTypeActive(ModManager.ModType.Traffic));

        StartCoroutine(this._leaderboardRetrievalRoutine);
    }

    private IEnumerator<YieldInstruction> refreshLeaderboardEntriesCo() {
        //Destroy the old entries
        foreach(GameObject entry in this._goEntries) {
            Destroy(entry);
        }
        this._goEntries.Clear();

        // WaitForSeconds follows scaled game time.
        yield return new WaitForSeconds(0.5f);

        int weekNumber = GARRETRASingleton<SteamManager>.inst.getBiWeeklyWeekNumber();
        // Joins the Steam year with the current bi-weekly week number and the next one. Week 7 of
        // year Y gives TopEarners_Y_7_8.
        this._currentDisplayingLeaderboardName = "TopEarners_" + SteamManager.getCurrentSteamTime().Year + "_" + weekNumber + "_" + (weekNumber + 1);

        // The callback is registered before the download starts, so it is in place when the reply
        // arrives.
        GARRETRASingleton<SteamManager>.inst.registerLeaderboardReturnCallback(onFriendsLeaderboardDownloaded);
        GARRETRASingleton<SteamManager>.inst.downloadFriendsBiWeeklyTopEarnersLeaderboard(-3, 3);
        //Afterwards continues when we got the friends entries in onFriendsLeaderboardDownloaded()
        
        yield break;
    }

    protected override void onAwake() {
        base.onAwake();

        this.okButton.registerOnInput(notifyListeners);
    }

    protected override void onClosePress(byte value) {
        this.notifyListeners(value);
    }

    private void notifyListeners(byte value) {
        if (this._onResult != null) {
            this._onResult();
        }

        // Clearing after the call makes each registration fire at most once, even if both OK and
        // close are pressed.
        this._onResult = null;
    }

    //Leaderboard stuff
    private void onFriendsLeaderboardDownloaded(List<Triple<string, int, int>> friendsLeaderboard) {
        GARRETRASingleton<SteamManager>.inst.unregisterLeaderboardReturnCallback(onFriendsLeaderboardDownloaded);

        // If the player's name is not found, myIndex stays 0, startIndex goes negative and no
        // leading rows are removed.
        int myIndex = 0;
        //Get my index in this list
        for(int i = 0; i < friendsLeaderboard.Count; i++) {
            if(friendsLeaderboard[i].first == GARRETRASingleton<SteamManager>.inst.getSteamName()) {
                myIndex = i;

                break;
            }
        }

        //We want to display ourself roughly in the middle of the list
        int startIndex = (myIndex - this.maxLeaderboardEntriesCount / 2);

        //Make sure that we have the space for subsequent entries
        if(startIndex > 0) {
            friendsLeaderboard.RemoveRange(0, startIndex - 1);
        }

        //Make sure the list is short enough
        if(friendsLeaderboard.Count > maxLeaderboardEntriesCount) {
            // Keeps the first maxLeaderboardEntriesCount rows, so 20 rows with 12 allowed drop the
            // last 8.
            friendsLeaderboard.RemoveRange(maxLeaderboardEntriesCount, friendsLeaderboard.Count - maxLeaderboardEntriesCount);
        }

        fillEntriesList(friendsLeaderboard, this._friendsLbContainer);

        //Now retrieve my position in the global leaderboard
        GARRETRASingleton<SteamManager>.inst.registerScoreDownloadedCallback(this.onMyScoreDownloaded);
        // The friends list is already shown before the global request starts.
        GARRETRASingleton<SteamManager>.inst.getMyScore(this._currentDisplayingLeaderboardName);
    }

    private void onMyScoreDownloaded(int rank, int score) {
        GARRETRASingleton<SteamManager>.inst.unregisterScoreDownloadedCallback(onMyScoreDownloaded);

        //We are among the top entries
        if(rank <= this.maxLeaderboardEntriesCount) {
            GARRETRASingleton<SteamManager>.inst.registerLeaderboardReturnCallback(onGlobalLeaderboardDownloaded);
            GARRETRASingleton<SteamManager>.inst.downloadGlobalLeaderboard(this._currentDisplayingLeaderboardName, 1, this.maxLeaderboardEntriesCount, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal);
            
            //There is no point of showing us twice so set this to negative value
            this._myRank = -1;
            this._myScore = -1;
        //We are not among the global top entries
        } else {
            this._myRank = rank;
            this._myScore = score;
            //Retrieve the top entries..
            GARRETRASingleton<SteamManager>.inst.registerLeaderboardReturnCallback(onGlobalLeaderboardDownloaded);
            // One row fewer is requested so the player's appended row brings the list to
            // maxLeaderboardEntriesCount, for example 11 plus 1.
            GARRETRASingleton<SteamManager>.inst.downloadGlobalLeaderboard(this._currentDisplayingLeaderboardName, 1, this.maxLeaderboardEntriesCount - 1, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal);
            //Afterwards continues in onGlobalLeaderboardDownloaded
        }
    }

    private void onGlobalLeaderboardDownloaded(List<Triple<string, int, int>> globalLeaderboard) {
        GARRETRASingleton<SteamManager>.inst.unregisterLeaderboardReturnCallback(onGlobalLeaderboardDownloaded);

        //If we do not have the top rank add our rank at the end
        if(this._myRank != -1) {
            // Triples hold name, rank and score, the order fillEntriesList reads.
            globalLeaderboard.Add(new Triple<string, int, int>(GARRETRASingleton<SteamManager>.inst.getSteamName(), this._myRank, this._myScore));
        }

        fillEntriesList(globalLeaderboard, this._globalLbContainer);
    }

    private void fillEntriesList(List<Triple<string, int, int>> entries, Transform container) {
        // Empty or missing lists leave the container untouched.
        if(entries == null || entries.Count == 0) {
            return;
        }

        foreach(Triple<string, int, int> entry in entries) {
            GameObject lbEntry = null;
            
            if (entry == null) {
                continue;
            }
            
            lbEntry = Instantiate(this.entryPrefab);

            if(lbEntry == null) {
                Debug.LogError("Something went wrong when instantiating LeaderboardEntry!", this.gameObject);
                continue;
            }

            lbEntry.transform.SetParent(container, false);

            UILeaderboardEntry uiLBEntry = lbEntry.GetComponent<UILeaderboardEntry>();

            // Shows second as the rank, first as the name and third, the score, as currency.
            uiLBEntry.fill(entry.second.ToString(), entry.first, entry.third.toCurrency());

            // Tracking each row lets the next refresh destroy it.
            this._goEntries.Add(lbEntry);
        }
    }
}
