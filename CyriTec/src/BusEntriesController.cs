/*
 * Lists buses in a horizontally scrolled UI strip and routes buy, sell, rename and customize
 * actions to the Company singleton. The strip shows either the shop models the company may buy or
 * the buses it owns. init must run before fillList or any scroll call, because it stores the
 * RectTransform and the TabletMenuBusState that later code uses. fillList rebuilds one prefab
 * instance per BusEntry template and recomputes the scroll limit; the scroll position counts whole
 * entries and is zero or negative. After a buy, rename or sell, a BusStateUpdated event goes to
 * Photon when the company is shared and online.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BusEntriesController : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<UISoundController>.Friend, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend
{
    /// <summary>
    /// Template row built by fillList before any GameObject exists. ID is set only for owned buses
    /// and stays 0 for shop models. In Owned mode buyValue carries the sell value.
    /// </summary>
    public class BusEntry
	{
		public int ID;
		public int buyValue;
		public bool owned;
		public string busModel;
	}

	public enum EntriesState
	{
		Shop,
		Owned
	}

	[SerializeField]
	private GameObject _entryPrefab;

	private List<GameObject> _goEntries = new List<GameObject> ();
	private List<BusUIEntry> _uiEntries = new List<BusUIEntry>();

	/// <summary>
	/// Defaults in pixels, used only when no GridLayoutGroup is found; init replaces them with the
	/// grid's left padding, cell width and horizontal spacing.
	/// </summary>
	private float _xLeftBorder = 10f;
	private float _xEntrySize = 80f;
	private float _xEntrySpacing = 5f;
	private RectTransform _trans;
	private GridLayoutGroup _grid;

	/// <summary>
	/// Scroll offset in whole entries, kept between _maxScrollPos (zero or negative) and 0.
	/// </summary>
	private int _xPos = 0;
	private int _maxScrollPos = 0;

	private TabletMenuBusState _busState;




    /// <summary>
    /// Indexes _goEntries, so the order matches the order of busList in the last fillList;
    /// out-of-range indices give null.
    /// </summary>
    public BusUIEntry getUiEntry(int index)
    {
        if (index < 0 || _goEntries == null || index >= _goEntries.Count) return null;
        return _goEntries[index].GetComponent<BusUIEntry>();
    }

    public void init(TabletMenuBusState busState)
	{
		_trans = (this.transform as RectTransform);
		_grid = gameObject.GetComponent<GridLayoutGroup>();
		if (_grid != null)
		{
			_xLeftBorder = _grid.padding.left;
			_xEntrySize = _grid.cellSize.x;
			_xEntrySpacing = _grid.spacing.x;
		}
		_busState = busState;
	}

	public void changeScrollPos(int delta)
	{
		setScrollPos (_xPos + delta);
	}

	public void setScrollPos(int pos)
	{
		// The lower bound is _maxScrollPos, which is never positive. With a maximum of -3, pos -5
		// becomes -3 and pos 2 becomes 0.
		_xPos = Mathf.Clamp (pos, _maxScrollPos, 0);
		updateScrollPos ();

	}

	public int getScrollPos()
	{
		return _xPos;
	}

	public int getMaxScrollPos()
	{
		return _maxScrollPos;
	}

	/// <summary>
	/// Orders models by ascending unlockIndex using plain subtraction, so the shop shows them in
	/// unlock order.
	/// </summary>
	static System.Comparison<ConfigData.BusModel> comparison = new System.Comparison<ConfigData.BusModel>((ConfigData.BusModel modelA, ConfigData.BusModel modelB) => {
        return modelA.unlockIndex - modelB.unlockIndex;
    });

    public void fillList(EntriesState state)
	{
		// first create a template list for all buses we want to:
		List<BusEntry> busList = new List<BusEntry>();

		switch (state)
		{
		case EntriesState.Owned:
			// Owned mode copies each owned bus and asks Company for its sell value, which is shown
			// in place of a price.
			List<Company.CompanyData.BusInfo> busses = GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).getCompanyData().ownedBusses;
			foreach (Company.CompanyData.BusInfo bus in busses)
			{
				BusEntry entry = new BusEntry();
				entry.ID = bus.ID;
				entry.buyValue = GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).getBusSellValue(bus.ID);
				entry.busModel = bus.busModel;
				busList.Add(entry);
			}
			break;
		case EntriesState.Shop:

			using (var models = GARRETRA.TempList<ConfigData.BusModel>.acquire())
			{
				models.AddRange(Config.data.getBusDB().Values);
				models.Sort(comparison);

				for (int i = 0; i < models.Count; i++)
				{
					var model = models[i];

					// Models whose required DLC the Steam user lacks are skipped.
					if (!GARRETRASingleton<SteamManager>.inst.ownsGame(model.requiredDLC)) continue;

					// Only models with unlockIndex below unlockedBusModels are offered; with
					// unlockedBusModels 3, indices 0, 1 and 2 appear.
					if (model.unlockIndex >= GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).getCompanyData().unlockedBusModels) continue;

					BusEntry entry = new BusEntry();
					entry.buyValue = model.buyValue;
					entry.busModel = model.busId;
					busList.Add(entry);
				}
			}
			break;
		}

		// This check runs after the template list is built but before old entries are destroyed,
		// so a missing prefab leaves the previous entries on screen.
		if (_entryPrefab == null)
		{
			Debug.LogWarning("EntryPrefab not set!");
			return;
		}

		foreach (GameObject cur in _goEntries)
		{
			GameObject.Destroy (cur);
		}
		_goEntries.Clear ();
		_uiEntries.Clear();

		// An empty list returns before _maxScrollPos and the strip position are updated, so both
		// keep their previous values.
		if (busList.Count == 0) return;

		GameObject go = null;

		foreach (BusEntry cur in busList)
		{
			if(cur == null) continue;
			
			go = GameObject.Instantiate (_entryPrefab) as GameObject;
			
			if(go == null)
			{
				Debug.LogError("Something went wrong when instantiating BusEntry!");
				continue;
			}

			// Passing false keeps the prefab's local layout values, so the grid places the entry.
			go.transform.SetParent(this.transform, false);

			BusUIEntry entry = go.GetComponent<BusUIEntry>();
			entry.fill(state, cur, this);
			
			_uiEntries.Add(entry);
			_goEntries.Add(go);
		}


		// go holds the last instantiated entry and is null only if nothing was created.
		if (go != null)
		{
			// Counts only whole cells and ignores spacing: a 400-wide rect with 80-wide cells fits
			// 5, so 8 entries give _maxScrollPos -3.
			int visibleEntries = (int)Mathf.Floor(_trans.rect.width / _xEntrySize);
			if (_goEntries.Count > visibleEntries) _maxScrollPos = -(_goEntries.Count - visibleEntries);
			else _maxScrollPos = 0;
		}
		else
		{
			_maxScrollPos = 0;
		}

		updateScrollPos ();
	}

	void updateScrollPos()
	{
		float xPos = 0;
		if (_goEntries != null)
		{
			// With left border 10, cell 80, spacing 5 and _xPos -2, the strip moves to 10 + (-2 ×
			// 85) = -160.
			xPos = _xLeftBorder + _xPos * (_xEntrySize + _xEntrySpacing);
		}

		_trans.anchoredPosition = new Vector2 (xPos, _trans.anchoredPosition.y);
	}

	public void buyBus(string busModel)
	{
		StartCoroutine(buyBusCo(busModel));
	}

    /// <summary>
    /// canBuyBus and buyBus run together inside Company's synced operation. The switch to Owned,
    /// the message, the sound and the network event that follow do not depend on whether the
    /// purchase happened.
    /// </summary>
    IEnumerator buyBusCo(string busModel)
    {

        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).performSyncedOperation(() =>
        {
            if (GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).canBuyBus(busModel)) GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).buyBus(busModel);
        }));


        _busState.setEntriesState(EntriesState.Owned);

        Messenger<GameObject>.InvokeAnonymously(MsgEvent.onBusBuy, gameObject);

        GARRETRAFriendSingleton<UISoundController>.instance<BusEntriesController>(this).play(UISoundEvent.onBusBuySell);

        if(GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).isSharedAndOnline())
        {
            GARRETRAFriendSingleton<NetworkManager>.instance<BusEntriesController>(this).sendEventToPhoton(NetworkManager.EventCode.BusStateUpdated, null);
        }

        yield break;
	}

	public void sellBus(int busID)
	{
		// Selling first asks a yes/no question; only Yes starts the sell coroutine.
		GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue( (DialogueResult res) =>
		{			
			if (res == DialogueResult.Yes)
			{
				StartCoroutine(sellBusCo(busID));
			}
		}, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.dlg_sellBus_title, BUSLocaKeys.dlg_sellBus_content);
	}

    IEnumerator sellBusCo(int busID)
    {
        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).sellBus(busID));

        _busState.setEntriesState(EntriesState.Owned);


        // The sale counts as done only if Company no longer knows the bus ID. Only then are the
        // message, sound and network event sent.
        if (GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).getBusInfo(busID) == null)
        {
            Messenger<GameObject>.InvokeAnonymously(MsgEvent.onBusSell, gameObject);
            GARRETRAFriendSingleton<UISoundController>.instance<BusEntriesController>(this).play(UISoundEvent.onBusBuySell);
            if (GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).isSharedAndOnline())
            {
                GARRETRAFriendSingleton<NetworkManager>.instance<BusEntriesController>(this).sendEventToPhoton(NetworkManager.EventCode.BusStateUpdated, null);
            }
        }
    }

    public void editBusName(int busID)
	{
		Company.CompanyData.BusInfo busInfo = GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).getBusInfo (busID);
		GARRETRASingleton<DialogueManager>.inst.openGeneralInputDialogue ((DialogueResult res, string input) => {
			// The dialogue is prefilled with the current name; a rename runs only for Yes with
			// non-empty input.
			if (res == DialogueResult.Yes && input != string.Empty)
			{
                StartCoroutine(waitForLockAndRenameBus(busID, input));
            }
		}, BUSLocaKeys.dlg_renameBus_title, BUSLocaKeys.dlg_renameBus_content, busInfo.name);


    }

    IEnumerator waitForLockAndRenameBus(int busID, string input)
    {
        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).performSyncedOperation(() =>
        {
            GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).renameBus(busID, input);
            // Rebuilding the Owned list inside the synced operation makes the entries show the new
            // name.
            fillList(EntriesState.Owned);
        }));

        if(GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).isSharedAndOnline())
        {
            GARRETRAFriendSingleton<NetworkManager>.instance<BusEntriesController>(this).sendEventToPhoton(NetworkManager.EventCode.BusStateUpdated, null);
        }
    }

    public void customizeBus(int busID)
    {
        Company.CompanyData.BusInfo busInfo = GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).getBusInfo(busID);

        // Buses that cannot be edited get the locked dialogue instead of a lock attempt.
        if (busInfo.canEdit())
        {
            StartCoroutine(waitForLockAndStartCustomization(busID));
        }
        else
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_busLockedTitle, BUSLocaKeys.dlg_busLockedText);
        }
    }

    IEnumerator waitForLockAndStartCustomization(int busID)
    {
        // Without a customization state instance the coroutine stops silently.
        var customizationState = CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuBusCustomizationState>();

        if (customizationState == null)
        {
            yield break;
        }

        var info = GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).getBusInfo(busID);

        Debug.Log("trying to lock bus");

        bool lockSuccess = false;

        yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).performSyncedOperation(() =>
        {
            // The lock result leaves the synced operation through the captured lockSuccess
            // variable.
            lockSuccess = GARRETRAFriendSingleton<Company>.instance<BusEntriesController>(this).lockBus(info.ID);
        }));

        if (!lockSuccess)
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_busLockedTitle, BUSLocaKeys.dlg_busLockedText);
            yield break;
        }

        // The selected bus is set before switching state, so the customization state already knows
        // which bus to edit.
        customizationState.setSelectedBus(info.ID);
        CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.switchToState<TabletMenuBusCustomizationState>();
    }

    public void updateEntriesButtons()
    {
        // _uiEntries holds the same entries as _goEntries, in the same order.
        foreach(var elm in _uiEntries)
        {
            elm.updateButtons();
        }
    }
}
