/*
 * Runs the bus tab of the tablet menu, switching one shared entries list between owned buses and
 * the bus shop and paging it with two scroll arrows. onEnter registers the button handlers,
 * initialises the entries controller, shows the owned list by default and subscribes to network
 * events; onLeave undoes the registrations and the subscription. Every list switch resets the
 * scroll position to 0 and refreshes the arrows, and the remembered list kind lets network events
 * refresh the entry buttons only while owned buses are on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using CyriTec;

public class TabletMenuBusState : BasicBusMenuState, INetworkListener, GARRETRAFriendSingleton<NetworkManager>.Friend
{   
    [SerializeField] private UIButton scrollLeftButton;
    [SerializeField] private UIButton scrollRightButton;

    // Visibility toggle
    [SerializeField] private UIToggle myBussesButton;
    [SerializeField] private UIToggle busShopButton;

    [SerializeField] private BusEntriesController entriesController;

    /// <summary>
    /// Which list is currently filled; written only by the two toggle handlers and read by OnEvent.
    /// </summary>
    private BusEntriesController.EntriesState _currEntriesState;

    public UIToggle getMyBussesButton()
    {
        return myBussesButton;
    }
    
    public UIToggle getBusShopButton()
    {
        return busShopButton;
    }

    public BusEntriesController getEntriesController()
    {
        return entriesController;
    }

    protected override void onEnter()
    {
        scrollLeftButton.registerOnInput(onLeftScrollClicked);
        scrollRightButton.registerOnInput(onRightScrollClicked);
        myBussesButton.registerOnInput(onMyBussesClicked);
        busShopButton.registerOnInput(onBusShopClicked);

        // Initialised before the default list is filled below, since fillList runs on this
        // controller.
        entriesController.init(this);

        // Show my busses on state enter as default
        myBussesButton.setStateWithoutCallbacks(true);
        // The toggle state is set without callbacks, so the handler is called directly to actually
        // fill the list.
        onMyBussesClicked(true);

        busShopButton.setStateWithoutCallbacks(false);
        onBusShopClicked(false);

        // Paired with removeListener in onLeave, so events arrive only while this state is active.
        NetworkManager.instance(this).addListener(this);

        updateScrollButtons();
    }

    protected override void onLeave()
    {
        scrollLeftButton.unregisterOnInput(onLeftScrollClicked);
        scrollRightButton.unregisterOnInput(onRightScrollClicked);
        myBussesButton.unregisterOnInput(onMyBussesClicked);
        busShopButton.unregisterOnInput(onBusShopClicked);

        NetworkManager.instance(this).removeListener(this);
    }

    private void onLeftScrollClicked(byte value)
    {
        // The left arrow adds 1 and the right arrow subtracts 1.
        entriesController.changeScrollPos(1);
        updateScrollButtons();
    }
    
    private void onRightScrollClicked(byte value)
    {
        entriesController.changeScrollPos(-1);
        updateScrollButtons();
    }

    /// <summary>
    /// Shows both arrows, then hides the left one at position 0 and the right one at the
    /// controller's maximum; when both are 0, for example on a single page, both stay hidden.
    /// </summary>
    private void updateScrollButtons()
    {
        scrollLeftButton.gameObject.SetActive(true);
        scrollRightButton.gameObject.SetActive(true);

        if (entriesController.getScrollPos() == 0)
            scrollLeftButton.gameObject.SetActive(false);
        if (entriesController.getScrollPos() == entriesController.getMaxScrollPos())
            scrollRightButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only reacts to the toggle being switched on; switching off leaves the list as it is.
    /// </summary>
    private void onMyBussesClicked(bool state) 
    {
        if (state) {
            _currEntriesState = BusEntriesController.EntriesState.Owned;
            entriesController.fillList(BusEntriesController.EntriesState.Owned);
            entriesController.setScrollPos(0);
            updateScrollButtons();
        }
    }

    private void onBusShopClicked(bool state) 
    {
        if (state) {
            _currEntriesState = BusEntriesController.EntriesState.Shop;
            entriesController.fillList(BusEntriesController.EntriesState.Shop);
            entriesController.setScrollPos(0);
            updateScrollButtons();
        }
    }

    /// <summary>
    /// Selects the toggle matching the given kind; any other value only resets the scroll position
    /// and the arrows.
    /// </summary>
    public void setEntriesState(BusEntriesController.EntriesState state) 
    {
        if (state == BusEntriesController.EntriesState.Shop) busShopButton.setSelected(true, true);
        else if (state == BusEntriesController.EntriesState.Owned) myBussesButton.setSelected(true, true);
        entriesController.setScrollPos(0);
        updateScrollButtons();
    }

    /// <summary>
    /// Only event code 1 triggers a refresh, and only while the owned list is shown; all other
    /// events are ignored.
    /// </summary>
    public void OnEvent(byte e, Dictionary<byte, object> eventData) 
    {
        if (e == 1 && _currEntriesState == BusEntriesController.EntriesState.Owned)
        {
            entriesController.updateEntriesButtons();
        }   
    }
}
