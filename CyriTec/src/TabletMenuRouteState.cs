/*
 * Drives the tablet's route planner screen. It places a button for each bus stop on the map, draws
 * each company route in a colour with a list entry, and lets the player select, create, edit,
 * save, delete and drive routes, assign drivers and post job offers. The selection is stored as a
 * route ID; selecting a route numbers its stops, highlights its line and list entry, and refreshes
 * the driver, stop and statistics panels. Editing works on a clone of the stored route, made after
 * the company locks it; saving writes the clone back and unlocks it, while cancelling unlocks and
 * redraws from the stored data. Most changes to company data run inside performSyncedOperation
 * coroutines, and when the company is shared and online a RouteStateUpdated event is sent
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using CyriTec;
using System.Collections.Generic;
using System.Collections;
using Rewired;
using UnityEngine.EventSystems;
using System.Linq;
using MantisConnect;

public class TabletMenuRouteState : BasicMenuMapState, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend
{
    [Header("-= Tablet Menu Route State =-")]
    [SerializeField]
    private UIBusToggle plannerToggle;
    [SerializeField]
    private UIBusToggle offersToggle;
    [SerializeField]
    private GameObject routeSidebar;
    [SerializeField]
    private GameObject offersSidebar;
    [SerializeField]
    private GameObject routeEditSidebar;
    [SerializeField]
    private JobOfferEntriesController jobOffersController;

    [Header("Busstops")]
    public RectTransform busstopContainer;
    public GameObject busstopElementPrefab;

    [Header("Route Information")]
    public RectTransform listContainer;
    public GameObject listElementPrefab;
	public Text bestMoney;
	public Text bestMoneyBy;
    public Slider bestReputation;
    public Text bestReputationBy;
    public Text tickMoney;
	public Text routeDuration;
    public Text routeBusInterval;
    public GameObject notDrivenDisclaimer;

    public Text editRouteDuration;
    public Text editRouteBusInterval;

    [Header("Busstop List")]
    public RectTransform busstopListContainer;
    public GameObject busstopListElementPrefab;

    [Header("Route Driver Assignment")]
    public RectTransform driverListContainer;
    public GameObject driverListElementPrefab;
    public UIButton addDriverButton;
    public Text assignedDriverCount;

    [Header("Route Interaction")]
    public UIButton createRouteButton;
    public UIButton saveRouteButton;
    public UIButton cancelRouteButton;
    public UIButton offerJobButton;
    public UIButton driveRouteButton;
    public UIButton busSelectButton;
    public UIToggle reverseCheckbox;
    public UIToggle quickStartCheckbox;

    [Header("Anchor")]
    public GameObject topAnchorDefault;
    public GameObject topAnchorEditMode;
    public GameObject bottomAnchor;

    /// <summary>
    /// Maps a route ID to its drawn map line. Entries can be null after updateUIRoute, so readers
    /// check for null before calling destroy.
    /// </summary>
    private Dictionary<int, UIRoute> _routeDic = new Dictionary<int, UIRoute>();
    /// <summary>
    /// Maps a bus stop ID to its map button. Entries are only added, by initBusstopButtons, and are
    /// never removed here.
    /// </summary>
    private Dictionary<int, BusstopButton> _busstopDic = new Dictionary<int, BusstopButton>();
    /// <summary>
    /// Maps a route ID to its entry in the route list. It is rebuilt with the list in
    /// drawRoutesFromCompanyData and cleared by clearRoutes.
    /// </summary>
    private Dictionary<int, RouteListElement> _routeListDic = new Dictionary<int, RouteListElement>();
    /// <summary>
    /// Holds a route ID, not a list position; -1 means no route is selected. LateUpdate reads it
    /// each frame to enable the drive, add-driver and offer buttons.
    /// </summary>
    private int _currentSelectedRouteIndex = -1;
    /// <summary>
    /// Counts the list entries so addToRouteList can size the list container as entry height times
    /// count.
    /// </summary>
    private int _routeListEntryCount;
    /// <summary>
    /// Read from the list prefab in drawRoutesFromCompanyData; it stays -1 until that runs.
    /// </summary>
    private float _routeListEntryHeight = -1;

    private bool _inEditMode = false;
    private bool _inJobOfferMode = false;
    /// <summary>
    /// Buttons of the selected route in stop order. Their 1-based position in this list is the
    /// number shown on each button while editing.
    /// </summary>
    private List<BusstopButton> _curRouteNodes = new List<BusstopButton>();
    /// <summary>
    /// Set when the route being edited was just created, so that cancelling deletes it instead of
    /// only unlocking it.
    /// </summary>
    private bool _currRouteIsNew;

    /// <summary>
    /// A clone of the stored route, edited in place until save or cancel. setRouteEditMode clears
    /// it on every call.
    /// </summary>
    Company.CompanyData.RouteInfo _currentEditingRoute = null;

    public bool inEditMode() { return _inEditMode; }
    public bool inJobOfferMode() { return _inJobOfferMode; }
    public void setSelectedRouteID(int selectedIndex) { _currentSelectedRouteIndex = selectedIndex; }
    public int getSelectedRouteID() { return _currentSelectedRouteIndex; }
    public Transform getBusStop(int id)
    {
        BusstopButton busstopButton;
        if (_busstopDic.TryGetValue(id, out busstopButton))
            return busstopButton.transform;
        return null;
    }

    /// <summary>
    /// Returns null outside edit mode even if a clone is still held.
    /// </summary>
    public Company.CompanyData.RouteInfo getEditingRoute()
    {
        if (_inEditMode)
            return _currentEditingRoute;

        return null;
    }

    public RouteListElement getRouteListElement(int routeID)
    {
        RouteListElement routeListElement;
        _routeListDic.TryGetValue(routeID, out routeListElement);

        // Uses Unity's object truth test, so a list element whose GameObject was destroyed also
        // yields null.
        if (routeListElement)
            return routeListElement;

        return null;
    }

    protected override void onAwake()
    {
        base.onAwake();
        // Hidden until onEnter so the stop buttons only show while this state is active.
        busstopContainer.gameObject.SetActive(false);
    }

    protected override void onEnable()
    {
        base.onEnable();

        // Starts the endless rescan of bus stops. onEnable can run again, which starts another
        // copy of the loop.
        StartCoroutine(slowUpdateCo());
    }

    protected override void onStart()
    {
        // Builds the stop buttons once at start; slowUpdateCo then adds any stops that appear
        // later.
        initBusstopButtons();
    }

    /// <summary>
    /// Debug overlay: while Left Alt is held, shows the map position under the mouse in the
    /// bottom-right corner.
    /// </summary>
    protected virtual void OnGUI()
    {
        if (!mapContainer.activeInHierarchy)
            return;

        if (Input.GetKey(KeyCode.LeftAlt))
        {
            GUI.color = Color.green;
            Vector3 position = getPositionOnMap(Input.mousePosition);
            // Moves the map's 2D vertical axis into z and zeroes y, so the label reads as a
            // position on the ground plane.
            position.z = position.y;
            position.y = 0;
            GUI.Label(new Rect(Screen.width - 150, Screen.height - 30, 130, 30), position.ToString());
        }
    }

    /// <summary>
    /// Rescans bus stops every 0.5 to 1 seconds, picked at random each pass, so that new stops get
    /// buttons and district visibility stays current.
    /// </summary>
    IEnumerator slowUpdateCo()
    {
        // Yields once first so the caller returns before the endless loop begins.
        yield return null;     // dont block the onEnable function since this never finishes
        while (true)
        {
            initBusstopButtons();
            yield return WaitForSecondsRT(UnityEngine.Random.Range(0.5f, 1.0f));
        }
    }

    /// <summary>
    /// Recomputes button states and anchors every frame from the selection, edit mode and company
    /// data, instead of updating them at each change.
    /// </summary>
    protected virtual void LateUpdate()
    {
		// Add-driver needs a selected route that the company says can still take drivers.
		addDriverButton.setInteractable(_currentSelectedRouteIndex >= 0 && GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).canDriversBeAssignedToRoute(_currentSelectedRouteIndex));
		driveRouteButton.gameObject.SetActive(!_inEditMode);
		topAnchorDefault.SetActive(!_inEditMode);
        topAnchorEditMode.SetActive(_inEditMode);
		bottomAnchor.SetActive(!_inEditMode);
		driveRouteButton.setInteractable(_currentSelectedRouteIndex >= 0);
        // Job offers require a shared company and a selected route.
        offerJobButton.setInteractable(GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getCompanyData().isShared&&_currentSelectedRouteIndex >= 0);
    }

    protected override void onEnter()
    {
        base.onEnter();

        busstopContainer.gameObject.SetActive(true);

        // Handlers registered here are removed again in onLeave.
        registerOnClick(onClick);
        createRouteButton.registerOnInput(onCreateRoutePressed);
        driveRouteButton.registerOnInput(onDriveRoutePressed);
        offerJobButton.registerOnInput(onJobOfferPressed);
        addDriverButton.registerOnInput(onAddDriverPressed);
        saveRouteButton.registerOnInput(onSavePressed);
        cancelRouteButton.registerOnInput(onCancelRouteEditPressed);
        offersToggle.registerOnInput(onOffersTogglePressed);

        // Resets the modes and the selection before the routes are drawn, so no state from a
        // previous visit survives.
        _inEditMode = false;
        _inJobOfferMode = false;
        resetCurrentRoute();
        plannerToggle.setStateWithoutCallbacks(true);
        jobOffersController.setActive(false);

        drawRoutesFromCompanyData();
        // Also clears _currentEditingRoute and shows the normal sidebar instead of the edit
        // sidebar.
        setRouteEditMode(false);

        // Display a notification that the company has been joined, if we just joined.
        if (Registry.loadingFreshJoinedCompanyFromMainMenu && GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).isCompanySavingOnline())
        {
            // Wait until the save operation has finished if it is currently running.
            GARRETRAFriendSingleton<NetworkManager>.instance<TabletMenuRouteState>(this).registerSaveFinishedCallback(companySaveFinished);
        }
        else if (Registry.loadingFreshJoinedCompanyFromMainMenu)
        {
            // Shows the dialogue right away because no online save is in progress.
            displayJoinedDialogue();
        }
    }

    /// <summary>
    /// Runs once, after an online save finishes. It unregisters itself first so a later save does
    /// not show the joined dialogue again.
    /// </summary>
    private void companySaveFinished()
    {
        GARRETRAFriendSingleton<NetworkManager>.instance<TabletMenuRouteState>(this).unregisterSaveFinishedCallback(companySaveFinished);
        StartCoroutine(displayJoinedDialogueCo());
    }

    IEnumerator displayJoinedDialogueCo()
    {
        // Wait for the end of the frame because the close animation
        // of the drive dialog is still running otherwise.
        yield return new WaitForEndOfFrame();

        // The Registry flag is cleared only when the player closes the dialogue, so it can appear
        // again until it is dismissed.
        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((res) => {
            Registry.loadingFreshJoinedCompanyFromMainMenu = false;            
        }, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_joinedCompany_title, BUSLocaKeys.dlg_joinedCompany_content, GARRETRASingleton<DialogueManager>.inst.shareholderJoinedBanner);
    }

    private void displayJoinedDialogue()
    {
        StartCoroutine(displayJoinedDialogueCo());
    }

    /// <summary>
    /// Rebuilds the route list and map lines from scratch for each route in the company data.
    /// Nothing is drawn if there is no company instance.
    /// </summary>
    private void drawRoutesFromCompanyData()
    {
        clearRoutes();

        if (GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this) != null)
        {
            List<Company.CompanyData.RouteInfo> busRoutes = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getCompanyData().busRoutes;

            // The list container height is later computed from this value, e.g. 40 units per entry
            // with 5 routes gives 200.
            _routeListEntryHeight = listElementPrefab.GetComponent<RectTransform>().rect.height;

            for (int i = 0; i < busRoutes.Count; ++i)
            {
                Company.CompanyData.RouteInfo ri = busRoutes[i];
                addToRouteList(ri);

                // Colour comes from the route ID, so a route keeps the same colour each time it is
                // redrawn.
                _routeDic[ri.ID] = calculateAndDrawRoute(ri.ID, ri.route, getRouteColor(ri), 0.0f);
            }
        }
    }

    /// <summary>
    /// Destroys the drawn lines and list entries and resets the count. Bus stop buttons are kept.
    /// </summary>
    private void clearRoutes()
    {
        foreach (int key in _routeDic.Keys)
            if (_routeDic[key] != null)
                _routeDic[key].destroy();

        _routeDic.Clear();
        listContainer.destroyChildren();
        _routeListDic.Clear();
        _routeListEntryCount = 0;
    }

    protected override void onLeave()
    {
        base.onLeave();

        unregisterOnClick(onClick);
        createRouteButton.unregisterOnInput(onCreateRoutePressed);
        driveRouteButton.unregisterOnInput(onDriveRoutePressed);
        offerJobButton.unregisterOnInput(onJobOfferPressed);
        addDriverButton.unregisterOnInput(onAddDriverPressed);
        saveRouteButton.unregisterOnInput(onSavePressed);
        cancelRouteButton.unregisterOnInput(onCancelRouteEditPressed);

        busstopContainer.gameObject.SetActive(false);
        // Tears down the map lines through the base class and then clears this class's own
        // bookkeeping.
        destroyAllRoutes();
        clearRoutes();
    }

    /// <summary>
    /// Leaving is allowed at once outside edit mode. In edit mode a Yes/No/Cancel dialogue offers
    /// to save or discard the route.
    /// </summary>
    public override bool _allowTransitionTo(BasicMenuState targetState, ref string reason)
    {
        if (!_inEditMode)
            return true;

        bool leaveState = false;
        string reasoning = string.Empty;

        // Yes (result 0) saves and No cancels the edit; both set leaveState. Close sets only the
        // reason text and keeps the state.
        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((res) =>
        {
            if (res == DialogueResult.Close)
            {
                reasoning = "Player canceled the state switch.";
                return;
            }
            else if (res == 0)
                onSavePressed(0);
            else
                onCancelRouteEditPressed(0);

            leaveState = true;
        }, GeneralDialogue.DialogueMode.YesNoCancel, BUSLocaKeys.dlg_saveRoute_title, BUSLocaKeys.dlg_saveRoute_content);

        // Returns the values held by the captured locals when openGeneralDialogue returns.
        reason = reasoning;
        return leaveState;
    }

    /// <summary>
    /// Adds a button for each bus stop that has an ID and no button yet, then shows or hides every
    /// button by district.
    /// </summary>
    private void initBusstopButtons()
    {
        if (busstopElementPrefab == null)
        {
            Debug.LogError("There is no prefab for the bus stop ui element defined!", gameObject);
            return;
        }

        IList<SmartBusstop> busstops = SmartBusstop.getAllBusstops();
        foreach (SmartBusstop bs in busstops)
        {
            BusStopID busstopID = bs.getBusstopID();
            // Stops without an ID get no button.
            if (busstopID == null)
                continue;

            BusstopButton bsb;
            if (!_busstopDic.TryGetValue(busstopID.getID(), out bsb))
            {
                      		GameObject busstopObject = ObjectPoolController.Instantiate(busstopElementPrefab);
                bsb = busstopObject.GetComponent<BusstopButton>();

                bsb.setBusstop(bs);
                bsb.registerOnInput(onBusstopClick);
                bsb.registerOnScroll(onScroll);
                bsb.setParent(busstopContainer, bs.getPosition());

                _busstopDic[busstopID.getID()] = bsb;
            }

            // This should be in NetworkController and GARRETRASingleton<Company> OnNetworkConnected() and OnNetworkDisconnect(). But has to happen after the busstops have been generated.
			bsb.gameObject.SetActive((int)busstopID.getDistrict() < GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getCompanyData().unlockedDistricts);
        }
    }

    /// <summary>
    /// Selects a route by ID. IDs below 1 clear the selection. In edit mode the clone being edited
    /// is shown no matter which ID was passed.
    /// </summary>
    private void switchRoute(int routeID)
    {
        if (routeID < 1 && GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this) != null)
        {
            resetCurrentRoute();
            return;
        }

        Company.CompanyData.RouteInfo ri = null;

        if (_inEditMode)
        {
            ri = _currentEditingRoute;
        }
        else
        { 
            ri = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getBusRoute(routeID);
        }

        // An ID unknown to the company leaves the current selection unchanged.
        if (ri != null)
        {
            switchRoute(ri);
        }
    }

    /// <summary>
    /// Makes the given route the selection. It renumbers the stop buttons, highlights the matching
    /// list entry and map line, and refreshes the driver, stop and statistics panels.
    /// </summary>
    private void switchRoute(Company.CompanyData.RouteInfo routeInfo)
    {
        _currentSelectedRouteIndex = routeInfo.ID;

        _curRouteNodes.Clear();

        // Clears the numbers of all stops first so stops of the previously selected route lose
        // theirs.
        foreach (BusstopButton busstopButton in _busstopDic.Values)
            busstopButton.setIndex(-1);

        setBusstopIndizes(routeInfo);

        foreach (RouteListElement element in _routeListDic.Values)
        {
            element.setHighlighted(element.getRouteID() == routeInfo.ID);
        }

        unhighlightRoutes();
        if (_routeDic.ContainsKey(routeInfo.ID) && _routeDic[routeInfo.ID] != null)
            _routeDic[routeInfo.ID].setHighlighted(true);

        updateDriverList();
        updateBusstopList();
        updateRouteInformation(routeInfo);
    }

    /// <summary>
    /// Numbers the stops of the route 1, 2, 3… by their position in the route. Stops without a
    /// button are skipped but still use a number: route [4, 9, 2] with no button for 9 gives 4 the
    /// number 1 and 2 the number 3.
    /// </summary>
    private void setBusstopIndizes(Company.CompanyData.RouteInfo routeInfo)
    {
        _curRouteNodes.Clear();

        for (int i = 0; i < routeInfo.route.Count; i++)
        {
            BusstopButton busstopButton;
            if (_busstopDic.TryGetValue(routeInfo.route[i], out busstopButton))
            {
                _curRouteNodes.Add(busstopButton);
                busstopButton.setIndex(i + 1);
            }
        }
    }

    /// <summary>
    /// Divides the route duration among the drivers; duration 30 with 3 drivers shows
    /// getFormatedTime(10) plus " min". With no drivers it shows "-".
    /// </summary>
    private string getBusInterval(float duration, int assignedDriverCount)
    {
        if (assignedDriverCount <= 0)
        {
            return "-";
        }
        else
        {
            return BUSHelper.getFormatedTime(duration / assignedDriverCount) + " min";
        }
    }

    /// <summary>
    /// Passing null blanks all fields. Otherwise a negative bestReputation marks a route that has
    /// never been driven: no best result is shown, earnings read "?", and the disclaimer is
    /// visible.
    /// </summary>
    private void updateRouteInformation(Company.CompanyData.RouteInfo routeInfo)
    {
        if (routeInfo == null)
        {
			tickMoney.text = bestMoney.text = routeDuration.text = routeBusInterval.text = "-";
			bestMoneyBy.text = bestReputationBy.text = string.Empty;
            bestReputation.gameObject.SetActive(false);
        }
        else
        {
            if (routeInfo.bestReputation >= 0)
            {
                bestMoney.text = routeInfo.bestMoney.toCurrency();
                // The player name appears only in shared online companies. An ID of ulong.MaxValue
                // means the best result came from a job offer, so that label is used instead of a
                // player name.
                bestMoneyBy.text = (GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).isSharedAndOnline() ? Language.Get(BUSLocaKeys.ui_bestResultBy_, routeInfo.bestMoneyBy == ulong.MaxValue ? Language.Get(BUSLocaKeys.ui_jobOffer) : GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getSteamNameFromID(routeInfo.bestMoneyBy)) : string.Empty);
                // Fills the slider as the share of the route's maximum reputation; e.g. 150 of 200
                // gives 0.75, and values above the maximum are clamped to 1.
                bestReputation.value = Mathf.Clamp01((float)routeInfo.bestReputation / (float)Company.maxExtrapolatedRouteReputation(routeInfo.route));
                bestReputationBy.text = (GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).isSharedAndOnline() ? Language.Get(BUSLocaKeys.ui_bestResultBy_, GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getSteamNameFromID(routeInfo.bestReputationBy)) : string.Empty);
                bestReputation.gameObject.SetActive(true);
            }
            else
            {
                bestMoney.text = "-";
                bestMoneyBy.text = bestReputationBy.text = string.Empty;
                bestReputation.gameObject.SetActive(false);
            }

            long moneyGain = 0;
            long reputationGain = 0;
            GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getRouteTickEarnings(routeInfo, out moneyGain, out reputationGain);

			tickMoney.text = routeInfo.bestReputation >= 0 ? moneyGain.toCurrency() : "?";
			routeDuration.text = BUSHelper.getFormatedTime(routeInfo.duration) + " min";
            routeBusInterval.text = getBusInterval(routeInfo.duration, routeInfo.assignedDrivers.Count);
        }

        if (notDrivenDisclaimer != null)
        {
            notDrivenDisclaimer.SetActive(routeInfo != null && routeInfo.bestReputation < 0);
        }
    }

    /// <summary>
    /// Runs the delete inside a synced company operation; negative IDs are ignored.
    /// </summary>
    public void deleteRouteWithIndex(int routeIndex)
    {
        if (routeIndex < 0)
            return;

        StartCoroutine(GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).performSyncedOperation(delegate ()
        {
            deleteRouteWithIndexNoSave(routeIndex);
        }));
    }

    /// <summary>
    /// Removes the route from the company, then deletes its list entry and map line and clears the
    /// selection if it was this route. If the company refuses the delete, an "action impossible"
    /// dialogue is shown instead.
    /// </summary>
    private void deleteRouteWithIndexNoSave(int routeIndex)
    {
        if (GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).deleteBusRoute(routeIndex))
        {
            if (_routeListDic.ContainsKey(routeIndex))
                Destroy(_routeListDic[routeIndex].gameObject);
            _routeListDic.Remove(routeIndex);

            UIRoute route = null;
            if (_routeDic.TryGetValue(routeIndex, out route))
            {
                if (route != null)
                    route.destroy();

                _routeDic.Remove(routeIndex);
            }

            if (routeIndex == _currentSelectedRouteIndex)
            {
                resetCurrentRoute();
            }

            // Tells other players in a shared online company that the route set changed.
            if (GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).isSharedAndOnline())
            {
                GARRETRAFriendSingleton<NetworkManager>.instance<TabletMenuRouteState>(this).sendEventToPhoton(NetworkManager.EventCode.RouteStateUpdated, null);
            }
        }
        else
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_routeActionImpossible_title, BUSLocaKeys.dlg_routeActionImpossible_content);
        }
    }

    /// <summary>
    /// Clears the selection, stop numbers and all highlights, then blanks the driver and statistics
    /// panels.
    /// </summary>
    private void resetCurrentRoute()
    {
        _currentSelectedRouteIndex = -1;
        _curRouteNodes.Clear();

        foreach (BusstopButton busstopButton in _busstopDic.Values)
            busstopButton.setIndex(-1);

        foreach (RouteListElement element in _routeListDic.Values)
        {
            element.setHighlighted(false);
        }

        unhighlightRoutes();

        bestMoneyBy.text = string.Empty;
        bestReputationBy.text = string.Empty;
        updateDriverList();
        updateRouteInformation(null);
    }

    /// <summary>
    /// Adds a pooled list entry for the route and grows the container by one entry height. It needs
    /// _routeListEntryHeight to be set by drawRoutesFromCompanyData first.
    /// </summary>
    private void addToRouteList(Company.CompanyData.RouteInfo routeInfo)
    {
        GameObject listElementObject = ObjectPoolController.Instantiate(listElementPrefab);
        RectTransform rect = listElementObject.GetComponent<RectTransform>();
        rect.SetParent(listContainer, false);

        RouteListElement routeElement = listElementObject.GetComponent<RouteListElement>();
        routeElement.setRouteID(routeInfo.ID, this);
        routeElement.registerOnInput(onRouteListElementPressed);

        _routeListDic[routeInfo.ID] = routeElement;

        _routeListEntryCount++;
        listContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _routeListEntryHeight * _routeListEntryCount);
    }

    /// <summary>
    /// Choosing a list entry leaves edit mode without saving, highlights only that entry, and
    /// selects its route.
    /// </summary>
    private void onRouteListElementPressed(byte value, GameObject sender)
    {
        setRouteEditMode(false);

        foreach (RouteListElement element in _routeListDic.Values)
        {
            element.setHighlighted(false);
        }

        RouteListElement rle = sender.GetComponent<RouteListElement>();
        if (rle != null)
            rle.setHighlighted(true);
        _currentSelectedRouteIndex = rle.getRouteID();
        switchRoute(rle.getRouteID());
    }

    /// <summary>
    /// Replaces the map line of a route with one drawn from the stored company data, dropping any
    /// drawing from an unsaved edit. A negative ID or an unknown route leaves the slot null.
    /// </summary>
    private void updateUIRoute(int id)
    {
        if (_routeDic.ContainsKey(id) && _routeDic[id] != null)
        {
            _routeDic[id].destroy();
            _routeDic[id] = null;
        }

        if (id >= 0)
        {
            Company.CompanyData.RouteInfo rInfo = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getBusRoute(id);
            if (rInfo != null)
            {
                _routeDic[id] = calculateAndDrawRoute(id, rInfo.route, getRouteColor(rInfo), 0.0f);
            }
        }
    }

    //Populate ui for assigned drivers of the active Bus Route
    private void updateDriverList()
    {
        driverListContainer.destroyChildren();
        UILocalization uiLoc = assignedDriverCount.GetComponent<UILocalization>();
        Company.CompanyData.RouteInfo routeInfo = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getBusRoute(_currentSelectedRouteIndex);
        int driverCount = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getMaxDriverCountForRoute(routeInfo);
        int assignedDrivers = routeInfo != null ? routeInfo.assignedDrivers.Count : 0;
        // Shows the label text followed by assigned and maximum drivers, e.g. "(2/4)"; with no
        // selected route it shows 0 assigned.
        assignedDriverCount.text = $"{uiLoc.getLocalizedText()} ({assignedDrivers}/{driverCount})";

        if (routeInfo == null)
            return;

		for(int i = 0; i < routeInfo.assignedDrivers.Count; ++i)
        {
            int driverID = routeInfo.assignedDrivers[i];

            GameObject driverElementObject = ObjectPoolController.Instantiate(driverListElementPrefab);
            RectTransform rect = driverElementObject.GetComponent<RectTransform>();
            rect.SetParent(driverListContainer);
            // Reset because SetParent without a second argument keeps the world scale, so the
            // pooled element could be scaled wrongly in the list.
            rect.localScale = Vector.One;

            RouteDriverListElement rdle = driverElementObject.GetComponent<RouteDriverListElement>();
            rdle.setDriverInfo(driverID, routeInfo.ID);
            rdle.registerOnRemove(onDriverRemove);
        }

		// The driver count changes the bus interval, so the matching panel is refreshed: the edit
		// panel while editing, the statistics panel otherwise.
		if(_inEditMode)
			updateRouteEditInfo();
		else
			updateRouteInformation(routeInfo);
    }

    private void onDriverRemove(RouteDriverListElement driverElement)
    {
        updateDriverList();
    }

    /// <summary>
    /// Lists the stops of the route being edited; outside edit mode the list is just emptied. The
    /// container is sized once, as cell height times stop count.
    /// </summary>
    private void updateBusstopList()
    {
        busstopListContainer.destroyChildren();

        Company.CompanyData.RouteInfo routeInfo = _currentEditingRoute;
        if (routeInfo == null)
            return;

        bool init = false;
        int indexCounter = 1;
        float entryHeight = busstopListContainer.GetComponent<GridLayoutGroup>().cellSize.y;
        foreach (int busstopIndex in routeInfo.route)
        {
            GameObject busstopElementObject = ObjectPoolController.Instantiate(busstopListElementPrefab);
            RectTransform rect = busstopElementObject.GetComponent<RectTransform>();
            if (!init)
            {
                init = true;
                busstopListContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, entryHeight * routeInfo.route.Count);
            }
            rect.SetParent(busstopListContainer);
            rect.localScale = Vector.One;

            BusstopListElement busstopButton = busstopElementObject.GetComponent<BusstopListElement>();
            busstopButton.setBusstop(busstopIndex);
            busstopButton.setIndex(indexCounter);
            busstopButton.registerOnDragUp(onBusstopDragUp);
            busstopButton.registerOnDragDown(onBusstopDragDown);
            busstopButton.registerOnEndDrag(onBusstopDragEnd);

            indexCounter += 1;
        }
    }

    /// <summary>
    /// When a drag ends, the line, the stop list and the map numbers are rebuilt from the reordered
    /// route.
    /// </summary>
    private void onBusstopDragEnd(PointerEventData eventData)
    {
        redrawCurrentEditingRoute();
        updateBusstopList();
        setBusstopIndizes(_currentEditingRoute);
    }

    /// <summary>
    /// Swaps one stop with its neighbour in both the list rows and the route data. Both indices are
    /// clamped, so moving the first row up or the last row down swaps a row with itself and changes
    /// nothing.
    /// </summary>
    private void swapBusstopListElements(int index, int delta)
    {
        List<int> currentBusRoute = _currentEditingRoute.route;
        int fromIndex = Mathf.Clamp(index, 0, currentBusRoute.Count - 1);
        int toIndex = Mathf.Clamp(index + delta, 0, currentBusRoute.Count - 1);

        Transform fromRow = busstopListContainer.GetChild(fromIndex);
        Transform toRow = busstopListContainer.GetChild(toIndex);

        // Moving fromRow first and then toRow keeps both rows in their new places; e.g. rows a,b,c
        // moving c up gives a,c,b.
        fromRow.SetSiblingIndex(toIndex);
        toRow.SetSiblingIndex(fromIndex);

        int swappedStop = currentBusRoute[toIndex];
        currentBusRoute[toIndex] = currentBusRoute[fromIndex];
        currentBusRoute[fromIndex] = swappedStop;
        LayoutRebuilder.MarkLayoutForRebuild(busstopListContainer);
    }

    private void onBusstopDragUp(BusstopListElement busstopListElement)
    {
        swapBusstopListElements(busstopListElement.transform.GetSiblingIndex(), -1);
    }

    private void onBusstopDragDown(BusstopListElement busstopListElement)
    {
        swapBusstopListElements(busstopListElement.transform.GetSiblingIndex(), 1);
    }

	/// <summary>
	/// Picks a colour by ID modulo the pool size; with 5 colours, route 7 uses colour 2.
	/// </summary>
	protected Color getRouteColor(Company.CompanyData.RouteInfo info)
	{
		int colorIndex = info.ID % Config.data.routeColorPoolByID.Count;
		return Config.data.routeColorPoolByID[colorIndex];
	}

	/// <summary>
	/// Only works in edit mode. Clicking a stop already on the route removes it and renumbers the
	/// rest; clicking any other stop appends it as the last stop.
	/// </summary>
	private void onBusstopClick(byte data, GameObject sender)
    {
        if (!_inEditMode)
            return;

        BusstopButton bsb = sender.GetComponent<BusstopButton>();
        if (bsb == null)
        {
            Debug.LogError("No Busstop-Button could be found on the sender!", base.gameObject);
            return;
        }

        Company.CompanyData.RouteInfo routeInfo = _currentEditingRoute;
        if (_curRouteNodes.Contains(bsb))
        {
            _curRouteNodes.Remove(bsb);
            // Removes the first occurrence of this stop ID from the route.
            routeInfo.route.Remove(bsb.getBusstopID().getID());
            bsb.setIndex(-1);

            for (int i = 0; i < _curRouteNodes.Count; i++)
            {
                _curRouteNodes[i].setIndex(i + 1);
            }
        }
        else
        {
            _curRouteNodes.Add(bsb);
            routeInfo.route.Add(bsb.getBusstopID().getID());
            bsb.setIndex(_curRouteNodes.Count);
        }

        redrawCurrentEditingRoute();
        updateBusstopList();
        updateRouteEditInfo();
    }

    /// <summary>
    /// Redraws the line of the selected route from the clone. The selected ID must already have a
    /// key in _routeDic.
    /// </summary>
    private void redrawCurrentEditingRoute()
    {
        UIRoute activeRoute = _routeDic[_currentSelectedRouteIndex];
        if (activeRoute != null)
            activeRoute.destroy();

        _routeDic[_currentSelectedRouteIndex] = calculateAndDrawRoute(_currentSelectedRouteIndex, _currentEditingRoute.route, getRouteColor(_currentEditingRoute), 0.0f);
    }

    /// <summary>
    /// Length and duration are only computed once the route has at least two stops. The interval
    /// uses the driver count of the stored route, because drivers are not changed on the clone.
    /// </summary>
    private void updateRouteEditInfo()
    {
        Company.CompanyData.RouteInfo ri = _currentEditingRoute;
        if (ri.route.Count >= 2)
        {
            ri.updateLenghtAndDuration();
            editRouteDuration.text = BUSHelper.getFormatedTime(ri.duration) + " min";
            editRouteBusInterval.text = getBusInterval(ri.duration, GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getBusRoute(ri.ID).assignedDrivers.Count);
        }
        else
        {
            editRouteDuration.text = "-";
            editRouteBusInterval.text = "-";
        }
    }

    protected void onClick(UIRoute clickedRoute)
    {
        switchRoute(clickedRoute.getRouteID());
    }

    private void onCreateRoutePressed(byte value)
    {
        StartCoroutine(createNewRoute());
    }

    /// <summary>
    /// Switching mode in either direction drops the edit clone. Callers that enter edit mode must
    /// create the clone afterwards.
    /// </summary>
    private void setRouteEditMode(bool editMode)
    {
        _currentEditingRoute = null;
        _inEditMode = editMode;
        routeEditSidebar.SetActive(_inEditMode);
        routeSidebar.SetActive(!_inEditMode);
        offersToggle.setInteractable(!_inEditMode);
    }

    /// <summary>
    /// Locks the selected route through the company, then enters edit mode with a clone of it. If
    /// the route is missing or already locked, an "action impossible" dialogue is shown.
    /// </summary>
    private void lockAndEnterRouteEditMode()
    {
        Company.CompanyData.RouteInfo ri = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getBusRoute(_currentSelectedRouteIndex);
        if (ri == null || !GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).lockBusRoute(_currentSelectedRouteIndex))
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_routeActionImpossible_title, BUSLocaKeys.dlg_routeActionImpossible_content);
        }
        else
        {
            // Create a clone of the route if it exists.
            setRouteEditMode(true);
            // Created after setRouteEditMode(true), because that call clears _currentEditingRoute.
            _currentEditingRoute = new Company.CompanyData.RouteInfo();
            _currentEditingRoute.clone(ri);

            updateBusstopList();
            updateRouteEditInfo();
            switchRoute(_currentEditingRoute);
        }
    }

    /// <summary>
    /// Creates an empty route, draws it, and enters edit mode on it, all in one synced operation.
    /// The list entry is built from the clone, which has the same ID.
    /// </summary>
    private IEnumerator createNewRoute()
    {
        _currRouteIsNew = true;
        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).performSyncedOperation(delegate ()
        {
            int routeID = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).createNewBusRoute();
            Company.CompanyData.RouteInfo ri = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getBusRoute(routeID);

            _currentSelectedRouteIndex = routeID;
            _routeDic.Add(ri.ID, calculateAndDrawRoute(ri.ID, ri.route, getRouteColor(ri), 0.0f));

            lockAndEnterRouteEditMode();
            addToRouteList(_currentEditingRoute);
        }));
    }

    /// <summary>
    /// Checks canLock before starting the synced lock, so a route locked elsewhere shows the
    /// dialogue without the sync step.
    /// </summary>
    public void onEditRoutePressed(byte value)
    {
        _currRouteIsNew = false;
        Company.CompanyData.RouteInfo ri = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getBusRoute(_currentSelectedRouteIndex);
        if (ri == null || !ri.canLock())
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_routeActionImpossible_title, BUSLocaKeys.dlg_routeActionImpossible_content);
        }
        else
        {
            StartCoroutine(onEditRoutePressedCo());
        }
    }

    private IEnumerator onEditRoutePressedCo()
    {
        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).performSyncedOperation(lockAndEnterRouteEditMode));
    }

    private void onCancelRouteEditPressed(byte value)
    {
        StartCoroutine(onCancelRouteEditPressedCo());
    }

    /// <summary>
    /// Unlocks the route, and deletes it if it was just created. It then leaves edit mode and
    /// redraws the line from stored data.
    /// </summary>
    private IEnumerator onCancelRouteEditPressedCo()
    {
        // The ID is captured before the yield, so the same route is reselected afterwards.
        int id = _currentSelectedRouteIndex;
        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).performSyncedOperation(delegate () {
            GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).unlockBusRoute(_currentSelectedRouteIndex);
            if (_currRouteIsNew)
            {
                // Delete the route that we just created.
                deleteRouteWithIndexNoSave(_currentSelectedRouteIndex);
            }
        }));

        setRouteEditMode(false);
        switchRoute(id);
        updateUIRoute(id); // Restore previous route in case we renamed, added or removed busstops
    }

    /// <summary>
    /// A route must have 3 to 20 stops to be saved; otherwise a "route not valid" dialogue is shown
    /// and edit mode stays on.
    /// </summary>
    private void onSavePressed(byte value)
    {
        Company.CompanyData.RouteInfo ri = _currentEditingRoute;
        if (ri.route.Count < 3 || ri.route.Count > 20)
        {
            Debug.LogError("Too many or too few busstops on the route. Min 3, Max 20.", gameObject);
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_routeNotValid_title, BUSLocaKeys.dlg_routeNotValid_content);
            return;
        }

        StartCoroutine(onSavePressedCo(ri));
    }

    /// <summary>
    /// Writes the clone's name, stops and computed length back to the company and unlocks the
    /// route. It then refreshes the list entry, leaves edit mode, reselects the route, and offers
    /// to drive it.
    /// </summary>
    private IEnumerator onSavePressedCo(Company.CompanyData.RouteInfo curRouteInfo)
    {
        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).performSyncedOperation(
            () => GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).updateAndUnlockBusRoute(curRouteInfo.ID, curRouteInfo.name, curRouteInfo.route,
            BusRouteRuntime.calcRouteLength(curRouteInfo.route))
        ));
        // Updates the entry's start and end text, which may have changed with the stops.
        _routeListDic[_currentSelectedRouteIndex].updateStartEndText();
        setRouteEditMode(false);
        switchRoute(_currentSelectedRouteIndex);

        if (GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).isSharedAndOnline())
        {
            GARRETRAFriendSingleton<NetworkManager>.instance<TabletMenuRouteState>(this).sendEventToPhoton(NetworkManager.EventCode.RouteStateUpdated, null); // Give instant feedback
        }
        _currRouteIsNew = false;

        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((res) =>
        {
            if (res == 0) // Yes
                onDriveRoutePressed(0);
        }, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.dlg_driveSavedRoute_title, BUSLocaKeys.dlg_driveSavedRoute_content);
    }

    /// <summary>
    /// Shared checks before any drive or job offer. Driving is blocked if any route is still
    /// locked, if total assigned drivers exceed owned buses (e.g. 2 + 3 drivers with 4 buses), or
    /// if the company cannot make even a zero expense.
    /// </summary>
    private bool performGenericDriveChecks()
    {
        Company.CompanyData companyData = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getCompanyData();

        int lockedRouteID = -1;
        foreach (Company.CompanyData.RouteInfo ri in companyData.busRoutes)
        {
            if (ri.haveLock())
            {
                lockedRouteID = ri.ID;
                break;
            }
        }

        if (lockedRouteID >= 0)
        {
            Debug.LogWarning($"Trying to drive, but at least one route is still locked by player! id={lockedRouteID}");
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((res) =>
            {
                // After the dialogue closes, opens the still-locked route for editing so the
                // player can finish with it.
                editRoute(lockedRouteID);
            }, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_routeStillLocked_title, BUSLocaKeys.dlg_routeStillLocked_content);
            return false;
        }

        int allDrivers = 0;
        foreach (Company.CompanyData.RouteInfo ri in companyData.busRoutes)
        {
            allDrivers += ri.assignedDrivers.Count;
        }

        if (allDrivers > companyData.ownedBusses.Count)
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_moreDriverThanBusses_title, BUSLocaKeys.dlg_moreDriverThanBusses_content);
            return false;
        }

        if (!GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).canMakeExpense(0))
        {
            // With more than two buses only a debt warning is shown; with two or fewer the game is
            // over and the main menu loads.
            if (companyData.ownedBusses.Count > 2)
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_tooMuchDept_title, BUSLocaKeys.dlg_tooMuchDept_content);
            else
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((res) =>
                {
                    GARRETRASingleton<LevelSwitcher>.inst.loadMainMenu();
                }, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_gameOver_title, BUSLocaKeys.dlg_gameOver_content);
            return false;
        }

        return true;
    }

    private void onDriveRoutePressed(byte value)
    {
        if (_currentSelectedRouteIndex < 0)
            return;

        prepareToDriveRoute(_currentSelectedRouteIndex, true);
    }

    /// <summary>
    /// Records either a company route or a job as the session's active drive; the other ID is set
    /// to -1. A company route must have at least 3 stops and be marked as driven before the drive
    /// dialogue opens.
    /// </summary>
    public void prepareToDriveRoute(int routeOrJobID, bool isCompanyRoute)
    {
        if (!performGenericDriveChecks())
            return;

        Company.CompanyData companyData = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getCompanyData();

        if (companyData.ownedBusses.Count < 1)
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_noBusses_title, BUSLocaKeys.dlg_noBusses_content);
            return;
        }

        Registry.Session.activeRouteID = isCompanyRoute ? routeOrJobID : -1;
        Registry.Session.activeJobID = isCompanyRoute ? -1 : routeOrJobID;
        if (isCompanyRoute)
        {
            StartCoroutine(GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).performSyncedOperation(delegate ()
            {
                Company.CompanyData.RouteInfo RouteInfo = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getBusRoute(_currentSelectedRouteIndex);
                if (RouteInfo == null || RouteInfo.route == null || RouteInfo.route.Count < 3 || !GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).setBusRouteDriven(_currentSelectedRouteIndex, true))
                {
                    GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_routeActionImpossible_title, BUSLocaKeys.dlg_routeActionImpossible_content);
                }
                else
                    GARRETRASingleton<DialogueManager>.inst.openDriveDialogue(false);
            }));
        }
        else
        {
            GARRETRASingleton<DialogueManager>.inst.openDriveDialogue(true);
        }
    }

    /// <summary>
    /// Checks that the selected route can be offered, then requests the job list. The dialogue
    /// opens in performOfferCheckAndOpenDialogue once the offers arrive.
    /// </summary>
    private void onJobOfferPressed(byte value)
    {
        if (!performGenericDriveChecks())
            return;

        StartCoroutine(GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).performSyncedOperation(delegate ()
        {
            Company.CompanyData.RouteInfo RouteInfo = GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).getBusRoute(_currentSelectedRouteIndex);
            if (RouteInfo == null || RouteInfo.route == null || RouteInfo.route.Count < 3 || RouteInfo.isBeingEdited())
                {
                    GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_routeActionImpossible_title, BUSLocaKeys.dlg_routeActionImpossible_content);
                }
                else
                {
                    // Register for the offer info callback.
                    GARRETRAFriendSingleton<NetworkManager>.instance<TabletMenuRouteState>(this).registerJobOfferReceivedCallback(performOfferCheckAndOpenDialogue);
                    GARRETRAFriendSingleton<NetworkManager>.instance<TabletMenuRouteState>(this).viewJobs(false, true);
            }
        }));
    }

    /// <summary>
    /// Handles one reply only, since it unregisters itself first. If the offer count has already
    /// reached the configured maximum, a warning is shown instead of the create dialogue.
    /// </summary>
    void performOfferCheckAndOpenDialogue(List<NetworkManager.OnlineJobOffer> offers)
    {
        GARRETRAFriendSingleton<NetworkManager>.instance<TabletMenuRouteState>(this).unregisterJobOfferReceivedCallback(performOfferCheckAndOpenDialogue);

        if (offers.Count >= Config.data.maxNumberOfJobOffers)
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, Language.Get(BUSLocaKeys.dlg_tooManyJobOffers_title), Language.Get(BUSLocaKeys.dlg_tooManyJobOffers_text_,Config.data.maxNumberOfJobOffers));
        }
        else
        {
            GARRETRASingleton<DialogueManager>.inst.openCreateJobOffer(onJobOfferCreateClicked, _currentSelectedRouteIndex);
        }
    }

    private void onAddDriverPressed(byte value)
    {
        GARRETRASingleton<DialogueManager>.inst.openDriverSelection(onDriverAssigned);
    }

    private void onDriverAssigned(int driverID)
    {
        StartCoroutine(onDriverAssignedCo(driverID));
    }

    /// <summary>
    /// -1 means the player picked no driver. The driver list is refreshed in either case.
    /// </summary>
    IEnumerator onDriverAssignedCo(int driverID)
    {
        if (driverID != -1)
        {
            yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).updateDriverAssignment(driverID, _currentSelectedRouteIndex, true));
            if (GARRETRAFriendSingleton<Company>.instance<TabletMenuRouteState>(this).isSharedAndOnline())
            {
                GARRETRAFriendSingleton<NetworkManager>.instance<TabletMenuRouteState>(this).sendEventToPhoton(NetworkManager.EventCode.RouteStateUpdated, null); // Give instant feedback
            }
        }

        updateDriverList();
    }

    void onJobOfferCreateClicked(NetworkManager.CreateJobOfferRequest req)
    {
        GARRETRAFriendSingleton<NetworkManager>.instance<TabletMenuRouteState>(this).createJobOffer(req);
    }

    /// <summary>
    /// Switches between the planner and job offer sidebars; this is ignored while editing. The
    /// selection is always cleared.
    /// </summary>
    void onOffersTogglePressed(bool state)
    {
        if (_inEditMode) // We can not switch to this mode while we're editing.
            return;
        _inJobOfferMode = state;
        offersSidebar.SetActive(state);
        routeSidebar.SetActive(!state);
        routeEditSidebar.SetActive(false);
        jobOffersController.setActive(state);

        resetCurrentRoute();

        // Returning to the planner redraws all routes from company data so nothing drawn by the
        // offer view remains.
        if (!_inEditMode && !state)
        {
            // Redraw the routes to make sure we do not see details from the offer menu.
            clearRoutes();
            destroyAllRoutes();
            drawRoutesFromCompanyData();
            updateBusstopList();
            updateDriverList();
        }

    }

    /// <summary>
    /// Opens a route for editing from anywhere, leaving the offer view first so the planner
    /// sidebars are active.
    /// </summary>
    void editRoute(int id)
    {
        if (offersSidebar.activeSelf)
            onOffersTogglePressed(false);

        switchRoute(id);
        onEditRoutePressed(0);
    }
}
