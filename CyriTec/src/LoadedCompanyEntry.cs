/*
 * Fills a company card either from a saved header or from live online company data, then gates
 * loading on sharing, ban state and the Photon connection. fill must run first, because the load
 * and delete callbacks read the stored header. updateForOnlineCompany only rewrites the labels and
 * the ban flag, so loading still uses the header's name. Update reads the spinner state set by
 * setUpdating each frame, and setCanLoadOnline can switch it off. Both delete paths end in
 * deleteThisSave, which removes the save by name and returns the menu to CompaniesMenuState.
 */
using System;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Card for one saved company. It shows the header stats, shows the load and delete buttons only
/// while selected, and deletes the save once the local Steam user is found on its ban list. It
/// implements the NetworkManager friend interface so it can reach NetworkManager through
/// GARRETRAFriendSingleton.
/// </summary>
public class LoadedCompanyEntry : CompanyEntry, GARRETRAFriendSingleton<NetworkManager>.Friend
{
    #region Variables
    //============================================================================================
    // Variables
    //============================================================================================

    [Header("Loaded company card settings")]
    [SerializeField]
    private CyriTec.UIButton loadButton;
    [SerializeField]
    private CyriTec.UIButton deleteButton;
    [SerializeField]
    private Text companyName;
    [SerializeField]
    private Text balanceText;
    [SerializeField]
    private Text reputationText;
    [SerializeField]
    private Text bussesText;
    [SerializeField]
    private Text driversText;
    [SerializeField]
    private Text districtsText;
    [SerializeField]
    private Text isSharedText;
    [SerializeField]
    private Text lastSaveTimeText;
    [SerializeField]
    private RectTransform updatingOverlay;
    [SerializeField]
    private RectTransform updatingIcon;
    [SerializeField]
    float rotationSpeed = 50f;
    /// <summary>
    /// Header from the last fill call; its name keys loading and deleting, and its isShared flag
    /// and ban list drive the load checks.
    /// </summary>
    CompanySaveGameHeader _saveGame;
    /// <summary>
    /// True while the updating overlay is meant to show; Update spins the icon only then.
    /// </summary>
    bool _updating = false;
    /// <summary>
    /// Set by fill or updateForOnlineCompany, and only when a SteamManager instance exists;
    /// otherwise it keeps its previous value, false at first.
    /// </summary>
    bool _banned = false;

    #endregion

    #region Unity Functions
    //============================================================================================
    // Unity Functions
    //============================================================================================

    protected override void onAwake()
    {
        base.onAwake();
        loadButton.registerOnInput(loadButtonClicked);
        deleteButton.registerOnInput(deleteButtonClicked);
        // Starts with the overlay hidden and the spinner stopped until setUpdating(true) is
        // called.
        setUpdating(false);
    }

    public void fill(CompanySaveGameHeader saveGameHeader, DateTime lastTimeSaved)
    {
        companyName.text = saveGameHeader.name;
        balanceText.text = saveGameHeader.money.toCurrency();
        bussesText.text = saveGameHeader.bussesOwned.ToString();
        driversText.text = saveGameHeader.driversHired.ToString();
        districtsText.text = saveGameHeader.districtsUnlocked.ToString();
        // Reputation is floored, so a level of 3.7 shows as 3.
        reputationText.text = Mathf.FloorToInt(saveGameHeader.reputationLevel).ToString();
        isSharedText.text = saveGameHeader.isShared ? BUSLocaKeys.ui_yes.localized : BUSLocaKeys.ui_no.localized;
        // Culture short date of the date part, then a 24-hour time such as 14:05, both formatted
        // with the current language culture.
        lastSaveTimeText.text =
            lastTimeSaved.Date.ToString("d", Registry.currLanguageCultureInfo) + " " + lastTimeSaved.ToString("HH:mm", Registry.currLanguageCultureInfo);
        _saveGame = saveGameHeader;
        if(GARRETRASingleton<SteamManager>.inst)
        {
            // The ban list is matched against the local user's Steam ID; a match opens the ban
            // dialogue, whose Ok deletes this save.
            _banned = _saveGame.banList.Contains(GARRETRASingleton<SteamManager>.inst.getSteamID());
            if (_banned)
            {
                this.notifyAboutBanAndDelete(saveGameHeader.name);
            }
        }
    }

    public void updateForOnlineCompany(Company.CompanyData onlineCompanyData)
    {
        companyName.text = onlineCompanyData.name;
        balanceText.text = onlineCompanyData.money.toCurrency();
        // Counts come from the lengths of the live lists; the last-save label and _saveGame are
        // left unchanged.
        bussesText.text = onlineCompanyData.ownedBusses.Count.ToString();
        driversText.text = onlineCompanyData.hiredDrivers.Count.ToString();
        districtsText.text = onlineCompanyData.unlockedDistricts.ToString();
        reputationText.text = Mathf.FloorToInt(onlineCompanyData.reputationLevel).ToString();
        // An online company is always shown as shared.
        isSharedText.text = BUSLocaKeys.ui_yes.localized;
        if(GARRETRASingleton<SteamManager>.inst)
        {
            _banned = onlineCompanyData.isBanned(GARRETRASingleton<SteamManager>.inst.getSteamID());
            if (_banned)
            {
                this.notifyAboutBanAndDelete(onlineCompanyData.name);
            }
        }
    }

