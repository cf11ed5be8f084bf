using CyriTec;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// BusUIEntry
/// 
/// This class is an interface between the UI elements on the bus shop dialog, the configuration and the company bus data.
/// </summary>
public class BusUIEntry : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend {

    #region SerializedMembers
    [SerializeField]
    private Text busNameField;

    [SerializeField]
    private UIButton buyButton;

    [SerializeField]
    private UIButton sellButton;

    [SerializeField]
    private UIButton customizeButton;

    [SerializeField]
    private Text price;

    [SerializeField]
    private Text description;

    [SerializeField]
    private Image previewImage;

    [SerializeField]
    private UIButton editBusNameButton;
    #endregion

    #region Private Members
    private BusEntriesController.BusEntry _entry;

    private BusEntriesController _controller;
    #endregion

    #region Public Methods
    public Transform getCustomizeButton() {
        return customizeButton.transform;
    }

    /// <summary>
    /// Description:
    /// Fill the view with the appropriate data that the given state and 
    /// bus entry from the BusEntriesController has provided.
    /// </summary>
    /// <param name="state">State.</param>
    /// <param name="entry">Entry.</param>
    /// <param name="controller">Controller.</param>
    public void fill(BusEntriesController.EntriesState state, BusEntriesController.BusEntry entry, BusEntriesController controller) {
        ConfigData.BusModel model = Config.data.getBusModel(entry.busModel);

        // Only the ForSale and Owned states set the buttons and the name; any other state leaves
        // them as a previous fill set them.
        if (state == BusEntriesController.EntriesState.Shop) {
            buyButton.gameObject.SetActive(true);
            // Buy is clickable only while the company can afford entry.buyValue.
            buyButton.setInteractable(instance<Company>(this).canMakeExpense(entry.buyValue));
            customizeButton.gameObject.SetActive(false);
            sellButton.gameObject.SetActive(false);
            editBusNameButton.gameObject.SetActive(false);
            ConfigData.BusModel busModel = Config.data.getBusModel(entry.busModel);

            busNameField.text = busModel != null ? busModel.modelName : "<Error>";
        } else if (state == BusEntriesController.EntriesState.Owned) {
            /// This will handle the state for owned busses.
            buyButton.gameObject.SetActive(false);
            customizeButton.gameObject.SetActive(true);
            sellButton.gameObject.SetActive(true);
            editBusNameButton.gameObject.SetActive(true);
            // Owned buses show the company's own name for the bus rather than the model name, or
            // "<Error>" when the company has no info for this ID.
            Company.CompanyData.BusInfo busInfo = instance<Company>(this).getBusInfo(entry.ID);

            busNameField.text = busInfo != null ? busInfo.name : "<Error>";
        }

        /// handles the internal settings
        _entry = entry;

        // Stored so the button handlers act on this entry and controller.
        _controller = controller;

        /// handle the buttons.
        buyButton.registerOnInput(handleBuyButton);

        customizeButton.registerOnInput(handleCustomizeButton);
        // Looked up whatever the state, so entries without company bus info keep their current
        // customize and sell interactivity.
        Company.CompanyData.BusInfo busInfo1 = instance<Company>(this).getBusInfo(entry.ID);
       
        if (busInfo1 != null) {
            customizeButton.setInteractable(busInfo1.canEdit());
        }

        sellButton.registerOnInput(handleSellButton);

        if (busInfo1 != null) {
            sellButton.setInteractable(busInfo1.canEdit());
            if (!busInfo1.canEdit()) {
                // The locked tooltip is only set here; updateButtons switches it back to the
                // normal sell tooltip once the bus can be edited.
                sellButton.setTooltip(BUSLocaKeys.dlg_busLockedText);
            }
        }

        editBusNameButton.registerOnInput(handleEditBusNameButton);

        /// Set price text and preview image.
        price.text = entry.buyValue.toCurrency();

        // Builds four lines, e.g. "Seats: 40", "Auto ramp: Yes | Bendy bus: No", "Year: 2010 |
        // Weight: 12 t" and the maintenance cost as currency.
        string available_string = Language.Get(BUSLocaKeys.ui_busPreview_yes);

        string not_available_string = Language.Get(BUSLocaKeys.ui_busPreview_no);

        string bus_data_string = string.Empty;

        bus_data_string += Language.Get(BUSLocaKeys.ui_busPreview_seats) + ": " + model.numOfSeats + "\n";

        bus_data_string += Language.Get(BUSLocaKeys.ui_busPreview_autoRamp) + ": " + (!model.hasAutomaticRamp ? not_available_string : available_string) + " | " + Language.Get(BUSLocaKeys.ui_busPreview_bendyBus) + ": " + (!model.isBendyBus ? not_available_string : available_string) + "\n";

        bus_data_string += Language.Get(BUSLocaKeys.ui_busPreview_year) + ": " + model.yearOfManifacture + " | " + Language.Get(BUSLocaKeys.ui_busPreview_weight) + ": " + model.weight + " t\n";

        bus_data_string += Language.Get(BUSLocaKeys.ui_busPreview_maintainance) + ": " + model.costPerTick.toCurrency() + "\n";

        description.text = bus_data_string;

        previewImage.sprite = model.busPreview;
    }

