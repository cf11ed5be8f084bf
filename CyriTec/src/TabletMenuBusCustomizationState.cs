/*
 * Lets the player edit a working copy of one owned bus's paint, decal slots and ad slots, shown
 * live on a bus spawned in a garage and rendered into a RawImage. onEnter clones the stored
 * customization, spawns the bus and starts a 30-second lock-renewal loop, while onLeave tears this
 * down and unlocks the bus. Clicks set selected IDs, updateChoicesFromSelection turns them into
 * chosen slot, color and scale, and updateCustomization writes these into the copy and prices
 * them. While _anyChange is set, tab switches, exit and state transitions wait on a Yes/No/Cancel
 * dialogue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyriTec;

/// <summary>
/// Handles the bus customization.
/// </summary>
public class TabletMenuBusCustomizationState : BasicBusMenuState,
	GARRETRAFriendSingleton<WeatherSystem>.Friend,
	GARRETRAFriendSingleton<ModManager>.Friend,
	GARRETRAFriendSingleton<Company>.Friend,
	GARRETRAFriendSingleton<NetworkManager>.Friend,
	GARRETRAFriendSingleton<CoroutineExecutor>.Friend
{
	/// <summary>
	/// Paint edits the copy's mainColor, Decals edits its decalSlots array and Ads edits its
	/// adSlots array; showTab and updateChoicesFromSelection branch on this value.
	/// </summary>
	public enum CustomizationTab { Paint, Decals, Ads }

	/// <summary>
	/// Set in onEnter and cleared at the end of onLeave; onLeave starts the unlock coroutine only
	/// when it is true, so leaving without a prior enter unlocks nothing.
	/// </summary>
	private bool _wasEntered = false;


	#region UIElements

	[SerializeField] private UIToggle btnPaintJob;
	[SerializeField] private UIToggle btnDecals;
	[SerializeField] private UIToggle btnAds;
	[SerializeField] private UIButton btnConfirm;
	[SerializeField] private UIButton btnCancel;
	[SerializeField] private UIButton btnExit;
    [SerializeField] private UIButton btnApplyToAll;
	[SerializeField] private RawImage busImage;
	[SerializeField] private CustomizationUIContainer slotsContainer;
	[SerializeField] private CustomizationUIContainer decalsContainer;
	[SerializeField] private CustomizationUIContainer colorsContainer;
    /// <summary>
    /// showTab sets six fixed columns on the Paint tab and two fixed rows on the Decals and Ads
    /// tabs; a null grid is skipped.
    /// </summary>
    [SerializeField] private GridLayoutGroup colorGroupGrid; //needed for dynamic change

	/// <summary>
	/// Its value becomes _chosenScale, which updateCustomization writes into a slot's x and z size;
	/// the minimum is 0.1 on Decals and 1 on Ads, and it is hidden on Paint.
	/// </summary>
	[SerializeField] private UISlider scaleSlider;
	[SerializeField] private Text costText;
	[SerializeField] private Text earningsText;

	#endregion

	/// <summary>
	/// Instantiated once by perpareGarage and never parented or destroyed here, only switched
	/// active in onEnter and inactive in onLeave.
	/// </summary>
	[Tooltip("The customization garage that will be instantiated. NOTE: world position is not changed!")]
	[SerializeField] private CustomizationGarage customizationGaragePrefab = null;

	/// <summary>
	/// _currTab is the tab on screen; _nextTab holds the tab requested while the unsaved-changes
	/// dialogue is open, and onTabChangeResult shows it on Yes or No.
	/// </summary>
	private CustomizationTab _currTab = CustomizationTab.Paint;
	private CustomizationTab _nextTab = CustomizationTab.Paint;

	/// <summary>
	/// -1 means no bus; onLeave skips unlocking for -1, and unlockBusCo sets it back to -1 when it
	/// finishes.
	/// </summary>
	private int _selectedBusID = -1;
	/// <summary>
	/// Holds the slot's index as text, parsed with int.Parse into decalSlots or adSlots; an empty
	/// string means no slot is selected.
	/// </summary>
	private string _selectedSlotID = string.Empty;
	private string _selectedDecalID = string.Empty;
	private string _selectedColorID = string.Empty;
	
	/// <summary>
	/// Set by decal, color and scale input (not by selecting a slot). While true, showTab,
	/// btnExitPressed and _allowTransitionTo open the confirmation dialogue instead of proceeding.
	/// </summary>
	private bool _anyChange = false;

	private CustomizationGarage _garage = null;
	/// <summary>
	/// Clone of the selected bus's stored customization; every edit goes here and reaches the bus
	/// info only when saveCustomizationCo assigns it.
	/// </summary>
	private BusCustomization.Data _customizationCopy = null;
	/// <summary>
	/// Refers to one element of the copy's decalSlots or adSlots, so writing its fields edits the
	/// copy directly; null while no slot is selected.
	/// </summary>
	private BusCustomization.DecalData _chosenSlot = null;
	/// <summary>
	/// On the Paint tab a null value makes updateCustomization set mainColor's alpha to -1 instead
	/// of a color.
	/// </summary>
	private Color? _chosenColor = null;
	private float _chosenScale = 1f;
	private Company.CompanyData _companyData = null;
	private BusCustomization _customizationInstance = null;
    /// <summary>
    /// Both come from spawnBus; decal clicks raycast whichever is present, and setDecalPosFromClick
    /// does nothing when both are null.
    /// </summary>
    private MeshCollider _customizationCollider = null;
    private MeshCollider _customizationColliderBendy = null;
	/// <summary>
	/// Price of the copy against the stored customization, recomputed by updateCostAndEarnings and
	/// charged by saveCustomizationCo.
	/// </summary>
	private long _costForApply = 0;

	private RenderTexture _renderTexture = null;
	
    /// <summary>
    /// Menu state to switch to once the dialogue answers Yes or No; null means the dialogue only
    /// concerns a tab change.
    /// </summary>
    private BasicMenuState _targetState = null;

    /// <summary>
    /// Lets a press that started on the bus keep moving the decal while Interact stays held; Update
    /// clears it on any frame that is neither a press nor a continued hold.
    /// </summary>
    private bool _clickedOnBus = false;

    //===================================

	/// <summary>
	/// Gets the selected bus or null if none is selected.
	/// </summary>
    private Company.CompanyData.BusInfo getSelectedBus() {
        var tmp = GARRETRAFriendSingleton<Company>.instance(this).getBusInfo(_selectedBusID);
        if (tmp != null && !tmp.canEdit()) {
            return null;
        }

        return tmp;
	}

    /// <summary>
    /// Must be set before the state is entered; onEnter leaves for TabletMenuBusState when this ID
    /// yields no editable bus.
    /// </summary>
    public void setSelectedBus(int ID)
    {
        _selectedBusID = ID;
    }

	//===================================

    #region EditorGetter

    public CustomizationTab getCurrTab() {
        // These accessors expose the current tab, toggle and button transforms, each container's
        // first item and the selected IDs without allowing changes.
        return _currTab;
    }

    public Transform getPaintJobButton() {
        return btnPaintJob.transform;
    }
    public Transform getDecalsButton() {
        return btnDecals.transform;
    }
    public Transform getConfirmButton() {
        return btnConfirm.transform;
    }
    public Transform getFirstDecalSlot() {
        return slotsContainer.getFirstItem();
    }
    public Transform getFirstDecal() {
        return decalsContainer.getFirstItem();
    }
    public Transform getFirstColor() {
        return colorsContainer.getFirstItem();
    }
    public string getSelectedSlotID() {
        return _selectedSlotID;
    }
    public string getSelectedDecalID() {
        return _selectedDecalID;
    }
    public string getSelectedColorID() {
        return _selectedColorID;
    }
    /// <summary>
    /// Reads the working copy, so it reflects decals placed but not yet saved; false when no copy
    /// exists.
    /// </summary>
    public bool wasDecalPlaced()
    {
        return _customizationCopy != null && _customizationCopy.hasDecals();
    }

    #endregion

	//===================================

	protected override void onAwake()
	{
		// The garage is created here so that it already exists, inactive, when onEnter switches it
		// on.
		base.onAwake();

		perpareGarage();
	}
    /// <summary>
    /// Instantiates only while _garage is null, so repeated calls reuse one garage; whatever exists
    /// afterwards is deactivated until onEnter. Without a prefab it logs an error and _garage stays
    /// null.
    /// </summary>
    public void perpareGarage()
    {
        //instantiate the garage
        if (_garage == null)
        {
            if (customizationGaragePrefab != null)
            {
                Debug.Log("Instantiating customization garage.");

                _garage = Instantiate(customizationGaragePrefab);
                if (_garage == null)
                {
                    Debug.LogError("Instantiating the customization garage failed!", gameObject);
                    return;
                }

                //do not set parent so this works with persistent singletons like prefabs
            }
            else
            {
                Debug.LogError("No customization garage prefab set!", gameObject);
            }
        }

        //disable the instantiated garage
        if (_garage != null)
        {
            _garage.gameObject.SetActive(false);
        }
    }

	protected override void onEnter()
	{
        _wasEntered = true;
        _targetState = null;

        //stop unlocking coroutine
        if (_unlockBusCo != null)
        {
            // An unlock still pending from the last leave is stopped because, when it finished, it
            // would unlock the bus and reset _selectedBusID to -1 under this new entry.
            if (GARRETRAFriendSingleton<CoroutineExecutor>.instance(this))
            {
                GARRETRAFriendSingleton<CoroutineExecutor>.instance(this).StopCoroutine(_unlockBusCo);
            }
            _unlockBusCo = null;
        }

        //register to events
		btnPaintJob.registerOnInput(btnPaintJobPressed);
		// Every registration here has a matching unregister in onLeave; keep both lists in step
		// when adding a control.
		btnDecals.registerOnInput(btnDecalsPressed);
		btnAds.registerOnInput(btnAdsPressed);
		btnConfirm.registerOnInput(btnConfirmPressed);
		btnCancel.registerOnInput(btnCancelPressed);
		btnExit.registerOnInput(btnExitPressed);
        btnApplyToAll.registerOnInput(onApplyToAllPressed);

        scaleSlider.registerOnInput(onScaleChanged);

        // All three containers share onItemClicked, which tells the item kinds apart by item.type.
        slotsContainer.registerOnItemClicked(onItemClicked);
        decalsContainer.registerOnItemClicked(onItemClicked);
        colorsContainer.registerOnItemClicked(onItemClicked);
        
        //activate the garage
        _garage.gameObject.SetActive(true);
		
        //get the company data
		_companyData = GARRETRAFriendSingleton<Company>.instance(this).getCompanyData();
        
        //spawn the bus in the garage
        if (getSelectedBus() == null) {
            //very unlikely, but that means, that the bus or this state was started to early
            Debug.LogError(string.Format("The last selected bus [{0}] was not found in the company's owned busses, " +
                                         "or it was locked by someone else (which should not be possible)!",
                                         _selectedBusID),
                           gameObject);
            // Without an editable bus there is nothing to clone or spawn, so the state hands
            // control back before any garage or texture setup.
            TabletMenuStateMachine.inst.switchTo<TabletMenuBusState>();
            return;
        }

		// Edits work on a clone so the stored customization stays untouched until saved; spawnBus
		// gets the clone and hands back the colliders used for decal placement.
		_customizationCopy = getSelectedBus().customization.clone();
        var busInstance = _garage.spawnBus(_customizationCopy, getSelectedBus().busModel, out _customizationCollider, out _customizationColliderBendy);

		//set the customization
		if (busInstance) {
			// apply on this component is what makes each later edit visible on the spawned bus.
			_customizationInstance = busInstance.GetComponent<BusCustomization>();
		}

		//select the paint tab
		btnDecals.setStateWithoutCallbacks(false);
		// The toggles are set without callbacks so the press handlers do not run; the tab is then
		// shown explicitly below.
		btnAds.setStateWithoutCallbacks(false);
		btnPaintJob.setStateWithoutCallbacks(true);

		// Cancelling first clears _anyChange and re-clones the copy, so the following
		// showTab(Paint) cannot be stopped by the unsaved-changes dialogue.
		btnCancelPressed(0);
		showTab(CustomizationTab.Paint);
        
        //set sun to normal weather
        GARRETRAFriendSingleton<WeatherSystem>.instance(this).setWeather(0);
        
		//set render texture
		var rect = RectTransformUtility.PixelAdjustRect(busImage.rectTransform, busImage.canvas);

		// Sized to the pixel-adjusted rect of busImage with a 24-bit depth buffer; a 640.4 by
		// 359.6 rect, for example, rounds to 640 by 360.
		_renderTexture = new RenderTexture(Mathf.RoundToInt(rect.width), Mathf.RoundToInt(rect.height), 24);
		_renderTexture.Create();

		busImage.texture = _renderTexture;
		// The garage camera draws into the texture that busImage displays, which is also the space
		// setDecalPosFromClick casts its rays in.
		_garage.getCamera().targetTexture = _renderTexture;

        // Runs on this component, unlike the unlock coroutine, which runs on the
        // CoroutineExecutor.
        StartCoroutine(slowLockUpdateCo());
	}

	/// <summary>
	/// Any answer to the lock-lost dialogue returns to TabletMenuBusState.
	/// </summary>
	private void onForceLeaveResult(DialogueResult res)
    {
        TabletMenuStateMachine.inst.switchTo<TabletMenuBusState>();
    }

    /// <summary>
    /// Handle to the unlock coroutine on the CoroutineExecutor, kept so onEnter can stop it;
    /// unlockBusCo clears it when done.
    /// </summary>
    private IEnumerator _unlockBusCo;
	/// <summary>
	/// Every 30 seconds it renews the lock on the selected bus inside a synced company operation;
	/// when the bus is gone, not editable, or the lock call fails, it opens a dialogue whose answer
	/// leaves the state.
	/// </summary>
	private IEnumerator slowLockUpdateCo() {
        while (true) {
            yield return new WaitForSeconds(30f);

            //lock / update the bus
            bool canEdit = getSelectedBus() != null;
            if (canEdit) {
                //try to lock the bus
                yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance(this).performSyncedOperation(() => {
                    // The lock call's result replaces canEdit, so a failed renewal is handled
                    // exactly like a sold or foreign-locked bus.
                    canEdit = GARRETRAFriendSingleton<Company>.instance(this).lockBus(_selectedBusID); //extend lock or lock
                }));
            }
            
            //if not ok, display a message for the user
            if (!canEdit) {
                // The error is logged only when a bus ID is still set; the dialogue opens either
                // way.
                if (_selectedBusID >= 0) {
                    Debug.LogError(string.Format("SelectedBus was sold or locked by someone else! ID: {0}", _selectedBusID), this);
                }
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(onForceLeaveResult,
                                                                       GeneralDialogue.DialogueMode.Ok,
                                                                       BUSLocaKeys.dlg_busAlreadyLocked_title,
                                                                       BUSLocaKeys.dlg_busAlreadyLocked_content);
            }
        }
	}
	
	protected override void onLeave()
	{
		//unregister from events
        btnPaintJob.unregisterOnInput(btnPaintJobPressed);
        btnDecals.unregisterOnInput(btnDecalsPressed);
        btnAds.unregisterOnInput(btnAdsPressed);
        btnConfirm.unregisterOnInput(btnConfirmPressed);
        btnCancel.unregisterOnInput(btnCancelPressed);
        btnExit.unregisterOnInput(btnExitPressed);
        btnApplyToAll.unregisterOnInput(onApplyToAllPressed);

        slotsContainer.unregisterOnItemClicked(onItemClicked);
        decalsContainer.unregisterOnItemClicked(onItemClicked);
        colorsContainer.unregisterOnItemClicked(onItemClicked);

        //garage cleanup
        if (_garage) {
			// The camera is detached before the texture is released below, so it no longer targets
			// a texture that is about to be destroyed.
			_garage.getCamera().targetTexture = null;
			_garage.despawnBus();
            _garage.gameObject.SetActive(false);

            //do not destroy so it works with persistent singletons
		}

		//destroy the render texture
        if (_renderTexture) {
            // A new render texture is made on each onEnter, so the old one is released and
            // destroyed here.
            _renderTexture.Release();
            Destroy(_renderTexture);
        }
        
        //unlock the bus and it's changes (cancel all changes)
        if (_wasEntered && _selectedBusID != -1 && GARRETRAFriendSingleton<CoroutineExecutor>.instance(this)) {
            // Unsaved edits lived only in the copy and are dropped; the unlock runs on the
            // CoroutineExecutor, and its handle lets a quick re-entry stop it.
            _unlockBusCo = unlockBusCo();
            GARRETRAFriendSingleton<CoroutineExecutor>.instance(this).StartCoroutine(_unlockBusCo);
        }

        _wasEntered = false;
    }

	/// <summary>
	/// With unsaved changes the transition is refused, _nextTab is pinned to the current tab, and
	/// the target is passed on so the dialogue's Yes or No completes the switch afterwards.
	/// </summary>
	public override bool _allowTransitionTo(BasicMenuState targetState, ref string reason) {
        if (_anyChange) {
            _nextTab = _currTab;
            reason = "There are changes on the customization!";
            showYesNoCancelDialogue(targetState);
            return false;
        }
        return base._allowTransitionTo(targetState, ref reason);
	}

    /// <summary>
    /// Unlocks inside a synced company operation when the bus is still editable; in both branches
    /// it then clears the bus ID and its own handle, so a later onLeave will not unlock again until
    /// setSelectedBus is called.
    /// </summary>
    private IEnumerator unlockBusCo() {
        if (getSelectedBus() == null) {
            //very unlikely, but that means the bus was sold
            Debug.LogWarning("The selected bus was null or locked by someone else, cannot unlock it!");
        } else {
            yield return GARRETRAFriendSingleton<CoroutineExecutor>.instance(this).StartCoroutine(GARRETRAFriendSingleton<Company>.instance(this).performSyncedOperation(() => {
                GARRETRAFriendSingleton<Company>.instance(this).unlockBus(_selectedBusID);
            }));
        }

        _selectedBusID = -1;
        _unlockBusCo = null;
    }
	
	/// <summary>
	/// Holding "Lock Screen" orbits the garage camera with LookY times 0.1 and negated LookX times
	/// 0.2; Scroll zooms every frame, negated and scaled by 0.1.
	/// </summary>
	private void Update()
	{
		if (_garage != null) {

			bool dragged = InputSetup.GetButton("Lock Screen");
			
			if (dragged) {
				_garage.orbitCamPoint(InputSetup.GetAxis("LookY") * 0.1f,
									  -InputSetup.GetAxis("LookX") * 0.2f);
			}
			_garage.zoomCamPoint(-InputSetup.GetAxis("Scroll") * 0.1f);

		}

        // Placement runs on the press frame, and on held frames only after a press hit the bus; it
        // needs a chosen slot whose texture resolves.
        if (InputSetup.GetButtonDown("Interact") || (_clickedOnBus && InputSetup.GetButton("Interact"))) {
            if (_chosenSlot != null && _chosenSlot.getTexture() != null) {
                setDecalPosFromClick();
            }
        } else {
            _clickedOnBus = false;
        }
	}

    /// <summary>
    /// Casts a ray from the mouse through the garage camera into the bus colliders and stores the
    /// hit as the chosen slot's position and rotation in bus-local space.
    /// </summary>
    private void setDecalPosFromClick() {
        if (_customizationCollider == null && _customizationColliderBendy == null) {
            return; //no bus
        }
        
        // The null camera argument makes RectTransformUtility treat the mouse position as
        // screen-space overlay coordinates.
        if (RectTransformUtility.RectangleContainsScreenPoint(busImage.rectTransform, Input.mousePosition, null)) {
            //need to convert it to a non-uhd rect, otherwise the raycast for the mouse point will be wrong
            Vector2 point;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(busImage.rectTransform, Input.mousePosition, null, out point);

            var ray = _garage.getCamera().ScreenPointToRay(point);
            RaycastHit hit;
            // The main collider is tested first and the bendy one only if it misses, each up to
            // 150 units along the ray.
            if ((_customizationCollider && _customizationCollider.Raycast(ray, out hit, 150f))
             || (_customizationColliderBendy && _customizationColliderBendy.Raycast(ray, out hit, 150f))) {
                _clickedOnBus = true;

                // Stored in bus-local space so the decal keeps its place relative to the bus
                // model.
                _chosenSlot.pos = _customizationInstance.transform.InverseTransformPoint(hit.point);

                //next tries to detect the normal in +-x,+-y and +-z directions only
                var v = hit.normal;
                // dir stays up when the hit normal's dot with right, left, forward or back exceeds
                // 0.85, and becomes forward when none does, as on the roof.
                Vector3 dir = Vector3.up;
                if (HelperFunctions.dot(v, Vector.Right) > 0.85f) v = Vector.Right;
                else if (HelperFunctions.dot(v, Vector.Left) > 0.85f) v = Vector.Left;
                else if (HelperFunctions.dot(v, Vector.Forward) > 0.85f) v = Vector.Forward;
                else if (HelperFunctions.dot(v, Vector.Back) > 0.85f) v = Vector.Back;
                else {
                    v = Vector.Up;
                    dir = Vector.Forward;
                }

                // The rotation's up axis is the hit normal in bus-local space, and its forward
                // axis is dir.
                _chosenSlot.rot = Quaternion.LookRotation(dir, _customizationInstance.transform.InverseTransformDirection(hit.normal));
	

                // Writes the slot's color, texture and size, reapplies the copy to the bus and
                // reprices it.
                updateCustomization();
            }
        }
    }

	/// <summary>
	/// Only the toggle being switched on acts; the handler of the toggle switched off gets false
	/// and does nothing.
	/// </summary>
	private void btnPaintJobPressed(bool state)
	{
		if (state) {
			showTab(CustomizationTab.Paint);
        }
	}

	private void btnDecalsPressed(bool state)
	{
		if (state) {
			showTab(CustomizationTab.Decals);
		}
	}

	private void btnAdsPressed(bool state)
	{
		if (state) {
			showTab(CustomizationTab.Ads);
		}
	}

	/// <summary>
	/// After saving, re-showing the current tab resets the selections, slider and cost display.
	/// </summary>
	private void btnConfirmPressed(byte data)
	{
		saveCustomization();
		showTab(_currTab);
	}

    /// <summary>
    /// Slots without information lose their texture ID and position, so saved or copied data
    /// carries no leftover values from empty slots.
    /// </summary>
    private void cleanCustomizationCopy() {
		//clean the customization
		if (_customizationCopy != null) {
			foreach (var data in _customizationCopy.decalSlots) {
				if (data != null && !data.hasInformation()) {
					data.textureID = string.Empty;
					data.pos = null;
				}
			}
			foreach (var data in _customizationCopy.adSlots) { 
				if (data != null && !data.hasInformation()) {
					data.textureID = string.Empty;
					data.pos = null;
				}
			}
		}
    }

    /// <summary>
    /// Saves the customization.
    /// </summary>
    private void saveCustomization() {
        // Cleaning comes before the coroutine, which reads the copy. _anyChange is cleared even
        // when the bus is no longer editable and nothing is saved.
        cleanCustomizationCopy();

        if (getSelectedBus() != null) {
            GARRETRAFriendSingleton<CoroutineExecutor>.instance(this).StartCoroutine(saveCustomizationCo());
        }

        _anyChange = false;
    }

    /// <summary>
    /// Assigns the copy object itself to the bus, charges _costForApply as last computed, and logs
    /// the change for a shared online company.
    /// </summary>
    private IEnumerator saveCustomizationCo() {
        yield return GARRETRAFriendSingleton<CoroutineExecutor>.instance(this).StartCoroutine(GARRETRAFriendSingleton<Company>.instance(this).performSyncedOperation(() => {
            //save the customization in the data
            if (getSelectedBus() != null) {
                // The bus now holds this very object; reloadCustomization below re-clones it, so
                // later edits do not reach the stored data.
                getSelectedBus().customization = _customizationCopy;

                //pay
                if (_costForApply > 0) {
                    GARRETRAFriendSingleton<Company>.instance(this).payForCustomization(_costForApply);
                }

                //add changelog
                if (GARRETRAFriendSingleton<Company>.instance(this).isSharedAndOnline()) {
                    GARRETRAFriendSingleton<Company>.instance(this).addChangelogLine(new CompanyChangelog.AppliedSingleCustomization {
                        busID = getSelectedBus().ID,
                        customizationCost = Mathf.RoundToInt(_costForApply)
                    });
                }
            } else {
                Debug.LogError("Someone locked the bus while I was customizing it! This should not be possible.");
            }
        }));

        //send changes to everyone (if online)
        if (GARRETRAFriendSingleton<Company>.instance(this).isSharedAndOnline()) {
            GARRETRAFriendSingleton<NetworkManager>.instance(this).sendEventToPhoton(NetworkManager.EventCode.BusStateUpdated);
        }

		//reload the customization
        reloadCustomization();
	}

	/// <summary>
	/// Discards edits by clearing the flag and re-cloning the stored customization; onEnter also
	/// calls it to start from clean state.
	/// </summary>
	private void btnCancelPressed(byte data)
	{
        _anyChange = false;
		reloadCustomization();
		showTab(_currTab);
	}

	/// <summary>
	/// With unsaved changes the dialogue is given TabletMenuBusState as its target; otherwise the
	/// switch happens at once.
	/// </summary>
	private void btnExitPressed(byte data)
	{
        var tabletMenuBusState = TabletMenuStateMachine.inst.getStateInstance<TabletMenuBusState>();
		if (_anyChange) {
            showYesNoCancelDialogue(tabletMenuBusState);
		} else {
            TabletMenuStateMachine.inst.switchToState(tabletMenuBusState);
		}
    }

	/// <summary>
	/// When the bus is no longer editable the copy is kept, but it is still reapplied to the bus,
	/// and repricing then yields 0 because there is no bus to compare with.
	/// </summary>
	private void reloadCustomization()
	{
		//reload the last
        if (getSelectedBus() != null) {
            _customizationCopy = getSelectedBus().customization.clone();
		}

		//reload the customization
		if (_customizationInstance) {
			_customizationInstance.apply(_customizationCopy);
		}

		updateCostAndEarnings();
    }



    /// <summary>
    /// Sums the cost of giving the copy to every other owned bus of the same model and counts those
    /// buses, including ones that cannot be edited. For example, three such buses of which one has
    /// a different paint count 3 and add at least paintJobCost.
    /// </summary>
    private long calcTotalCostToApplyCustomizationToAll(Company.CompanyData.BusInfo bus, out int foundBuses) {
        foundBuses = 0;
        if (bus == null) {
            return 0;
        }
        
        long res = 0;
        foreach (var b in GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().ownedBusses) {
            if (b.busModel != bus.busModel) {
                continue;
            }
            if (b == bus) {
                continue;
            }

            res += calcCostForCustomization(_customizationCopy, b.customization);
            foundBuses++;
        }
        
        return res;
    }

    /// <summary>
    /// The dialogue shows the count and estimated cost; any answer other than No applies the copy.
    /// </summary>
    private void onApplyToAllPressed(byte data) {
        if (_customizationCopy == null) {
            return;
        }

        int count = 0;
        var cost = calcTotalCostToApplyCustomizationToAll(getSelectedBus(), out count);
        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(res => {
            if (res == DialogueResult.No) {
                return; //ignore
            }

            applyCurrentCustomizationToOtherBusesCo();
        }, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.dlg_applyCustomizationToOthers_title.localized,
        BUSLocaKeys.dlg_applyCustomizationToOthers_content_.localize(count, cost.toCurrency()));
    }

    /// <summary>
    /// Cleans the copy, then in one synced operation gives each editable other bus of the same
    /// model its own clone, counts the non-editable ones as skipped and pays the summed cost once.
    /// The selected bus itself is not saved here.
    /// </summary>
    private void applyCurrentCustomizationToOtherBusesCo() {
        Company.CompanyData.BusInfo bus = getSelectedBus();
        cleanCustomizationCopy();

        //do stuff
        GARRETRAFriendSingleton<CoroutineExecutor>.instance(this).StartCoroutine(GARRETRAFriendSingleton<Company>.instance(this).performSyncedOperation(() => {

            int count = 0;
            long cost = 0;
            foreach (var b in GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().ownedBusses) {
                if (b.busModel != bus.busModel) {
                    continue;
                }
                if (b == bus) {
                    continue;
                }

                //cannot be edited
                if (!b.canEdit()) {
                    count++;
                    continue;
                }

                //add the costs
                cost += calcCostForCustomization(_customizationCopy, b.customization);

                //set the customization
                b.customization = _customizationCopy.clone();
            }

            //pay
            if (cost > 0) {
                GARRETRAFriendSingleton<Company>.instance(this).payForCustomization(cost);
            }

            //add changelog
            if (GARRETRAFriendSingleton<Company>.instance(this).isSharedAndOnline()) {
                GARRETRAFriendSingleton<Company>.instance(this).addChangelogLine(new CompanyChangelog.AppliedCustomizationToAll {
                    busID = getSelectedBus().ID,
                    customizationCost = Mathf.RoundToInt(cost)
                });
            }

            //send changes to everyone (if online)
            if (GARRETRAFriendSingleton<Company>.instance(this).isSharedAndOnline()) {
                GARRETRAFriendSingleton<NetworkManager>.instance(this).sendEventToPhoton(NetworkManager.EventCode.BusStateUpdated);
            }

            //display skipped buses
            if (count > 0) {
                // A dialogue listing the skipped buses and the actual cost is opened a frame
                // later, from this component.
                StartCoroutine(showSkippedBusesForApply(count, cost));
            }
        }));

    }

    private IEnumerator showSkippedBusesForApply(int skipped, long actualCost) {
        yield return null; //wait for saving to complete

        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok,
        BUSLocaKeys.dlg_applyCust_skippedBus_title.localized,
        BUSLocaKeys.dlg_applyCust_skippedBus_content_.localize(skipped, actualCost.toCurrency()));
    }

    //===================================

	/// <summary>
	/// Shows the tab.
	/// </summary>
	/// <param name="tab">Tab.</param>
	private void showTab(CustomizationTab tab)
	{
		//check for changes
		bool anyChange = (tab != _currTab);
		// Only a real tab change with unsaved edits is intercepted; re-showing the current tab, as
		// confirm and cancel do, resets it directly.
		if (anyChange && _anyChange) {
			_nextTab = tab;
			showYesNoCancelDialogue();
			return;
		}

		//change tab
		_currTab = tab;

		// Without a copy only _currTab changes and the containers are left as they are.
		if (_customizationCopy == null) {
			return;
		}

        // Every tab display starts without a selection, with zero cost and with scale 1.
        _selectedSlotID = string.Empty;
		_selectedDecalID = string.Empty;
		_selectedColorID = string.Empty;
		_costForApply = 0;
        scaleSlider.Element.minValue = 0.1f;
		scaleSlider.Element.value = _chosenScale = 1f;
		scaleSlider.gameObject.SetActive(_currTab != CustomizationTab.Paint);

        switch (_currTab) {
			case CustomizationTab.Paint:
				//update ui
                showOptions(true);
                slotsContainer.transform.parent.gameObject.SetActive(false);
                decalsContainer.transform.parent.gameObject.SetActive(false);
                colorsContainer.transform.parent.gameObject.SetActive(true);
                if (colorGroupGrid != null) {
                    colorGroupGrid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    colorGroupGrid.constraintCount = 6;
                }

                //update container
				colorsContainer.setInteractable(true);
				scaleSlider.setInteractable(false);
                // applyColor is the per-item callback, and the company's unlocked bus colors list
                // is passed along.
                colorsContainer.initializeColorsContainer(Config.data.getBusColors(), applyColor, _companyData.unlockedBusColors);

				var selColID = string.Empty;

                // The color whose value equals mainColor exactly is preselected; when none
                // matches, an empty ID is selected.
                foreach (var item in Config.data.getBusColors()) {
					if (item.Value == _customizationCopy.mainColor) {
						selColID = item.Key;
						break;
					}
				}

				colorsContainer.selectItem(selColID);
                break;
			case CustomizationTab.Decals:
                //update ui
                showOptions(false);
                slotsContainer.transform.parent.gameObject.SetActive(true);
                decalsContainer.transform.parent.gameObject.SetActive(true);
                colorsContainer.transform.parent.gameObject.SetActive(true);
                if (colorGroupGrid != null) {
                    colorGroupGrid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    colorGroupGrid.constraintCount = 2;
                }

                //update containers
                slotsContainer.initializeSlotsContainer(new List<BusCustomization.DecalData>(_customizationCopy.decalSlots), applyDecalSlot);
				decalsContainer.initializeDecalsContainer(Config.data.getDecalTextures(true, false), applyTexture, _companyData.unlockedAndModdedDecalTextures);
				colorsContainer.initializeColorsContainer(Config.data.getBusColors(), applyColor, _companyData.unlockedDecalColors);

				colorsContainer.selectItem(string.Empty);

				// Decal and color choices stay disabled until a slot is chosen;
				// updateCustomization enables them.
				decalsContainer.setInteractable(false);
				colorsContainer.setInteractable(false);
				scaleSlider.setInteractable(false);

				break;
			case CustomizationTab.Ads:
                //update ui
                showOptions(false);
                slotsContainer.transform.parent.gameObject.SetActive(true);
                decalsContainer.transform.parent.gameObject.SetActive(true);
                colorsContainer.transform.parent.gameObject.SetActive(false);
                if (colorGroupGrid != null) {
                    colorGroupGrid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                    colorGroupGrid.constraintCount = 2;
                }

                //update container
				slotsContainer.initializeSlotsContainer(new List<BusCustomization.DecalData>(_customizationCopy.adSlots), applyDecalSlot);
				decalsContainer.initializeDecalsContainer(Config.data.getAdTextures(false), applyTexture, _companyData.unlockedAdTextures);
				colorsContainer.selectItem(string.Empty);

				decalsContainer.setInteractable(false);
                scaleSlider.setInteractable(false);
                scaleSlider.Element.minValue = 1f;
                break;
		}

		updateCostAndEarnings();
		// Forces the canvas layout to be rebuilt at once after the containers changed.
		Canvas.ForceUpdateCanvases();

		// Cleared after all setup, so the newly shown tab starts with no pending edits.
		_anyChange = false;
	}

    /// <summary>
    /// Switches the decal and color containers themselves; showTab separately switches their parent
    /// objects.
    /// </summary>
    private void showOptions(bool show) {
        decalsContainer.gameObject.SetActive(show);
        colorsContainer.gameObject.SetActive(show);
    }

    /// <summary>
    /// Shows the yes no cancel dialogue.
    /// </summary>
    /// <param name="targetState">The State the current state will change to if the display returns yes or no. If this value is null, there is no statechange.</param>
    private void showYesNoCancelDialogue(BasicMenuState targetState = null)
    {
        // The target is stored for onTabChangeResult, and dropping _chosenSlot makes the next slot
        // pick count as a change that reloads its values into the UI.
        _targetState = targetState;
        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(onTabChangeResult, GeneralDialogue.DialogueMode.YesNoCancel,
        BUSLocaKeys.ui_customizationChanged, BUSLocaKeys.ui_customizationChangedDialogue);
		_chosenSlot = null;
	}

    /// <summary>
    /// Yes saves and No discards before _nextTab is shown; any other answer restores the toggles to
    /// _currTab and keeps the edits.
    /// </summary>
    private void onTabChangeResult(DialogueResult res) {
        if (res == DialogueResult.Yes) {
            saveCustomization();
            showTab(_nextTab);
        } else if (res == DialogueResult.No) {
            //abort by user
            _anyChange = false;
            reloadCustomization();

            showTab(_nextTab);
        } else {
            //close and cancel
            //update tab selection (or exit)
            bool temp = _anyChange;
			//reset selection (or exit)
			btnPaintJob.setSelected(_currTab == CustomizationTab.Paint, true);
			// Selecting with callbacks can run a toggle handler and, through showTab, clear
			// _anyChange, so the flag is saved in temp before and restored after.
			btnDecals.setSelected(_currTab == CustomizationTab.Decals, true);
			btnAds.setSelected(_currTab == CustomizationTab.Ads, true);
            _anyChange = temp;
        }

        // The pending state switch happens unless the result is Close.
        if (res != DialogueResult.Close && _targetState != null) {
			TabletMenuStateMachine.inst.switchToState(_targetState);
        }
    }

    //===================================

	private void updateChoicesFromSelection()
	{
		// Each tab turns the selected IDs into chosen values in its own way, and
		// updateCustomization then writes them into the copy.
		switch (_currTab) {
			case CustomizationTab.Paint:
				updateColorChoiceFromSelection();
				break;
			case CustomizationTab.Decals:
				updateChoicesFromSelection(_customizationCopy.decalSlots);
				break;
			case CustomizationTab.Ads:
				updateChoicesFromSelection(_customizationCopy.adSlots);
				break;
		}

		updateCustomization();
	}

	private void updateColorChoiceFromSelection()
	{
		// A non-empty ID is looked up in the configured bus colors by key.
		if (_selectedColorID == string.Empty) {
			_chosenColor = null;
		} else {
			_chosenColor = Config.data.getBusColors()[_selectedColorID];
		}
	}

	/// <summary>
	/// Clearing the slot selection also clears the color and decal choices and hides the options,
	/// but only if a slot was chosen before. Choosing a different slot loads its color, texture and
	/// scale into the UI, while re-choosing the same slot only refreshes the color from its ID.
	/// </summary>
	private void updateChoicesFromSelection(BusCustomization.DecalData[] slots)
	{
		if (_selectedSlotID == string.Empty) {
			//check if it was not null before
			bool tempChanged = _chosenSlot != null;

			//set to null
			_chosenSlot = null;
			if (tempChanged) {
				_chosenColor = null;
				_selectedDecalID = string.Empty;
				colorsContainer.selectItem(string.Empty);
				decalsContainer.selectItem(string.Empty);
                showOptions(false);
            }

		} else {
            showOptions(true);

			//get the data
			bool changed = _chosenSlot != slots[int.Parse(_selectedSlotID)];
			_chosenSlot = slots[int.Parse(_selectedSlotID)];

			//update
			if (changed && _chosenSlot != null) {
				// An empty slot keeps the previous color, decal and scale choices, which are then
				// shown in the UI.
				if (_chosenSlot.textureID != string.Empty) {
					_chosenColor = _chosenSlot.color;
					_selectedColorID = string.Empty;
                    foreach (var item in Config.data.getBusColors()) {
						// The slot's color is matched back to a color ID by exact equality;
						// without a match the ID stays empty.
						if (_chosenColor == item.Value) {
							_selectedColorID = item.Key;
							break;
						}
					}

					_selectedDecalID = _chosenSlot.textureID;
                    // Scale is read from size.x because updateCustomization writes the scale into
                    // both x and z.
                    _chosenScale = _chosenSlot.size.x;
                }

                //set ui values
				colorsContainer.selectItem(_selectedColorID);
				decalsContainer.selectItem(_selectedDecalID);
				scaleSlider.setValue(_chosenScale);
			} else {
				updateColorChoiceFromSelection();
			}
		}
	}

	/// <summary>
	/// Updates the customization.
	/// </summary>
	private void updateCustomization()
	{
		//update customization
		if (_currTab == CustomizationTab.Paint) {
			// Paint sets mainColor from the chosen color. Decals and Ads write color, texture ID
			// and size into the chosen slot, with y fixed at 0.5: scale 1.5 gives size (1.5, 0.5,
			// 1.5).
			if (_chosenColor.HasValue) {
				_customizationCopy.mainColor = _chosenColor.Value;
			} else {
				_customizationCopy.mainColor.a = -1; //mark as invisible
			}
		} else {
			//NOTE: _chosenSlot can be null

			if (_chosenSlot != null) {
				// A chosen slot enables the decal, color and scale controls that showTab disabled.
				decalsContainer.setInteractable(true);
				colorsContainer.setInteractable(true);
				scaleSlider.setInteractable(true);
				
				_chosenSlot.color = _chosenColor;
				_chosenSlot.textureID = _selectedDecalID;
				var size = Vector3.one * 0.5f;
				size.x = size.z = _chosenScale;
				_chosenSlot.size = size;
				
				var slotItem = slotsContainer.getItem(_selectedSlotID);
				if (slotItem) {
					var tex = _chosenSlot.getTexture();

					slotItem.setTexture(tex);
					// The slot icon is tinted with the chosen color, or white without one, and is
					// always white when the texture does not resolve.
					slotItem.setColor(tex != null ? _chosenColor ?? Color.white : Color.white);
				}
			} else {
				decalsContainer.setInteractable(false);
				colorsContainer.setInteractable(false);
			}
		}

		//apply
		if (_customizationInstance) {
			_customizationInstance.apply(_customizationCopy);
		}

		updateCostAndEarnings();
	}

    /// <summary>
    /// Locked items are ignored. Unselecting only matters for slots, which may be left with no
    /// selection, and choosing a slot, unlike a decal or color, does not set _anyChange.
    /// </summary>
    private void onItemClicked(CustomizationUIItem item, bool state) {
        if (item == null || item.isLocked()) {
            return; //no item or item is locked
        }

        if (!state) {
            //slot container can have empty selection, other ones cannot
            if (item.type == CustomizationUIItem.ItemType.Slot) {
                _selectedSlotID = string.Empty;
            } else {
                return; //do not change anything
            }
        } else {
            //apply change
            switch (item.type) {
            case CustomizationUIItem.ItemType.Slot:
                _selectedSlotID = item.id;
                break;
            case CustomizationUIItem.ItemType.Decal:
                _selectedDecalID = item.id;
                _anyChange = true;
                break;
            case CustomizationUIItem.ItemType.Color:
                _selectedColorID = item.id;
                _anyChange = true;
                break;
            default:
                Debug.LogWarning("Not implemented!");
                return;
            }
        }
        updateChoicesFromSelection();
    }

    /// <summary>
    /// Every slider move counts as an unsaved change and is pushed through the same path as a
    /// click.
    /// </summary>
    private void onScaleChanged(float value) {
		_anyChange = true;
		_chosenScale = value;

		updateChoicesFromSelection();
    }

    //===================================

    /// <summary>
    /// Calculates the cost for the difference between two customizations for one bus.
    /// </summary>
    /// <returns>The cost for the difference between the two busses.</returns>
    /// <param name="newCustomization">New customization.</param>
    /// <param name="bus">Bus - Info.</param>
	private long calcCostForCustomization(BusCustomization.Data newCustomization, Company.CompanyData.BusInfo bus) {
		if (bus == null || bus.customization == null) {
			return 0;
		}

        return calcCostForCustomization(newCustomization, bus.customization);
	}

	/// <summary>
	/// Calculates the cost for the difference between two customizations for one bus.
	/// </summary>
	/// <returns>The cost for the difference between the two busses.</returns>
	/// <param name="newCustomization">New customization.</param>
	/// <param name="oldCustomization">Old customization (already installed).</param>
	private long calcCostForCustomization(BusCustomization.Data newCustomization, BusCustomization.Data oldCustomization)
	{
		// Pairs slots by index up to the shorter array and ignores colors on ad slots. For
		// example, new paint, one recolored decal and one swapped ad cost paintJobCost +
		// decalChangeCost + adOneTimeChangeCost.
		if (newCustomization == null || oldCustomization == null) {
			return 0;
		}

		long cost = 0;

		//determine paint job cost
		cost += (newCustomization.mainColor == oldCustomization.mainColor) ? 0 : Config.data.paintJobCost;

		//determine decal change costs
		for (int i = 0; i < newCustomization.decalSlots.Length && i < oldCustomization.decalSlots.Length; i++) {
			var a = newCustomization.decalSlots[i];
			var b = oldCustomization.decalSlots[i];

			if (!b.hasInformation() && !a.hasInformation()) {
				continue;
			}

			if ((a.hasInformation() == b.hasInformation()) && //check decals
				(a.textureID == b.textureID) &&
				(!(a.textureID != string.Empty) || a.color == b.color)) //check only if texture exists on a and b
			{
				continue;
			}

			//decal was added, removed or changed
			cost += Config.data.decalChangeCost;
		}

		//determine ad slot costs
		for (int i = 0; i < newCustomization.adSlots.Length && i < oldCustomization.adSlots.Length; i++) {
			var a = newCustomization.adSlots[i];
			var b = oldCustomization.adSlots[i];

			if (!a.hasInformation() && !b.hasInformation()) {
				continue;
			}

			if (((a.hasInformation() != b.hasInformation()) || //check if a or b have info
				 (a.textureID != b.textureID))) //check texture
			{
				// An ad slot costs only when its information appears or disappears or its texture
				// changes.
				cost += Config.data.adOneTimeChangeCost;
			}
		}

		return cost;
	}

	/// <summary>
	/// Updates the cost and earnings
	/// </summary>
	private void updateCostAndEarnings() {
		earningsText.gameObject.SetActive(_currTab == CustomizationTab.Ads);
		long earnings = (_currTab != CustomizationTab.Ads || _customizationCopy == null) ? 0 : _customizationCopy.getEarningFromAds();
		
        _costForApply = calcCostForCustomization(_customizationCopy, getSelectedBus());
		costText.text = (_costForApply <= 0) ? string.Empty : (-_costForApply).toCurrency();
        earningsText.text = (_currTab != CustomizationTab.Ads) ? string.Empty : earnings.toCurrency();
	}

    //===================================

	private void applyColor(Color color, CustomizationUIItem item)
	{
		// applyColor and applyTexture are the per-item drawing callbacks passed to the color and
		// decal containers.
		item.setColor(color);
	}

	private void applyTexture(Texture tex, CustomizationUIItem item)
	{
		item.setTexture(tex);
	}

	/// <summary>
	/// A null slot is drawn black with no texture, and a slot without information gets no texture
	/// and a white tint.
	/// </summary>
	private void applyDecalSlot(BusCustomization.DecalData data, CustomizationUIItem item)
	{
		if (data != null) {
			var tex = (data.hasInformation()) ? data.getTexture() : null;
			item.setTexture(tex);
            item.setColor(tex != null ? data.color ?? Color.white : Color.white);
		} else {
			item.setTexture(null);
			item.setColor(Color.black);
		}
	}
}
