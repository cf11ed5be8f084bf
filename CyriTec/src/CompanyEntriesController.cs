/*
 * Builds and drives a horizontal carousel of company cards for the companies menu. fillEntries
 * reads every save header in the saves folder, creates one card per save ordered newest first, and
 * appends a final new-company card, so each card's item index equals its position in the list.
 * Clicks and scroll input go through notifyClicked, which moves the selection and animates the
 * container with a coroutine. For saves marked as shared, a repeating timer connects to the
 * network and watches the connection state. It then joins each save's room in turn and reads its
 * company data to refresh that card, leaving the room before moving to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CompanyEntriesController : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<NetworkManager>.Friend {

    /// <summary>
    /// The numeric value is the sign of the horizontal step applied to the container in
    /// scrollToItem, so moving to a higher index shifts the cards left (-1).
    /// </summary>
    public enum ScrollMode { ScrollLeft = -1, ScrollRight = 1 }

    [SerializeField]
    private GameObject newCompanyCardPrefab;
    [SerializeField]
    private GameObject companyCardPrefab;
    [SerializeField]
    private RectTransform companyCardsContainer;

    public float horizontalSpacing = 50;
    public float scrollSpeed = 1f;

    [SerializeField]
    private OnlineCompanyUpdateDisplay onlineCompanyUpdateDisplay;


    /// <summary>
    /// Index into _companyEntries of the selected card; fillEntries resets it to 0, and
    /// notifyClicked sets it to the clicked card's item index.
    /// </summary>
    private int _currentSelectedItemIndex;
    private Coroutine scrollingRoutine;


    /// <summary>
    /// Kept as IEnumerator references so a later run of updateOnlineCompanies or
    /// stopOnlineCompanyUpdate can stop the running instance before starting a new one.
    /// </summary>
    private IEnumerator _updateOnlineCompaniesRoutine = null;
    private IEnumerator _updatePhotonConnectionRoutine = null;

    /// <summary>
    /// Shared with onJoinedRoom: the card whose room is being joined, and the flag the update
    /// coroutine waits on. The flag is cleared before each room request and set again on every path
    /// of the callback that returns.
    /// </summary>
    private LoadedCompanyEntry _currentOnlineUpdatingCompanyEntry;
    private bool _proceedUpdatingNextOnlineCompany;

    private List<GameObject> _companyEntryGOs = new List<GameObject>();
    private List<CompanyEntry> _companyEntries = new List<CompanyEntry>();

    /// <summary>
    /// Holds only saves whose header is shared, each paired with its header so the room name and
    /// actor number are at hand when updating.
    /// </summary>
    private List<Pair<LoadedCompanyEntry, CompanySaveGameHeader>> _onlineCompanyEntries = new List<Pair<LoadedCompanyEntry, CompanySaveGameHeader>>();

    /// <summary>
    /// Container position captured on awake and restored on every fill, so selection index 0 lines
    /// up with the first card.
    /// </summary>
    private Vector2 _startContainerPos = Vector.Zero2;

    /// <summary>
    /// Room name of the current request; onJoinedRoom compares against it so that a join of any
    /// other room does not update the card.
    /// </summary>
    private string _expectedRoomName = string.Empty;

    protected override void onAwake() {
        this._startContainerPos = this.companyCardsContainer.anchoredPosition;
        this.onlineCompanyUpdateDisplay.setEnabled(false);
    }

    /// <summary>
    /// Scroll input moves the selection by one card, clamped to the first and last entry; with 3
    /// saves plus the new-company card, scrolling forward from index 3 stays at 3. Passing the
    /// already selected entry makes notifyClicked do nothing.
    /// </summary>
    public void Update() {
        if (this._companyEntries.Count == 0) {
            return;
        }

        // Positive scroll selects the previous card, negative scroll the next one.
        if (InputSetup.GetAxis("Scroll") > 0) {
            this.notifyClicked(_companyEntries[Mathf.Max(0, this._currentSelectedItemIndex - 1)]);
        } else if (InputSetup.GetAxis("Scroll") < 0) {
            this.notifyClicked(_companyEntries[Mathf.Min(this._currentSelectedItemIndex + 1, this._companyEntries.Count - 1)]);
        }
    }

    /// <summary>
    /// Can be called repeatedly: earlier card objects are destroyed, and all three lists and the
    /// repeating online update are cleared first, so indices restart at 0.
    /// </summary>
    public void fillEntries() {
        foreach (var go in this._companyEntryGOs) {
            Destroy(go);
        }

        this._companyEntryGOs.Clear();
        this._companyEntries.Clear();
        this._onlineCompanyEntries.Clear();

        if(this.IsInvoking(nameof(updateOnlineCompanies))) {
            this.CancelInvoke(updateOnlineCompanies);
        }


        if (!Directory.Exists(BUSSaveGamesManager.getSavesPath())) {
            Directory.CreateDirectory((BUSSaveGamesManager.getSavesPath()));
        }

        // Only entries ending in .save are read; each header is collected together with its file's
        // last write time for sorting.
        string[] saveFileNames = Directory.GetFileSystemEntries(BUSSaveGamesManager.getSavesPath(), "*.save");

        List<Pair<CompanySaveGameHeader,DateTime>> savedHeaders = new List<Pair<CompanySaveGameHeader,DateTime>>();

        foreach (string saveFileName in saveFileNames) {
            // The loader receives the path from its last forward slash onward, with the slash
            // included.
            string nameForLoading = saveFileName.Substring(saveFileName.LastIndexOf("/"));
            CompanySaveGameHeader header = BUSSaveGamesManager.loadSaveGameHeader(nameForLoading);
            savedHeaders.Add(new Pair<CompanySaveGameHeader, DateTime>(header, Directory.GetLastWriteTime(saveFileName)));
        }

        // Comparing the second item against the first sorts descending by write time, so the most
        // recently written save gets index 0.
        savedHeaders.Sort((header1, header2) => header2.second.CompareTo(header1.second));


        int index = 0;

        foreach (var headerPair in savedHeaders) {
            GameObject entryGO = Instantiate(companyCardPrefab);

            LoadedCompanyEntry entry = entryGO.GetComponent<LoadedCompanyEntry>();
            entry.setEntriesController(this);
            entry.fill(headerPair.first, headerPair.second);
            entry.setItemIndex(index);

            RectTransform goTrans = entryGO.transform as RectTransform;
            goTrans.SetParent(this.companyCardsContainer, false);
            // Cards sit side by side at index times (card width plus spacing); with width 300 and
            // spacing 50, index 2 is placed at x = 700.
            goTrans.anchoredPosition = new Vector2(index * (goTrans.rect.width + this.horizontalSpacing), 0);

            this._companyEntryGOs.Add(entryGO);
            this._companyEntries.Add(entry);

            if (headerPair.first.isShared) {
                this._onlineCompanyEntries.Add(new Pair<LoadedCompanyEntry,CompanySaveGameHeader>(entry, headerPair.first));
            }

            index++;
        }


        //New game tile:

        GameObject newCompanyTileGO = Instantiate(newCompanyCardPrefab);

        // The new-company card takes the next index after all saves, so it is always last, and
        // with no saves it is index 0.
        NewCompanyEntry newCompanyEntry = newCompanyTileGO.GetComponent<NewCompanyEntry>();
        newCompanyEntry.setEntriesController(this);
        newCompanyEntry.setItemIndex(index);

        RectTransform newCompanyTileTrans = newCompanyTileGO.transform as RectTransform;
        newCompanyTileTrans.SetParent(this.companyCardsContainer, false);
        newCompanyTileTrans.anchoredPosition = new Vector2(index * newCompanyTileTrans.rect.width + index * this.horizontalSpacing, 0);

        this._companyEntryGOs.Add(newCompanyTileGO);
        this._companyEntries.Add(newCompanyEntry);

        // Selection and scroll position are reset together. Each card is then told whether it is
        // selected, which also starts its scale animation.
        this.companyCardsContainer.anchoredPosition = this._startContainerPos;
        this._currentSelectedItemIndex = 0;

        foreach (var entry in this._companyEntries) {
            entry.setSelected(entry.getItemIndex() == this._currentSelectedItemIndex);
        }

        // The first online refresh runs after one second, then every 60 seconds until a new fill
        // or stopOnlineCompanyUpdate cancels it.
        this.InvokeRepeating(updateOnlineCompanies, 1, 60);
    }

    /// <summary>
    /// Clicking the already selected card does nothing. Otherwise the old card is deselected and
    /// the direction comes from comparing indices. Any running scroll coroutine is stopped before a
    /// new one starts, so only one moves the container at a time.
    /// </summary>
    public void notifyClicked(CompanyEntry clickedEntry) {
        if (this._currentSelectedItemIndex != clickedEntry.getItemIndex()) {
            this._companyEntries[this._currentSelectedItemIndex].setSelected(false);

            ScrollMode scrollMode;

            if (this._currentSelectedItemIndex < clickedEntry.getItemIndex()) {
                scrollMode = ScrollMode.ScrollLeft;
            } else {
                scrollMode = ScrollMode.ScrollRight;
            }

            this._currentSelectedItemIndex = clickedEntry.getItemIndex();
            this._companyEntries[this._currentSelectedItemIndex].setSelected(true);

            if (scrollingRoutine != null) {
                this.StopCoroutine(scrollingRoutine);
            }

            scrollingRoutine = this.StartCoroutine(scrollToItem(clickedEntry.getItemIndex(), scrollMode));
        }
    }

    /// <summary>
    /// Moves the container toward the clicked card's position each frame, and snaps to it once
    /// within 3 units.
    /// </summary>
    private IEnumerator scrollToItem(int clickedItemIndex, ScrollMode scrollMode) {
        // The target is the negated card offset, using the new-company card prefab width for every
        // card; width 300 and spacing 50 make index 2 a goal of -700.
        float goalPosition = -(clickedItemIndex * (this.newCompanyCardPrefab.transform as RectTransform).rect.width + clickedItemIndex * this.horizontalSpacing);
        while (Mathf.Abs(Mathf.Abs(this.companyCardsContainer.anchoredPosition.x) - Mathf.Abs(goalPosition)) > 3) {
            float distance = Mathf.Abs(Mathf.Abs(this.companyCardsContainer.anchoredPosition.x) - Mathf.Abs(goalPosition));

            Vector2 containerPos = this.companyCardsContainer.anchoredPosition;

            // The step is a third of the remaining distance, scaled by scrollSpeed and frame time,
            // so motion slows near the goal. The clamp raises any step below 3 up to 3, so the
            // loop keeps moving into the 3-unit stop band. Example: distance 700, speed 1 and a
            // 0.02 s frame give 4.67; distance 100 gives 0.67, which is raised to 3.
            float translation = this.scrollSpeed * distance / 3 * Time.deltaTime;
            float clampedTranslation = Mathf.Clamp(translation, 3, translation);
            containerPos.x += Mathf.Sign((int) scrollMode) * clampedTranslation;

            this.companyCardsContainer.anchoredPosition = containerPos;

            yield return new WaitForEndOfFrame();
        }

        // Sets x exactly to the goal and keeps y.
        this.companyCardsContainer.anchoredPosition = new Vector2(goalPosition, this.companyCardsContainer.anchoredPosition.y);

        yield return null;
    }

    /// <summary>
    /// Runs from the repeating timer and does nothing without shared saves. Otherwise it starts
    /// connecting and restarts the connection watcher. Unless a company join is under way, it also
    /// shows the progress display and restarts the sequential room updates.
    /// </summary>
    private void updateOnlineCompanies() {
        if(this._onlineCompanyEntries.Count == 0) {
            return;
        }

        GARRETRAFriendSingleton<NetworkManager>.instance<CompanyEntriesController>(this).connect();

        if (this._updatePhotonConnectionRoutine != null) {
            this.StopCoroutine(this._updatePhotonConnectionRoutine);
        }

        this._updatePhotonConnectionRoutine = updatePhotonConnectionCo();
        this.StartCoroutine(this._updatePhotonConnectionRoutine);

        if (GARRETRASingleton<SteamManager>.inst.isJoiningCompany()) {
            return;
        }

        this.onlineCompanyUpdateDisplay.setEnabled(true);

        if (this._updateOnlineCompaniesRoutine != null) {
            this.StopCoroutine(this._updateOnlineCompaniesRoutine);
        }

        this._updateOnlineCompaniesRoutine = updateOnlineCompaniesCo();
        this.StartCoroutine(this._updateOnlineCompaniesRoutine);
        
    }

    /// <summary>
    /// Visits shared cards one at a time. Each pass polls every 0.1 s until onJoinedRoom has
    /// released the previous request, then marks the card as updating and asks to create or join
    /// its room. A company join under way ends the loop early, and the display is hidden one second
    /// after the last request is issued.
    /// </summary>
    private IEnumerator updateOnlineCompaniesCo() {
        this._proceedUpdatingNextOnlineCompany = true;
        foreach (var onlineCompEntry in _onlineCompanyEntries) {
            while(!this._proceedUpdatingNextOnlineCompany) {
                yield return new WaitForSeconds(0.1f);
            }

            if (GARRETRASingleton<SteamManager>.inst.isJoiningCompany()) {
                break;
            }


            this._proceedUpdatingNextOnlineCompany = false;
            this._currentOnlineUpdatingCompanyEntry = onlineCompEntry.first;

            onlineCompEntry.first.setUpdating(true);

            // The callback is registered before the room request so the join result reaches
            // onJoinedRoom, which unregisters itself on each call.
            GARRETRAFriendSingleton<NetworkManager>.instance<CompanyEntriesController>(this).registerJoinedRoomCallback(this.onJoinedRoom);
            this._expectedRoomName = onlineCompEntry.second.photonRoomName;
            GARRETRAFriendSingleton<NetworkManager>.instance<CompanyEntriesController>(this).createOrJoinRoom(onlineCompEntry.second.photonRoomName, onlineCompEntry.second.photonRoomActorNo);
        }

        yield return new WaitForSeconds(1);
        this.onlineCompanyUpdateDisplay.setEnabled(false);
    }

    /// <summary>
    /// Polls the connection every 0.2 s and pushes the state to the shared cards and the display
    /// whenever it changes. Even when it has not changed, the state is pushed on every tenth poll.
    /// </summary>
    private IEnumerator updatePhotonConnectionCo() {
        yield return new WaitForSeconds(1);

        bool wasConnected = false;
        // Starting at 10 makes the first poll publish at once, since ++loopCount gives 11. After
        // that loopCount is 0, so an unchanged state is skipped on polls 1 through 9 and published
        // on the 10th, about every two seconds.
        int loopCount = 10;

        while (true) {
            bool isConnected = GARRETRAFriendSingleton<NetworkManager>.instance<CompanyEntriesController>(this).isConnectedOrConnectingToPhotonNetwork();
            if(wasConnected == isConnected && ++loopCount < 10) {
                yield return new WaitForSeconds(0.2f);
                continue;
            }

            loopCount = 0;

            wasConnected = isConnected;
            foreach (var onlineCompEntry in _onlineCompanyEntries) {
                onlineCompEntry.first.setCanLoadOnline(isConnected);
            }

            this.onlineCompanyUpdateDisplay.setConnectedToPhoton(isConnected);
            
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Handles the join result for the current card. Every path that returns sets the proceed flag,
    /// which releases updateOnlineCompaniesCo, and clears the card's updating state.
    /// </summary>
    private void onJoinedRoom(string roomName) {
        GARRETRAFriendSingleton<NetworkManager>.instance<CompanyEntriesController>(this).unregisterJoinedRoomCallback(this.onJoinedRoom);
        if (string.IsNullOrEmpty(roomName)) {
            this._proceedUpdatingNextOnlineCompany = true;
            this._currentOnlineUpdatingCompanyEntry.setUpdating(false);
            
        }

        // A join of any other room is left, unless a company join is under way, and the card is
        // skipped without being updated.
        if(roomName != this._expectedRoomName) {
            if (!GARRETRASingleton<SteamManager>.inst.isJoiningCompany()) {
                GARRETRAFriendSingleton<NetworkManager>.instance<CompanyEntriesController>(this).leaveRoom(string.Empty);
            }

            this._proceedUpdatingNextOnlineCompany = true;
            this._currentOnlineUpdatingCompanyEntry.setUpdating(false);
            return;
        }

        // Company data comes from the room's compressed "companyData" custom property. If reading
        // or deserializing it fails, the error is logged and the card is skipped.
        Company.CompanyData data = null;
        try {
            data = GARRETRASerializer.DeserializeCompressed<Company.CompanyData>(GARRETRAFriendSingleton<NetworkManager>.instance<CompanyEntriesController>(this).getCustomProperty<byte[]>("companyData"));
        } catch (Exception e) {
            Debug.Log("An error occured getting the company data while updating");
            Debug.LogException(e);
            this._proceedUpdatingNextOnlineCompany = true;
            this._currentOnlineUpdatingCompanyEntry.setUpdating(false);
            return;
        }

        this._currentOnlineUpdatingCompanyEntry.updateForOnlineCompany(data);

        // The room is left after reading, so the next card's room can be joined.
        GARRETRAFriendSingleton<NetworkManager>.instance<CompanyEntriesController>(this).leaveRoom(string.Empty);

        this._proceedUpdatingNextOnlineCompany = true;
        this._currentOnlineUpdatingCompanyEntry.setUpdating(false);
    }

    /// <summary>
    /// Stops the sequential room updates and the repeating timer, drops the join callback, and
    /// leaves any room currently joined.
    /// </summary>
    public void stopOnlineCompanyUpdate() {
        if (this._updateOnlineCompaniesRoutine != null) {
            this.StopCoroutine(this._updateOnlineCompaniesRoutine);
        }

        GARRETRAFriendSingleton<NetworkManager>.instance<CompanyEntriesController>(this).unregisterJoinedRoomCallback(this.onJoinedRoom);

        if (GARRETRAFriendSingleton<NetworkManager>.instance<CompanyEntriesController>(this).isConnectedToPhotonRoom()) {
            GARRETRAFriendSingleton<NetworkManager>.instance<CompanyEntriesController>(this).leaveRoom(string.Empty);
        }

        this._updateOnlineCompaniesRoutine = null;   

        if (this.IsInvoking(nameof(updateOnlineCompanies))) {
            this.CancelInvoke(updateOnlineCompanies);
        }
    }

}
