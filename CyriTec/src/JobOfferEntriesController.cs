/*
 * Lists online job offers on a tablet screen and lets the player pick one to drive. The global or
 * friends toggle clears the list and locks both toggles. It then starts a coroutine that waits for
 * the network manager to be idle, registers a callback and requests offers. The callback unlocks
 * the toggles, stores the offers statically and spawns one row per offer. A row reports its
 * selection through setSelectedOffer, which draws that offer's route and enables the drive button;
 * drawn routes are destroyed on every show, hide and new selection.
 */
using System.Collections;
using System.Collections.Generic;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

public class JobOfferEntriesController : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<NetworkManager>.Friend
{
    [SerializeField]
    private GameObject entryPrefab;
    [SerializeField]
    private UIBusToggle globalToggle;
    [SerializeField]
    private UIBusToggle friendsToggle;
    [SerializeField]
    private UIButton driveButton;
    [SerializeField]
    private RectTransform listTransform;
    [SerializeField]
    private ToggleGroup offersToggleGroup;

    /// <summary>
    /// Set from the moment a load starts until its callback arrives; both click handlers ignore
    /// clicks while it is set, so only one request from this screen is pending at a time.
    /// </summary>
    private bool _currentlyLoadingOffers;
    private NetworkManager.OnlineJobOffer _selectedOffer;

    private TabletMenuRouteState _routeState;
    private List<GameObject> _goEntries = new List<GameObject>();

    public void setActive(bool active)
    {
        // Found lazily on first call. The search includes inactive objects and takes the first
        // match, so this object or a parent must carry a TabletMenuRouteState.
        if (_routeState == null)
        {
            _routeState = GetComponentsInParent<TabletMenuRouteState>(true)[0];
        }

        gameObject.SetActive(active);

        _routeState.destroyAllRoutes();

        if (active)
        {
            globalToggle.registerOnInput(handleGlobalClicked);
            friendsToggle.registerOnInput(handleFriendsClicked);
            driveButton.registerOnInput(handleDriveClicked);

            // Stays off until setSelectedOffer receives a non-null offer.
            driveButton.setInteractable(false);

            globalToggle.setSelected(true);
            friendsToggle.setSelected(false);
        }
        else
        {
            globalToggle.unregisterOnInput(handleGlobalClicked); 
            friendsToggle.unregisterOnInput(handleFriendsClicked);
            driveButton.unregisterOnInput(handleDriveClicked); 
        }
    }

    private void clearEntries()
    {
        foreach (GameObject go in _goEntries)
            Destroy(go);
        _goEntries.Clear();
    }

    private void handleGlobalClicked(bool state)
    {
        if(state && !_currentlyLoadingOffers)
        {
            _currentlyLoadingOffers = true;
            clearEntries();
            friendsToggle.setInteractable(false);
            // Both toggles stay locked until receivedOffersCallback re-enables them.
            globalToggle.setInteractable(false);

            StartCoroutine(sendJobOfferRequest(false));
        }
    }
    private void handleFriendsClicked(bool state)
    {
        if(state && !_currentlyLoadingOffers)
        {
            _currentlyLoadingOffers = true;
            clearEntries();
            friendsToggle.setInteractable(false);
            globalToggle.setInteractable(false);

            StartCoroutine(sendJobOfferRequest(true));
        }
    }

    private IEnumerator sendJobOfferRequest(bool friendsOnly, bool companyOnly = false)
    {
        // Another request may still be in flight. Polling once per frame until it finishes means
        // this callback is not yet registered while that earlier reply arrives.
        while (GARRETRAFriendSingleton<NetworkManager>.instance(this).isRetrievingJobOffers())
        {
            yield return new WaitForEndOfFrame();
        }

        // Registering before the request is sent means the callback is in place whenever the reply
        // comes.
        GARRETRAFriendSingleton<NetworkManager>.instance(this).registerJobOfferReceivedCallback(receivedOffersCallback);
        GARRETRAFriendSingleton<NetworkManager>.instance(this).viewJobs(friendsOnly, companyOnly);
    }

    private void handleDriveClicked(byte value)
    {
        if(_selectedOffer != null)
        {
            // The byte input value is not used; only the selected offer's job id is passed on.
            _routeState.prepareToDriveRoute(_selectedOffer.jobId, false);
        }
    }

    public class JobOffersEntry
    {
        public string offerName;
        public string routeName;
        public int stopCount;
        public NetworkManager.OnlineJobOffer jobOffer;
    }

    /// <summary>
    /// Static, so getBusStopsForID works without an instance. It holds only the most recent
    /// response, replaced on each callback.
    /// </summary>
    private static List<NetworkManager.OnlineJobOffer> _offersList;

private void receivedOffersCallback(List<NetworkManager.OnlineJobOffer> jobList)
{
        // Unregister the callback
        GARRETRAFriendSingleton<NetworkManager>.instance(this).unregisterJobOfferReceivedCallback(receivedOffersCallback);

        // We are no longer loading!
        _currentlyLoadingOffers = false;

        // The toggles are unlocked and the list is stored before the prefab check, so a missing
        // prefab still ends the loading state, just without rows.
        friendsToggle.setInteractable(true);
        globalToggle.setInteractable(true);

        List<JobOffersEntry> entries = new List<JobOffersEntry>();

        _offersList = jobList;

        foreach (var entry in jobList)
        {
            JobOffersEntry jobOffersEntry = new JobOffersEntry();
            jobOffersEntry.stopCount = entry.busStops.Length;
            jobOffersEntry.offerName = entry.offerName;       
            jobOffersEntry.routeName = entry.routeName;    
            jobOffersEntry.jobOffer = entry;

            entries.Add(jobOffersEntry);
        }

        // Setting up the entries
        if (entryPrefab == null)
        {
            Debug.LogWarning("EntryPrefab not set!");
            return;
        }
        if (entries.Count == 0)
        {
            return;
        }
        foreach (JobOffersEntry entry in entries)
        {
            if (entry == null)
            {
                continue;
            }
            GameObject busEntry = Instantiate<GameObject>(entryPrefab);
            if (busEntry == null)
            {
                Debug.LogError("Something went wrong when instantiating BusEntry!");
                continue;
            }
            // Passing false keeps the prefab's local layout values rather than preserving its
            // world position under the list.
            busEntry.transform.SetParent(listTransform, false);
            JobOfferUIEntry slot = busEntry.GetComponent<JobOfferUIEntry>();
            slot.fill(entry, this);
            slot.setToggleGroup(offersToggleGroup);
            // Tracked so the next load's clearEntries can destroy it.
            _goEntries.Add(busEntry);
        }
    }

    public void setSelectedOffer(NetworkManager.OnlineJobOffer selectedOffer)
    {
        _selectedOffer = selectedOffer;
        _routeState.destroyAllRoutes();
        driveButton.setInteractable(_selectedOffer != null);
        if (_selectedOffer != null)
        {
            // Copied into a new list so reversing never changes the offer's own array. For stops
            // 3, 7, 9 with reverseRoute set, the drawn order is 9, 7, 3.
            List<int> stops = new List<int>(_selectedOffer.busStops);
            if (_selectedOffer.reverseRoute)
            {
                stops.Reverse();
            }
            _routeState.calculateAndDrawRoute(-1, stops, Color.green, 0f);
        }
    }

    public static int[] getBusStopsForID(int onlineID)
    {
        // Linear search returning the first offer with a matching job id. It relies on a response
        // already having been stored in _offersList.
        var offer = _offersList.Find(x => {
            return x.jobId == onlineID;
        });

        return offer.busStops;
    }
}
