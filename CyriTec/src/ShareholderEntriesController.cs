/*
 * Rebuilds the shareholder list UI from the company's shareholders and banned players. Each
 * shareholder gets an online state: the local player is always online, and others are online only
 * when the network manager holds a timestamp for them less than ten seconds old by the current
 * Steam time. Banned players are appended after all shareholders with a banned state. The
 * collected entries are then instantiated from a prefab under the list transform. Each row is told
 * whether ban and unban controls are allowed, which holds for the company owner or on the local
 * player's own row.
 */
using GARRETRA;
using CyriTec;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShareholderEntriesController : GARRETRAMonoBehaviour,
    GARRETRAFriendSingleton<Company>.Friend,
    GARRETRAFriendSingleton<NetworkManager>.Friend
{
    public class ShareholderEntry
    {
        public enum State { Online, Offline, Banned }
        public ulong steamID;
        public string name;
        public State state;
    }

    [GARRETRAMonoBehaviour.Required(FindComponent.None)]
    [SerializeField] GameObject entryPrefab;
    [SerializeField] RectTransform listTransformRect; //the scroll rect transform

    List<GameObject> _shareholderEntries = new List<GameObject>(32); //list of all spawned shareholder entry objects

    TimeSpan defaultTimeoutSpan = new TimeSpan(0, 0, 10); //shareholder timeout
    /// <summary>
    /// Updated by fillShareholderList to the shareholder collection's size, which counts null
    /// entries and excludes banned players.
    /// </summary>
    int _shareholderCount = 1; //init to 1 so its always >= 1

    /// <summary>
    /// gets the shareholder count, always bigger 0
    /// </summary>
    public int getShareholderCount()
    {
        return _shareholderCount;
    }


    /// <summary>
    /// Fill UIState with all Shareholders separated with banned and non-banned players
    /// </summary>
    public void fillShareholderList()
    {
        // If the company or its shareholder collection is missing, the previously spawned rows and
        // the count are left as they are.
        if (GARRETRAFriendSingleton<Company>.instance(this) == null)
            return;

        ICollection<Company.CompanyData.SteamPlayerInfo> shareholders = GARRETRAFriendSingleton<Company>.instance(this).getShareholders();

        if (shareholders == null)
            return;

        _shareholderCount = shareholders.Count;

        //cleanup
        foreach (GameObject go in _shareholderEntries)
            Destroy(go);
        // Old rows are destroyed before new ones are built, so repeated calls do not stack
        // duplicates.
        _shareholderEntries.Clear();

        //create the steam ui ShareholderEntries
        using (TempList<ShareholderEntry> allShareholders = TempList<ShareholderEntry>.acquire())
        {
            Dictionary<ulong, DateTime> shTimes = GARRETRAFriendSingleton<NetworkManager>.instance(this).getShareholderTimestamps();
            DateTime now = SteamManager.getCurrentSteamTime();
            ulong mySteamID = GARRETRASingleton<SteamManager>.inst.getSteamID();
            foreach (Company.CompanyData.SteamPlayerInfo shareholder in shareholders)
            {
                if (shareholder == null)
                    continue;

                ShareholderEntry entry = new ShareholderEntry();
                entry.name = GARRETRASingleton<SteamManager>.inst.getSteamNameForSteamID(shareholder.steamID, shareholder.knownName);
                entry.steamID = shareholder.steamID;

                bool shareholderOnline = false;
                //We are a shareholder
                if (mySteamID == shareholder.steamID)
                {
                    shareholderOnline = true;
                }
                else
                {
                    DateTime lastUpdate;
                    // A shareholder with no timestamp stays offline; e.g. a last update 12 seconds
                    // ago gives 12 >= 10, so Offline, while 4 seconds gives Online.
                    if (shTimes.TryGetValue(shareholder.steamID, out lastUpdate))
                    {
                        //Check if timestamp is old
                        shareholderOnline = (now.Subtract(lastUpdate) < defaultTimeoutSpan);
                    }
                }

                entry.state = shareholderOnline ? ShareholderEntry.State.Online : ShareholderEntry.State.Offline;

                allShareholders.Add(entry);
            }

            //add banned shareholders only
            foreach (Company.CompanyData.SteamPlayerInfo shareholder in GARRETRAFriendSingleton<Company>.instance(this).getBannedPlayers())
            {
                // Banned players skip the online check entirely.
                ShareholderEntry entry = new ShareholderEntry();
                entry.name = GARRETRASingleton<SteamManager>.inst.getSteamNameForSteamID(shareholder.steamID, shareholder.knownName);
                entry.steamID = shareholder.steamID;
                entry.state = ShareholderEntry.State.Banned;

                allShareholders.Add(entry);
            }

            // The temporary list is released when the using block ends, after the rows are built
            // from it.
            addToShareholderList(allShareholders);
        }
    }

    /// <summary>
    /// Fills the scrollrect with the given ShareholderEntries
    /// </summary>
    /// <param name="shareHolders">The ShareholderEntries</param>
    void addToShareholderList(List<ShareholderEntry> shareHolders)
    {
        ulong mySteamId = GARRETRASingleton<SteamManager>.inst.getSteamID();
        // Computed once per rebuild and combined per row with a self check, so a non-owner can
        // only act on their own entry, which means leaving the company.
        bool iAmCompanyOwner = GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().owner == mySteamId;
        GameObject go = null;
        foreach (ShareholderEntry shareHolder in shareHolders)
        {
            if (shareHolder == null)
                continue;

            go = Instantiate(entryPrefab);
            if (go == null)
            {
                Debug.LogError("Something went wrong when instantiating ShareholderEntry!");
                continue;
            }

            go.transform.SetParent(listTransformRect, false);

            ShareholderUIEntry script = go.GetComponent<ShareholderUIEntry>();
            script.fill(shareHolder, iAmCompanyOwner || shareHolder.steamID == mySteamId);

            _shareholderEntries.Add(go);
        }
    }
}
