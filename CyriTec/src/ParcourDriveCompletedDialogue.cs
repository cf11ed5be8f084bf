/*
 * Shows friends and global leaderboard entries for "ParcourDrive", loaded from SteamManager
 * through two chained asynchronous requests. updateLeaderboardLists starts the friends download.
 * Its callback destroys earlier entries, fills the friends container, unregisters itself, and only
 * then registers the global callback and starts the global download. The global callback fills the
 * global container. Closing calls the result listeners once and clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using CyriTec;

public class ParcourDriveCompletedDialogue : BasicDialogue, GARRETRAFriendSingleton<ModManager>.Friend {
	/* === member variables test ===*/
	[SerializeField]
	private GameObject _entryPrefab;
	[SerializeField]
	private RectTransform _friendsLBContainer;
	[SerializeField]
	private RectTransform _globalLBContainer;
	
	private Action _onResultCallback;
	/// <summary>
	/// Holds the entries from both containers, so that the next friends result can destroy them
	/// all.
	/// </summary>
	List<GameObject> _goEntries = new List<GameObject>();
	
	/* === member methods test ===*/
	protected override void onAwake() {
		base.onAwake();
		closeButton.registerOnInput(onClosePress);
	}
	
	public void updateLeaderboardLists() {
		//receive friends leaderboards
		GARRETRASingleton<SteamManager>.inst.registerLeaderboardReturnCallback(onFriendsLeaderboardDownloaded);
		GARRETRASingleton<SteamManager>.inst.downloadFriendsLeaderboard("ParcourDrive", -3, 3);
	}

	public void registerOnResult(System.Action onResult) {
		_onResultCallback += onResult;
	}

	public void unregisterOnResult(System.Action onResult) {
		_onResultCallback -= onResult;
	}

	protected override void onClosePress(byte value) {
		if(_onResultCallback != null) {
			_onResultCallback();
		}
		_onResultCallback = null;
	}
	
	private void onFriendsLeaderboardDownloaded(List<Triple<string, int, int>> friendsLeaderboard) {
		// Clearing happens only here, so global entries from a previous run stay visible until the
		// next friends result arrives.
		foreach(GameObject go in _goEntries) {
			Destroy(go);
		}
		_goEntries.Clear();

		// Both handlers use the same registerLeaderboardReturnCallback, so the friends handler is
		// removed before the global request is started.
		GARRETRASingleton<SteamManager>.inst.unregisterLeaderboardReturnCallback(onFriendsLeaderboardDownloaded);
		fillEntriesList(friendsLeaderboard, _friendsLBContainer);
		
		//receive global leaderboard
		GARRETRASingleton<SteamManager>.inst.registerLeaderboardReturnCallback(onGlobalLeaderboardDownloaded);
		GARRETRASingleton<SteamManager>.inst.downloadGlobalLeaderboard("ParcourDrive", -3, 3, Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser);
	}
	
	private void onGlobalLeaderboardDownloaded(List<Triple<string, int, int>> globalLeaderboard) {
		GARRETRASingleton<SteamManager>.inst.unregisterLeaderboardReturnCallback(onGlobalLeaderboardDownloaded);
		fillEntriesList(globalLeaderboard, _globalLBContainer);
	}
	
	private void fillEntriesList(List<Triple<string, int, int>> entries, RectTransform container) {
		if(entries == null || entries.Count == 0) {
			return;
		}
		
		GameObject entry = null;
		foreach(Triple<string, int, int> t in entries) {
			// Null triples and failed instantiations are skipped, so a container can end up with
			// fewer entries than the list.
			if(t == null) {
				continue;
			}
			
			entry = GameObject.Instantiate(_entryPrefab) as GameObject;
			if(entry == null) {
				Debug.LogError("Something went wrong when instantiating LeaderboardEntry!", this.gameObject);
				continue;
			}
			
			entry.transform.SetParent(container, false);
			
			UILeaderboardEntry ule = entry.GetComponent<UILeaderboardEntry>();
			// t.third is read as milliseconds: 83456 gives 1 minute, 23 seconds and 456 ms, shown
			// as "1:23.45" since 456 / 10 truncates to 45. Hours are dropped, so 3600000 shows
			// "0:00.00".
			TimeSpan ts = TimeSpan.FromMilliseconds(t.third);
			string time = ts.Minutes + ":" + ts.Seconds.ToString("00") + "." + (ts.Milliseconds / 10).ToString("00");
			ule.fill(t.second.ToString(), t.first, time);

			_goEntries.Add(entry);
		}
	}
}
