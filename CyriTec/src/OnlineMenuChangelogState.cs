/*
 * Shows the company's changelog lines as a scrollable list of prefab entries. The list is rebuilt
 * from the company data when the menu is entered and whenever the network manager reports an event
 * other than code 6. While the state is active it is registered as a network listener, and it
 * unregisters on leave. After each rebuild a coroutine waits for the end of the frame and then
 * pins the scroll view to the bottom; on network events this happens only when the user was
 * already near the bottom.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using CyriTec;


public class OnlineMenuChangelogState : BasicMenuState, INetworkListener, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend
{
    [SerializeField]
    private ScrollRect changelogScrollRect;

    [SerializeField]
    private Transform changelogListTransform;

    [SerializeField]
    private GameObject changelogEntryPrefab;

    private List<GameObject> _goEntries = new List<GameObject>();

    private List<GARRETRALocaKey> _actionKeys;

    protected override void onAwake()
    {
        base.onAwake();
        loadActionKeys();
    }

    public void loadActionKeys()
    {
        // The lookup runs once; later calls keep the list from the first call.
        if(_actionKeys == null)
        {
            _actionKeys = GARRETRALocaKey.getKeysStartingWith("changelog_");
        }
    }

    #region BasicMenuState Implementation
    protected override void onEnter()
    {
        updateChangelogMessages();
        StartCoroutine(scrollDownAfterUpdateCo());

        GARRETRAFriendSingleton<NetworkManager>.instance(this).addListener(this);
    }

    protected override void onLeave()
    {
        GARRETRAFriendSingleton<NetworkManager>.instance(this).removeListener(this);
    }
    #endregion

    #region INetworkListener Implementation
    public void OnEvent(byte eventCode, Dictionary<byte, object> eventData)
    {
        if(eventCode != 6)
        {
            // In a Unity ScrollRect 0 is the bottom, so a value below 0.1 means within the last
            // tenth of the scroll range. It is read before the rebuild changes the content height.
            bool wasAtBottom = changelogScrollRect.verticalNormalizedPosition < 0.1f;

            updateChangelogMessages();

            if(wasAtBottom)
            {
                StartCoroutine(scrollDownAfterUpdateCo());
            }
        }
    }
    #endregion

    private void updateChangelogMessages()
    {
        if (changelogEntryPrefab == null)
        {
            Debug.LogWarning("EntryPrefab not set!");
            return;
        }

        // Every entry from the last rebuild is destroyed so lines are not duplicated.
        foreach (var go in _goEntries)
        {
            Destroy(go);
        }

        _goEntries.Clear();

        GameObject entry = null;
        foreach (var log in GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().changelogLines)
        {
            // Null lines are skipped and produce no entry.
            if (log == null)
                continue;

            entry = Instantiate(changelogEntryPrefab);

            if (entry == null)
            {
                Debug.LogError("Something went wrong when instantiating BusEntry!");
                continue;
            }


            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the new parent.
            entry.transform.SetParent(changelogListTransform, false);
            var entryScript = entry.GetComponent<ChangelogUIEntry>();
            entryScript.fill(log);

            _goEntries.Add(entry);
        }
    }

    IEnumerator scrollDownAfterUpdateCo()
    {
        // Waiting lets the layout take in the new entries first; set earlier, the position would
        // apply to the old content size.
        yield return new WaitForEndOfFrame();
        changelogScrollRect.verticalNormalizedPosition = 0;
    }
}
