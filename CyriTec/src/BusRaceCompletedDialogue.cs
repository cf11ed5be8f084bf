/*
 * Shows the "BusRace" friends and global Steam leaderboards after a race and reports the close to
 * registered listeners. updateLeaderboardLists starts a two-step chain: the friends download
 * arrives first, which clears the old rows, fills the friends container and then starts the global
 * download around the user. The global result fills the second container. Every step swaps the
 * SteamManager return callback, so the two downloads run strictly in that order. A close press
 * runs the registered listeners once and then drops them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

/**
 * Dialogue to be shown when a bus race is completed, listing the friends and global leaderboards.
 */
public class BusRaceCompletedDialogue : BasicDialogue, GARRETRAFriendSingleton<ModManager>.Friend {
  [SerializeField]
  private GameObject _entryPrefab;

  [SerializeField]
  private RectTransform _friendsLBContainer;

  [SerializeField]
  private RectTransform _globalLBContainer;

  /// <summary>
  /// Multicast delegate that is emptied after every close, so each registration fires at most once
  /// and must be renewed for the next showing.
  /// </summary>
  private Action _onResultCallback;

  /// <summary>
  /// Rows from both leaderboards; they are destroyed only when the next friends result arrives, so
  /// global rows also survive until then.
  /// </summary>
  private List<GameObject> _goEntries = new List<GameObject>();

  /// <summary>
  /// DialogueManager activates this panel with SetActive rather than show(), so the close button is
  /// wired here once at awake instead.
  /// </summary>
  protected override void onAwake() {
    base.onAwake();
    closeButton.registerOnInput(onClosePress);
  }

  /// <summary>
  /// Both downloads ask for the entries from 3 above to 3 below the user.
  /// </summary>
  public void updateLeaderboardLists() {
    GARRETRASingleton<SteamManager>.inst.registerLeaderboardReturnCallback(onFriendsLeaderboardDownloaded);
    GARRETRASingleton<SteamManager>.inst.downloadFriendsLeaderboard("BusRace", -3, 3);
  }

  public void registerOnResult(Action onResult) {
    _onResultCallback += onResult;
  }

  public void unregisterOnResult(Action onResult) {
    _onResultCallback -= onResult;
  }

  /// <summary>
  /// The byte argument is ignored. Within DialogueManager, its own cleanup handler is registered
  /// before the caller's, so the panel is already hidden when the caller's action runs.
  /// </summary>
  protected override void onClosePress(byte value) {
    if (_onResultCallback != null) {
      _onResultCallback();
    }

    _onResultCallback = null;
  }

  private void onFriendsLeaderboardDownloaded(List<Triple<string, int, int>> friendsLeaderboard) {
    foreach (GameObject go in _goEntries) {
      Destroy(go);
    }

    _goEntries.Clear();

    // Unregistering before the global handler is added ensures that the next returned list is
    // handled only as global data.
    GARRETRASingleton<SteamManager>.inst.unregisterLeaderboardReturnCallback(onFriendsLeaderboardDownloaded);

    fillEntriesList(friendsLeaderboard, _friendsLBContainer);

    GARRETRASingleton<SteamManager>.inst.registerLeaderboardReturnCallback(onGlobalLeaderboardDownloaded);
    GARRETRASingleton<SteamManager>.inst.downloadGlobalLeaderboard("BusRace", -3, 3, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser);
  }

  private void onGlobalLeaderboardDownloaded(List<Triple<string, int, int>> globalLeaderboard) {
    GARRETRASingleton<SteamManager>.inst.unregisterLeaderboardReturnCallback(onGlobalLeaderboardDownloaded);

    fillEntriesList(globalLeaderboard, _globalLBContainer);
  }

  /// <summary>
  /// A null or empty list leaves the container unchanged. Null entries and failed instantiations
  /// are skipped, so the row count can be lower than the list count.
  /// </summary>
  private void fillEntriesList(List<Triple<string, int, int>> entries, RectTransform container) {
    if (entries == null || entries.Count == 0) {
      return;
    }

    GameObject go = null;
    foreach (Triple<string, int, int> entry in entries) {
      if (entry == null) {
        continue;
      }

      go = Instantiate(_entryPrefab);
      if (go == null) {
        Debug.LogError("Something went wrong when instantiating LeaderboardEntry!", gameObject);
        continue;
      }

      // Passing false keeps the prefab's local layout under the container instead of preserving
      // its world position.
      go.transform.SetParent(container, false);
      UILeaderboardEntry comp = go.GetComponent<UILeaderboardEntry>();
      // entry.third is in milliseconds. Only the minutes component is shown and seconds are not
      // padded: 83456 ms gives "1:23.45" and 61050 ms gives "1:1.05".
      TimeSpan timeSpan = TimeSpan.FromMilliseconds(entry.third);
      var formattedTime = timeSpan.Minutes + ":" + timeSpan.Seconds + "." + (timeSpan.Milliseconds / 10).ToString("D2");
      comp.fill(entry.second.ToString(), entry.first, formattedTime);
      // Tracked so the next friends result can destroy it.
      _goEntries.Add(go);
    }
  }
}
