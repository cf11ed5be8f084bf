/*
 * Shows the company's online job offers as CompanyJobOfferEntry rows. On enable it requests the
 * jobs only when the company is shared and online; otherwise it destroys any existing rows. Each
 * request is one-shot: refreshList registers fillList before calling viewJobs, and fillList
 * unregisters itself on arrival and rebuilds every row. Deleting follows the same pattern, with
 * onJobDeleted unregistering and then refreshing the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CompanyOffersEntriesController is a UI management class to create and update lists of entries.
/// </summary>
public class CompanyOffersEntriesController : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend {

    #region SerializedMembers
    [SerializeField]
    private GameObject entryPrefab = null;

    [SerializeField]
    private RectTransform entriesContainer = null;
    #endregion

    private List<GameObject> _goEntries = new List<GameObject>();

    protected override void onEnable() {
        base.onEnable();
        if(instance<Company>(this).isSharedAndOnline()) {
            refreshList();
        } else {
            foreach(var go in _goEntries) {
                Destroy(go);
            }
            _goEntries.Clear();
        }
    }

    public void refreshList() {
        // The callback is registered before the request is sent so the reply finds fillList
        // subscribed.
        instance<NetworkManager>(this).registerJobOfferReceivedCallback(fillList);
        instance<NetworkManager>(this).viewJobs(false, true);
    }

    private void fillList(List<NetworkManager.OnlineJobOffer> jobList) {
        instance<NetworkManager>(this).unregisterJobOfferReceivedCallback(fillList);
        foreach(var entry in _goEntries) {
            Destroy(entry);
        }
        _goEntries.Clear();
        foreach(var offerInfo in jobList) {
            GameObject jobOfferEntry = Instantiate(entryPrefab);
            var entry = jobOfferEntry.GetComponent<CompanyJobOfferEntry>();
            entry.fill(offerInfo.offerName, offerInfo.jobId, this);
            // Passing false keeps the prefab's local layout values instead of adjusting them to
            // preserve its world position.
            jobOfferEntry.transform.SetParent(entriesContainer, false);
            _goEntries.Add(jobOfferEntry);
        }
    }

    public void notifyDelete(int jobId) {
        instance<NetworkManager>(this).registerJobDeletedCallback(onJobDeleted);
        instance<NetworkManager>(this).deleteJobOffer(jobId);
    }

    private void onJobDeleted() {
        instance<NetworkManager>(this).unregisterJobDeletedCallback(onJobDeleted);
        refreshList();
    }
}
