/*
 * Shows the company's shareholders, a header with the count and limit, and an invite button. If
 * the company is shared and online on enter, the list is filled and a coroutine refreshes the list
 * and count every half second. Otherwise a one-time joined-room callback starts that loop once the
 * room is joined, provided the object is still active. The invite button is disabled with a limit
 * tooltip once the count reaches the configured maximum of players per company.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using CyriTec;
using System.Collections.Generic;

public class OnlineMenuShareholderState : BasicMenuState, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend
{
    [SerializeField]
    private ShareholderEntriesController shareholderEntriesController;

    [GARRETRAMonoBehaviour.Required(GARRETRAMonoBehaviour.FindComponent.None)]
    [SerializeField]
    private Text headerText;

    [SerializeField]
    private UIButton inviteFriendBtn;

    protected override void onEnter()
    {
        inviteFriendBtn.registerOnInput(handleFriendInviteClicked);

        updateShareholderCount();        

        if (GARRETRAFriendSingleton<Company>.instance(this).isSharedAndOnline())
        {
            shareholderEntriesController.fillShareholderList();
        }
        else
        {
            // The callback removes itself when it fires, so it runs at most once per registration.
            GARRETRAFriendSingleton<NetworkManager>.instance(this).registerJoinedRoomCallback(onJoinedRoom);
        }

        if (GARRETRAFriendSingleton<Company>.instance(this).isSharedAndOnline())
        {
            ReStartCoroutine(updateShareholders());
        }
    }

    protected override void onLeave()
    {
        inviteFriendBtn.unregisterOnInput(handleFriendInviteClicked);
    }

    void handleFriendInviteClicked(byte value)
    {
        GARRETRASingleton<SteamManager>.inst.onInviteButtonClicked();
    }

    void onJoinedRoom(string roomName)
    {
        GARRETRAFriendSingleton<NetworkManager>.instance(this).unregisterJoinedRoomCallback(onJoinedRoom);

        if (gameObject.activeInHierarchy)
        {
            ReStartCoroutine(updateShareholders());
        }
    }

    IEnumerator updateShareholders()
    {
        // There is a short delay before the first refresh, then a repeat every 0.5 seconds with no
        // exit condition.
        yield return new WaitForSeconds(0.1f);

        while (true)
        {
            shareholderEntriesController.fillShareholderList();
            updateShareholderCount(shareholderEntriesController.getShareholderCount());

            yield return new WaitForSeconds(0.5f);
        }
    }
    
    void updateShareholderCount(int count = -1)
    {
        // A negative count, the default, means it is read from the company: the size of its
        // shareholder list, or 0 when the company or the list is null.
        if (count < 0)
        {
            var shareholders = GARRETRAFriendSingleton<Company>.instance(this) != null ? GARRETRAFriendSingleton<Company>.instance(this).getShareholders() : null;
            count = shareholders == null ? 0 : shareholders.Count;
        }

        headerText.text = BUSLocaKeys.ui_shareholders__.localize(shareholderEntriesController.getShareholderCount(), Config.data.maxPlayersPerCompany);

        // With a maximum of 4, counts 0 to 3 keep the button usable, and 4 disables it and shows
        // the player-limit tooltip.
        inviteFriendBtn.setInteractable(count < Config.data.maxPlayersPerCompany);

        inviteFriendBtn.setTooltip(count >= Config.data.maxPlayersPerCompany ? BUSLocaKeys.ui_tooltip_playerLimit : GARRETRALocaKey.Consts.None);
    }
}
