/*
 * Runs the driver tab of the tablet menu, switching one entries list between hired drivers and
 * driver applications and paging it with two scroll arrows. On entering it initialises the entries
 * controller, registers handlers and opens the hired list if the company has at least one hired
 * driver, otherwise the applications list. Each switch resets the scroll position to 0 and
 * re-evaluates which arrows are visible; onLeave removes all four handler registrations.
 */
using UnityEngine;
using CyriTec;

public class TabletMenuDriverState : BasicBusMenuState, GARRETRAFriendSingleton<Company>.Friend
{   
    [SerializeField] private UIButton scrollLeftButton;
    [SerializeField] private UIButton scrollRightButton;

    // Visibility toggle
    [SerializeField] private UIToggle myDriversButton;
    [SerializeField] private UIToggle driverApplicationButton;

    [SerializeField] private DriverEntriesController entriesController;

    protected override void onEnter()
    {
        // Initialised first, because the default selection below fills this controller's list.
        entriesController.init(this);
        myDriversButton.registerOnInput(onMyDriversClicked);
        scrollLeftButton.registerOnInput(onLeftScrollClicked);
        scrollRightButton.registerOnInput(onRightScrollClicked);

        // A null or empty hired list counts as no drivers and falls through to the applications
        // view.
        var companysData = Company.instance(this).getCompanyData();
        if (companysData.hiredDrivers != null && companysData.hiredDrivers.Count > 0)
        {
            // Show my driver as default
            myDriversButton.setStateWithoutCallbacks(true);
            // The toggle is set silently, so the handler is invoked directly to fill the list.
            onMyDriversClicked(true);
        }
        else
        {
            driverApplicationButton.setStateWithoutCallbacks(true);
            onDriverApplicationClicked(true);
        }
        
        // Registered only after the default selection is made, unlike the other three handlers.
        driverApplicationButton.registerOnInput(onDriverApplicationClicked);

        updateScrollButtons();
    }
    
    protected override void onLeave()
    {
        scrollLeftButton.unregisterOnInput(onLeftScrollClicked);
        scrollRightButton.unregisterOnInput(onRightScrollClicked);
        myDriversButton.unregisterOnInput(onMyDriversClicked);
        driverApplicationButton.unregisterOnInput(onDriverApplicationClicked);
    }

    private void onLeftScrollClicked(byte value)
    {
        // Left adds 1 to the scroll position and right subtracts 1; updateScrollButtons hides
        // whichever arrow has reached its end.
        entriesController.changeScrollPos(1);
        updateScrollButtons();
    }
    
    private void onRightScrollClicked(byte value)
    {
        entriesController.changeScrollPos(-1);
        updateScrollButtons();
    }

    /// <summary>
    /// Shows both arrows, then hides left at position 0 and right at the maximum, so with a maximum
    /// of 0 both are hidden.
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
    /// Ignores the toggle being switched off; only switching on refills the list.
    /// </summary>
    private void onMyDriversClicked(bool state) 
    {
        if (state) {
            entriesController.fillList(DriverEntriesController.EntriesState.Hired);
            entriesController.setScrollPos(0);
            updateScrollButtons();
        }
    }

    private void onDriverApplicationClicked(bool state) 
    {
        if (state) {
            entriesController.fillList(DriverEntriesController.EntriesState.Application);
            entriesController.setScrollPos(0);
            updateScrollButtons();
        }
    }

    /// <summary>
    /// Selects the toggle for the requested list; other values only reset the scroll position and
    /// arrows.
    /// </summary>
    public void setEntriesState(DriverEntriesController.EntriesState state) 
    {
        if (state == DriverEntriesController.EntriesState.Hired)
            myDriversButton.setSelected(true, true);
        else if (state == DriverEntriesController.EntriesState.Application) driverApplicationButton.setSelected(true, true);

        entriesController.setScrollPos(0);
        updateScrollButtons();
    }
}