    public void setUpdating(bool updating)
    {
        // The overlay may be unassigned; _updating is still stored so Update can spin the icon.
        if(updatingOverlay && updatingOverlay.gameObject)
            updatingOverlay.gameObject.SetActive(updating);
        _updating = updating;
    }

    public override void setSelected(bool selected)
    {
        base.setSelected(selected);
        // Uses the selected value as stored by the base class, so both buttons follow it.
        loadButton.gameObject.SetActive(this.selected);
        deleteButton.gameObject.SetActive(this.selected);
        if (selected)
        {
            companyName.color = getSelectedColor();
        }
        else
        {
            companyName.color = getUnSelectedColor();
        }
    }

    public void setCanLoadOnline(bool canLoad)
    {
        // Disabling also stops the spinner and sets a tooltip explaining why; enabling clears the
        // tooltip with the None key.
        loadButton.setInteractable(canLoad);
        if(!canLoad)
        {
            setUpdating(false);
            loadButton.setTooltip(BUSLocaKeys.ui_tooltip_cannotLoadOnlineCompany);
        }
        else
        {
            loadButton.setTooltip(GARRETRALocaKey.Consts.None);
        }
    }

    public void Update()
    {
        if (_updating)
        {
            // The angle step is scaled by the frame time, so the spin speed doesn't depend on
            // frame rate.
            updatingIcon.Rotate(0, 0, rotationSpeed * Time.deltaTime);
        }
            
    }

    protected override void onDestroy()
    {
        base.onDestroy();
        // Mirrors the registrations in onAwake so a destroyed card gets no further button
        // callbacks.
        loadButton.unregisterOnInput(loadButtonClicked);
        deleteButton.unregisterOnInput(deleteButtonClicked);
    }

    #endregion

    #region Button callbacks
    //============================================================================================
    // Button Callback Functions
    //============================================================================================

    private void loadButtonClicked(byte value)
    {
        // Local saves load straight away; shared saves first need a clear ban flag and an active
        // or pending Photon connection.
        if (_saveGame.isShared)
        {
            // A ban flag from the last fill or online update blocks loading and repeats the ban
            // dialogue, which deletes the save.
            if (_banned)
            {
                notifyAboutBanAndDelete(_saveGame.name);
                return;
            }
            // NetworkManager is reached through the friend singleton, passing this card as the
            // friend.
            if (GARRETRAFriendSingleton<NetworkManager>.instance<LoadedCompanyEntry>(this).isConnectedOrConnectingToPhotonNetwork())
            {
                // The list's online updates are stopped before the level switch starts.
                entriesController.stopOnlineCompanyUpdate();
                GARRETRASingleton<LevelSwitcher>.inst.loadGame(_saveGame.name);
            }
            else
            {
                // Without a connection, an Ok dialogue returns to the companies menu and the load
                // button stays disabled until setCanLoadOnline enables it again.
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((res) =>
                {
                    CyriTec.SingletonMenuStateMachine<MainMenuStateMachine>.inst.switchToState<CompaniesMenuState>();
                }, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_cannotLoadOnlineCompany_title, BUSLocaKeys.dlg_cannotLoadOnlineCompany_content);
                loadButton.setInteractable(false);
            }
        }
        else
        {
            entriesController.stopOnlineCompanyUpdate();
            GARRETRASingleton<LevelSwitcher>.inst.loadGame(_saveGame.name);
        }
        
    }

    void notifyAboutBanAndDelete(string companyName)
    {
        // The callback ignores the dialogue result, so closing the Ok dialogue always deletes the
        // save.
        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((DialogueResult res) => deleteThisSave(),
            GeneralDialogue.DialogueMode.Ok,
            BUSLocaKeys.dlg_joinFailed_title.localized,
            BUSLocaKeys.dlg_joinFailedBan_content_.localize(new object[] { companyName }));
    }

    private void deleteButtonClicked(byte value)
    {
        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((DialogueResult result) =>
            {
                // Only a Yes answer deletes; any other result leaves the save in place.
                if (result == DialogueResult.Yes)
                {
                    deleteThisSave();
                }
            }, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.dlg_deleteCompany_title, BUSLocaKeys.dlg_deleteCompany_content);
    }

    void deleteThisSave()
    {
        // Deletes by company name, then switches the main menu to CompaniesMenuState.
        BUSSaveGamesManager.deleteSaveGame(_saveGame.name);
        CyriTec.SingletonMenuStateMachine<MainMenuStateMachine>.inst.switchToState<CompaniesMenuState>();
    }

    #endregion

}
