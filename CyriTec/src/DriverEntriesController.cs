/*
 * Lists either job applicants or hired drivers as row prefabs in a horizontal grid and scrolls it
 * in whole-entry steps. init must run first so the grid metrics and the driver menu state are
 * known. fillList reads driver IDs from the company data and wraps each driver in a DriverEntry.
 * It then rebuilds the rows and recomputes the scroll limit. Hire, fire and rename requests from
 * the rows run the company change through performSyncedOperation in a coroutine. After that they
 * refresh the hired view and send messages and sounds, and a shared online company notifies the
 * network.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DriverEntriesController : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<UISoundController>.Friend, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend
{
    #region members
    [SerializeField]
    private GameObject _entryPrefab;

    /// <summary>
    /// Row objects created by the last fillList; the next fillList destroys and clears them.
    /// </summary>
    private List<GameObject> _goEntries = new List<GameObject>();

    private RectTransform _trans;
    private GridLayoutGroup _grid;

    /// <summary>
    /// Scroll offset counted in entries. After setScrollPos it lies between _maxScrollPos and 0,
    /// and negative values shift the rows left.
    /// </summary>
    private int _xPos;
    /// <summary>
    /// Zero or negative: minus the number of rows that do not fit into the visible width.
    /// </summary>
    private int _maxScrollPos;

    private TabletMenuDriverState _driverState;

    /// <summary>
    /// Fallback layout values, used when there is no GridLayoutGroup; init replaces them with the
    /// grid's padding, cell width and spacing.
    /// </summary>
    private float _xLeftBorder = 10.0f;
    private float _xEntrySize = 80.0f;
    private float _xEntrySpacing = 5.0f;
    #endregion

    public void init(TabletMenuDriverState driverState)
    {
        _trans = (RectTransform)transform;
        _grid = GetComponent<GridLayoutGroup>();
        if (_grid != null)
        {
            _xLeftBorder = _grid.padding.left;
            _xEntrySize = _grid.cellSize.x;
            _xEntrySpacing = _grid.spacing.x;
        }
        _driverState = driverState;
    }

    public void changeScrollPos(int delta)
    {
        // delta is counted in entries, so -1 moves the view one entry further right along the
        // list.
        setScrollPos(_xPos + delta);
    }

    public void setScrollPos(int pos)
    {
        // Clamp takes _maxScrollPos as the minimum and 0 as the maximum. For example, with a limit
        // of -3, pos -5 gives -3 and pos 2 gives 0.
        _xPos = Mathf.Clamp(pos, _maxScrollPos, 0);
        updateScrollPos();
    }

    public int getScrollPos()
    {
        return _xPos;
    }

    public int getMaxScrollPos()
    {
        return _maxScrollPos;
    }

    private DriverEntry createEntryFrom(int ID) 
    {
        DriverEntry entry = new DriverEntry();
        
        // Looks the driver up by ID in the company's driver pool and copies the values a row
        // needs. The CV keys go into a new list rather than being shared.
        var driver = GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).getCompanyData().driverPool.Find(x => x.ID == ID);
        entry.name = driver.name;
        entry.ID = driver.ID;
        entry.cv = new List<string>(driver.shortCVKeys);
        entry.tickCost = driver.costPerTick;
        entry.efficiency = driver.efficiency;
        // The portrait comes from the config, chosen by gender and portrait index.
        entry.portrait = Config.data.getDriverPortrait(driver.male, driver.portraitIndex);
        entry.ticksToLevelUp = driver.ticksToNextLevelUp;

        return entry;
    }
    
    public void fillList(EntriesState state)
    {
        Company.CompanyData data = GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).getCompanyData();
        List<int>           hired = data.hiredDrivers;
        List<int>           onApplication = data.availableDrivers;
        List<DriverEntry>   driverList = new List<DriverEntry>(); 
        
        // create a converted list

        switch (state)
        {
            // Application shows availableDrivers and Hired shows hiredDrivers, each in the
            // company's list order.
            case EntriesState.Application:
                foreach (int ID in onApplication)
                {
                    driverList.Add(createEntryFrom(ID));
                }
                break;
            case EntriesState.Hired:
                foreach (int ID in hired)
                {
                    driverList.Add(createEntryFrom(ID));
                }
                break;
        }
        // This check comes after the entries are built, so without a prefab the old rows and the
        // scroll range stay as they were.
        if (_entryPrefab == null)
        {
            Debug.LogWarning("EntryPrefab not set!");
            return;
        }

        // delete previous
        foreach (GameObject goEntry in _goEntries)
        {
            // Old rows are removed before the empty check, so an empty result clears the view.
            Destroy(goEntry);
        }
        _goEntries.Clear();

        // check if there are any entries
        if (driverList == null || driverList.Count == 0)
        {
            // Returning here skips the recalculation, so _maxScrollPos and _xPos keep their values
            // from the previous fill.
            return;
        }
            
        // create list of new entries
        GameObject goClone = null;
        foreach(DriverEntry entry in driverList)
        {
            if (entry == null)
                continue;
            goClone = Instantiate(_entryPrefab);
            if(goClone == null)
            {
                Debug.LogError("Something went wrong when instantiating DriverEntry");
                continue;
            }
            // set parent
            goClone.transform.SetParent(transform, false);
            
            // set info
            DriverUIEntry driverEntry = goClone.GetComponent<DriverUIEntry>();
            // Each row gets the state, which decides its buttons, and this controller, which
            // handles its button presses.
            driverEntry.fill(state, entry, this);
            
            _goEntries.Add(goClone);
        }  

        // goClone is non-null only if at least one row was instantiated.
        if(goClone != null)
        {
            if (_trans == null)
                _trans = (RectTransform)transform;
                
            // Counts whole cells in the visible width using the cell width alone. For example,
            // width 400 and cell 80 give 5, so 8 rows give _maxScrollPos -3.
            int maxEntries = (int)Mathf.Floor(_trans.rect.width / _xEntrySize);
            if(_goEntries.Count > maxEntries)
                _maxScrollPos = -(_goEntries.Count - maxEntries);
            else
                _maxScrollPos = 0;
        }
        else
        {
            _maxScrollPos = 0;
        }

        updateScrollPos();
    }

    private void updateScrollPos()
    {
        float x = 0;
        if (_goEntries != null)
        {
            // Left padding plus _xPos steps of cell width and spacing. For example, 10 + (-3) *
            // (80 + 5) = -245; only x changes and y is kept.
            x = _xLeftBorder + _xPos * (_xEntrySize + _xEntrySpacing);
        }
        _trans.anchoredPosition = new Vector2(x, _trans.anchoredPosition.y);
    }

    #region button handling
    public void fireDriver(int driverID)
    {
        // A driver is fired only after the player answers Yes; any other result does nothing.
        DialogueManager.inst.openGeneralDialogue((DialogueResult res) =>
                                            {
                                                if (res == DialogueResult.Yes)
                                                    StartCoroutine(fireDriverCo(driverID));
                                            },
                                            GeneralDialogue.DialogueMode.YesNo,
                                            BUSLocaKeys.dlg_fireDriver_title, BUSLocaKeys.dlg_fireDriver_content, null, 600);
    }

    private IEnumerator fireDriverCo(int driverID)
    {
        // Waits for the synced company operation to finish, so the hired view built next already
        // excludes the fired driver.
        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).performSyncedOperation(() => { GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).fireDriver(driverID); }));
        _driverState.setEntriesState(EntriesState.Hired);
        Messenger<GameObject>.InvokeAnonymously(MsgEvent.onDriverFired, gameObject);
        GARRETRAFriendSingleton<UISoundController>.instance<DriverEntriesController>(this).play(UISoundEvent.onDriverFired);

        // Only a shared company that is online broadcasts the driver change.
        if (GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).isSharedAndOnline())
            GARRETRAFriendSingleton<NetworkManager>.instance<DriverEntriesController>(this).sendEventToPhoton(NetworkManager.EventCode.DriverStateUpdated);
    }
    public void hireDriver(int driverID)
    {
     
        // Unlike firing, hiring starts at once without a confirmation dialog.
        StartCoroutine(hireDriverCo(driverID));
    }

    private IEnumerator hireDriverCo(int driverID)
    {
        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).performSyncedOperation(() => { GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).hireDriver(driverID); }));
        _driverState.setEntriesState(EntriesState.Hired);
        Messenger<GameObject>.InvokeAnonymously(MsgEvent.onDriverHired, gameObject);
        GARRETRAFriendSingleton<UISoundController>.instance<DriverEntriesController>(this).play(UISoundEvent.onDriverHired);
        if (GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).isSharedAndOnline())
            GARRETRAFriendSingleton<NetworkManager>.instance<DriverEntriesController>(this).sendEventToPhoton(NetworkManager.EventCode.DriverStateUpdated);
    }

    public void editDriverName(int driverID)
    {
        // The driver's current name is passed into the input dialog.
        var dependeker = GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).getDriverInfo(driverID);
        DialogueManager.inst.openGeneralInputDialogue((DialogueResult res, string input) =>
                                                      {
                                                          // Cancelling or confirming an empty input leaves the
                                                          // name unchanged.
                                                          if (res == DialogueResult.Yes && input != string.Empty)
                                                              StartCoroutine(waitForLockAndRenameDriver(driverID, input));
                                                      },
                                                      BUSLocaKeys.dlg_renameDriver_title,
                                                      BUSLocaKeys.dlg_renameDriver_content, dependeker.name);
    }
    IEnumerator waitForLockAndRenameDriver(int driverID, string newName)
    {
        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).performSyncedOperation(() =>
            {
                var dependeker = GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).getDriverInfo(driverID);

                // The network event is sent only when the name really changes, and it is sent
                // before renameDriver runs inside the same synced operation.
                if (dependeker.name != newName)
                    if (GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).isSharedAndOnline())
                        GARRETRAFriendSingleton<NetworkManager>.instance<DriverEntriesController>(this).sendEventToPhoton(NetworkManager.EventCode.DriverStateUpdated);

                GARRETRAFriendSingleton<Company>.instance<DriverEntriesController>(this).renameDriver(driverID, newName);
            }));
        // Rebuilds the hired list directly, after the rename has completed.
        fillList(EntriesState.Hired);
    }
    #endregion

    /// <summary>
    /// Selects which company list fillList shows and which buttons each row displays.
    /// </summary>
    public enum EntriesState
    {
        Hired,
        Application
    }

    // wrapper class for displaying drivers in the menu
    public class DriverEntry
    {
        /// <summary>
        /// Snapshot of one driver's values taken by createEntryFrom; later changes to the driver
        /// appear only after the list is filled again.
        /// </summary>
        public int          ID;
        public string       name;
        public List<string> cv = new List<string>();
        public float        efficiency;
        public int          tickCost;
        public Sprite       portrait;
        /// <summary>
        /// DriverUIEntry treats a negative value as a full bar with no level-up text.
        /// </summary>
        public int          ticksToLevelUp;
    }
}
