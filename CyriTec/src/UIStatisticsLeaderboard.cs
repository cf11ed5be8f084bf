/*
 * Holds the widgets of one statistics leaderboard panel and builds its rows. Callers set the icon,
 * title, description and date range text, and fetch the scroll buttons to attach handlers. They
 * pass lists of string triples, each of which becomes one instantiated row under the global or
 * friends container. Created rows are tracked per list so clearEntries can destroy them; filling
 * only appends, so clearing first avoids duplicate rows.
 */
using System.Collections.Generic;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

public class UIStatisticsLeaderboard : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend
{
    [SerializeField]
    private Image leaderboardIcon;

    [SerializeField]
    private Text leaderboardTitle;

    [SerializeField]
    private Text leaderboardDescription;

    [SerializeField]
    private Text displayedTimespan;

    [SerializeField]
    private RectTransform globalLeaderboardList;

    [SerializeField]
    private RectTransform friendsLeaderboardList;

    [SerializeField]
    private GameObject leaderboardEntryPrefab;

    [SerializeField]
    private UIButton scrollLeftButton;

    [SerializeField]
    private UIButton scrollRightButton;

    [SerializeField]
    private GameObject updatingOverlay;

    /// <summary>
    /// Rows created by fillEntries, kept so clearEntries can destroy them.
    /// </summary>
    private List<GameObject> _goGlobalEntries = new List<GameObject>();

    private List<GameObject> _goFriendsEntries = new List<GameObject>();

    protected override void onAwake()
    {
    }

    public UIButton getLeftScrollButton()
    {
        return scrollLeftButton;
    }

    public UIButton getRightScrollButton()
    {
        return scrollRightButton;
    }

    public void showScrollButtons(bool scrollable)
    {
        if (scrollLeftButton != null)
        {
            scrollLeftButton.gameObject.SetActive(scrollable);
        }
        if (scrollRightButton != null)
        {
            scrollRightButton.gameObject.SetActive(scrollable);
        }
    }

    /// <summary>
    /// The title arrives already localized, while the description is passed as a key and localized
    /// here.
    /// </summary>
    public void setup(Sprite image, string title, GARRETRALocaKey descriptionID)
    {
        leaderboardIcon.sprite = image;
        leaderboardTitle.text = title;
        leaderboardDescription.text = descriptionID.localized;
    }

    public void fillFriendsEntries(List<Triple<string, string, string>> friendsEntries)
    {
        fillEntries(friendsEntries, friendsLeaderboardList, _goFriendsEntries);
    }

    public void fillGlobalEntries(List<Triple<string, string, string>> globalEntries)
    {
        fillEntries(globalEntries, globalLeaderboardList, _goGlobalEntries);
    }

    private void fillEntries(List<Triple<string, string, string>> entries, RectTransform container, List<GameObject> goEntries)
    {
        // A null or empty list leaves the existing rows untouched.
        if (entries == null || entries.Count == 0)
        {
            return;
        }
        GameObject gameObject = null;
        foreach (Triple<string, string, string> entry in entries)
        {
            // Null entries are skipped, and a failed instantiation is logged and skipped, so the
            // row count can be lower than the entry count.
            if (entry != null)
            {
                gameObject = UnityEngine.Object.Instantiate(leaderboardEntryPrefab);
                if (gameObject == null)
                {
                    Debug.LogError("Something went wrong when instantiating StatisticsLeaderboardEntry!", base.gameObject);
                    continue;
                }
                // worldPositionStays false keeps the prefab's local layout values under the
                // container instead of preserving its world placement.
                gameObject.transform.SetParent(container, worldPositionStays: false);
                UIStatisticsLeaderboardEntry component = gameObject.GetComponent<UIStatisticsLeaderboardEntry>();
                // The triple holds name, rank, score in that order, while setup takes rank, name,
                // score, hence the reordering.
                component.setup(entry.second, entry.first, entry.third);
                goEntries.Add(gameObject);
            }
        }
    }

    /// <summary>
    /// Destroys the rows of both lists and empties both tracking lists.
    /// </summary>
    public void clearEntries()
    {
        foreach (GameObject goGlobalEntry in _goGlobalEntries)
        {
            UnityEngine.Object.Destroy(goGlobalEntry);
        }
        _goGlobalEntries.Clear();
        foreach (GameObject goFriendsEntry in _goFriendsEntries)
        {
            UnityEngine.Object.Destroy(goFriendsEntry);
        }
        _goFriendsEntries.Clear();
    }

    public void setDisplayedTimespan(string dispTimespan)
    {
        displayedTimespan.text = dispTimespan;
    }

    public GameObject getUpdatingOverlay()
    {
        return updatingOverlay;
    }
}