    /// <summary>
    /// Description:
    /// Handle a buy action of a bus from 
    /// possible possession to the company's ownership.
    /// </summary>
    /// <param name="value"></param>
    private void handleBuyButton(byte value) {
        // Buying is keyed by the bus model; the other actions use the entry's bus ID.
        _controller.buyBus(_entry.busModel);
    }

    /// <summary>
    /// Description:
    /// Handle the opening of the customization dialog dependend
    /// on the given entry.
    /// </summary>
    /// <param name="value"></param>
    private void handleCustomizeButton(byte value) {
        _controller.customizeBus(_entry.ID);
    }

    /// <summary>
    /// Description:
    /// Handle the opening of the sell bus dialog.
    /// </summary>
    /// <param name="value"></param>
    private void handleSellButton(byte value) {
        _controller.sellBus(_entry.ID);
    }

    /// <summary>
    /// Description:
    /// Handle the diaplay of the dialog to rename a given bus.
    /// </summary>
    /// <param name="value"></param>
    private void handleEditBusNameButton(byte value) {
        _controller.editBusName(_entry.ID);
    }

    /// <summary>
    /// Description:
    /// Updates the buttons and their tooltips in case
    /// a bus has been locked or unlocked by completing/invalidating
    /// conditional tasks.
    /// </summary>
    public void updateButtons() {
        
        // Without company info for this ID nothing is refreshed, including the buy button's
        // affordability.
        Company.CompanyData.BusInfo busInfo = instance<Company>(this).getBusInfo(_entry.ID);
        if(busInfo != null) {
            customizeButton.setInteractable(busInfo.canEdit());

            // check if the player can afford the bus
            bool can_afford = instance<Company>(this).canMakeExpense(_entry.buyValue);

            buyButton.setInteractable(can_afford);
         
            // if he can not, also change the tooltip of the buy button accordingly.
            if (can_afford) {
                // Both tooltips are set in turn so the buy tooltip reverts once the bus becomes
                // affordable again.
                buyButton.setTooltip(BUSLocaKeys.ui_tooltip_busBuy);
            }
            else {
                buyButton.setTooltip(BUSLocaKeys.ui_tooltip_busTooExpensive);
            }

            sellButton.setInteractable(busInfo.canEdit());
            if (!busInfo.canEdit()) {
                sellButton.setTooltip(BUSLocaKeys.dlg_busLockedText);
            }
            else {
                sellButton.setTooltip(BUSLocaKeys.ui_tooltip_busSell);
            }
        }
    }
    #endregion
}
