using CyriTec;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class makes it possible for the user to refresh the network data.
/// There are cases where this is needed, e.g. when
/// the server is coming online after the client.
/// </summary>
public class CompanyRefresh : GARRETRAMonoBehaviour, INetworkListener, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend
{
    [SerializeField]
    private UIButton refreshButton;

    protected override void onAwake()
    {
        refreshButton.registerOnInput(onRefreshButtonClicked);
    }

    protected override void onStart()
    {
        GARRETRAFriendSingleton<NetworkManager>.instance<CompanyRefresh>(this).addListener(this);
        // The button stays hidden until a network event with code 1 arrives.
        refreshButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// This is invoked each time the client or server
    /// receives a network event.
    /// </summary>
    /// <param name="eventCode"></param>
    /// <param name="eventData"></param>
    public void OnEvent(byte eventCode, Dictionary<byte, object> eventData)
    {
        // Only event code 1 shows the button; every other code is ignored.
        if (eventCode == 1)
        {
            // NO NEED TO SHOW REFRESH BUTTON IF ON BUS CUSTOMIZATION MENU
            if (SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getCurrentState() == SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuBusCustomizationState>())
                return;

            refreshButton.gameObject.SetActive(true);
        }
    }

    private void onRefreshButtonClicked(byte value)
    {
        BasicMenuState states = SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getCurrentState();

        // BECAUSE MONEY STATE IN MENU HAS PROBLEMS WITH REFRESH MONEY, WE NEED TO MAKE SURE IT DOESN'T BREAK WHEN REFRESHING
        if (states == SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuMoneyState>())
        {
            // This must run before switchToState below, so the money screen is re-entered without
            // its animation.
            SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuMoneyState>().setDisplayState(TabletMenuMoneyState.DisplayState.NotAnimated);
        }

        // Switching to the state that is already current re-enters it, which is what reloads its
        // data.
        SingletonMenuStateMachine<TabletMenuStateMachine>.inst.switchToState(states);

        // Hidden again after use; the next code 1 event shows it once more.
        refreshButton.gameObject.SetActive(false);
    }

    protected override void onDestroy()
    {
        // unregister event when the object is being destroyed, to avoid memory leak.
        GARRETRAFriendSingleton<NetworkManager>.instance<CompanyRefresh>(this).removeListener(this);
        // Undoes the registration made in onAwake.
        refreshButton.unregisterOnInput(onRefreshButtonClicked);
    }
}
