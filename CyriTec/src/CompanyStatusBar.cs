using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CyriTec;

/// <summary>
/// Top bar showing money, reputation and how many buses and drivers are in use. It is polled by a
/// coroutine instead of every frame.
/// </summary>
public class CompanyStatusBar : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend
{
    #region members
    /* ----------------------------- totals ----------------------------- */
    /// Shows the current money of the company
    [Header("Totals")]
    [SerializeField]
    private Text _moneyTotal;

    /// Current reputation of the company
    [SerializeField]
    private ReputationBar _reputationTotal;

    /* ----------------------------- utilization ----------------------------- */
    /// Ratio between the busses that are driven and the busses currently owned.
    [Header("Utilization")]
    [SerializeField]
    private Text _busUtilization;

    /// Ratio between the drivers assigned to routes and the hired drivers.
    [SerializeField]
    private Text _driverUtilization;
    /// Icon that shows the driver utilization state.
    [SerializeField]
    private Image _driverUtilizationIcon;

    /* --------- Coloring ---------- */
    /// The color of information which are not influenced by the status of the game.
    [Header("Coloring")]
    [SerializeField]
    private Color _defaultTextColor;
    
    /// The information color if the value is positive.
    [SerializeField]
    private Color _positiveTextColor;

    /// The information color if the value is negative.
    [SerializeField]
    private Color _negativeTextColor;
    #endregion


    #region events
    protected override void onEnable()
    {
        // The loop never ends by itself. Unity stops coroutines when the game object is
        // deactivated, so each activation starts the loop again.
        StartCoroutine(slowUpdate());
    }
    #endregion


    #region functions

    public Text getMoneyTotalText() { return _moneyTotal; }

    private IEnumerator slowUpdate()
    {
        while (true)
        {
            Company c = GARRETRAFriendSingleton<Company>.instance<CompanyStatusBar>(this);
            if (c != null)
            {
                // For a shared company, nothing is written while the money state shows its
                // animated display. Its text is handed out through getMoneyTotalText.
                if (!c.getCompanyData().isShared ||
                    SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getCurrentState() != SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuMoneyState>() ||
                    SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuMoneyState>().getDisplayState() != TabletMenuMoneyState.DisplayState.Animated)
                {
                    // money
                    var CompanyData = c.getCompanyData();
                    // Money is truncated to whole units. Zero is colored like a negative balance.
                    _moneyTotal.text = ((long)CompanyData.money).toCurrency();
                    _moneyTotal.color = CompanyData.money <= 0 ? _negativeTextColor : _defaultTextColor;

                    // reputation
                    var reputation = Mathf.FloorToInt(CompanyData.reputationLevel);
                    // The integer part is the level and the fraction is the progress: 3.75 gives
                    // level 3 at 0.75.
                    var percentage = CompanyData.reputationLevel - reputation;
                    _reputationTotal.setReputation(percentage, 0, reputation);

                    // utilization
                    int drivingBusses = 0;
                    // Each assigned driver counts as one driving bus.
                    foreach (Company.CompanyData.RouteInfo route in CompanyData.busRoutes)
                    {
                        drivingBusses += route.assignedDrivers.Count;
                    }
                    // The bus ratio is capped at the owned count, so 7 drivers on 5 buses shows
                    // 5/5. The driver ratio stays uncapped (7/9) and turns the negative color.
                    _busUtilization.text = string.Empty + Mathf.Min(drivingBusses, CompanyData.ownedBusses.Count)
                                           + "/"
                                           + CompanyData.ownedBusses.Count;
                    _driverUtilization.text = string.Empty + drivingBusses
                                              + "/"
                                              + CompanyData.hiredDrivers.Count;

                    Color utilizationColor = drivingBusses <= CompanyData.ownedBusses.Count ? _defaultTextColor : _negativeTextColor;
                    _driverUtilization.color = utilizationColor;
                    _driverUtilizationIcon.color = utilizationColor;
                }
            }

            // The interval is multiplied by GARRETRATime.timeScale.
            yield return new WaitForSeconds(0.2f * GARRETRATime.timeScale);
        }
        // ReSharper disable once FunctionNeverReturns
    }
    #endregion
}
