/*
 * Fills one shareholder row with a name, a localized and colored online, offline or banned label,
 * and a single action button. Banned rows keep only the unban button and others only the ban
 * button. That button is hidden when the row may not be acted on. Clicking opens a yes/no
 * dialogue, and the company action runs only on Yes: banning, unbanning, or leaving the company
 * when the row is the local player's own.
 */
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

public class ShareholderUIEntry : GARRETRAMonoBehaviour,
    GARRETRAFriendSingleton<Company>.Friend,
    GARRETRAFriendSingleton<NetworkManager>.Friend
{
    [SerializeField] Text shareholderName;

    [GARRETRAMonoBehaviour.Required(FindComponent.None)]
    [SerializeField] private UIButton banButton;

    [GARRETRAMonoBehaviour.Required(FindComponent.None)]
    [SerializeField]
    private UIButton unbanButton;

    [SerializeField] Text onlineField;

    private ulong _steamID;
    private bool _banned;

    [SerializeField] Color onlineColor = Color.green;
    [SerializeField] Color offlineColor = Color.red;
    [SerializeField] Color bannedColor = Color.gray;

    public void fill(ShareholderEntriesController.ShareholderEntry entry,
        bool canBanUnban)
    {
        // The Steam ID is kept for the later ban, unban or leave action.
        _steamID = entry.steamID;
        shareholderName.text = entry.name;


        // Any state other than Online or Offline is treated as banned.
        bool banned = false;

        if (entry.state == ShareholderEntriesController.ShareholderEntry.State.Online)
        {
            onlineField.text = Language.Get(BUSLocaKeys.ui_shareholders_online);
            onlineField.color = onlineColor;
        }
        else if (entry.state == ShareholderEntriesController.ShareholderEntry.State.Offline)
        {
            onlineField.text = Language.Get(BUSLocaKeys.ui_shareholders_offline);
            onlineField.color = offlineColor;
        }
        else
        {
            //banned
            onlineField.text = Language.Get(BUSLocaKeys.ui_shareholders_banned);
            onlineField.color = bannedColor;
            banned = true;
        }

        // At most one of the two buttons can remain visible, and only when canBanUnban is true.
        if (banned)
        {
            banButton.gameObject.SetActive(false);

            if (canBanUnban)
                unbanButton.registerOnInput((x) => onBanUnbanClicked(false));
            else
                unbanButton.gameObject.SetActive(false);
        }
        else
        {
            unbanButton.gameObject.SetActive(false);

            if (canBanUnban)
                banButton.registerOnInput((x) => onBanUnbanClicked(true));
            else
                banButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Callback for ban/unban button
    /// </summary>
    /// <param name="remove">if true ban the player (or leave the company if it is us), if false unban the player</param>
    private void onBanUnbanClicked(bool remove)
    {
        // Nothing happens, not even a dialogue, while no company instance exists.
        if (GARRETRAFriendSingleton<Company>.instance(this) == null)
            return;

        if (remove)
        {
            //Check if we want to block our own steamID
            ulong mySteamID = GARRETRASingleton<SteamManager>.inst.getSteamID();
            // Banning your own row means leaving the company rather than banning.
            if (_steamID == mySteamID)
            {
                //confirm to leave company
                bool isLastOne = !GARRETRAFriendSingleton<Company>.instance(this).getShareholders().
                    Contains((x) => x.steamID != mySteamID);
                // isLastOne is true when no shareholder other than the local player is found,
                // which switches the dialogue text to the last-shareholder variant.
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((res) =>
                {
                    // The company instance is fetched again when the dialogue answers, not
                    // captured at click time.
                    if (res == DialogueResult.Yes)
                        GARRETRAFriendSingleton<Company>.instance(this).leaveCompany();
                }, GeneralDialogue.DialogueMode.YesNo,
                BUSLocaKeys.dlg_leaveCompany_title, (isLastOne ? BUSLocaKeys.dlg_leaveCompanyLast_content : BUSLocaKeys.dlg_leaveCompany_content));
            }
            else
            {
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((res) =>
                {
                    if (res == DialogueResult.Yes)
                        GARRETRAFriendSingleton<Company>.instance(this).banUnbanPlayer(_steamID, true);
                }, GeneralDialogue.DialogueMode.YesNo,
                BUSLocaKeys.dlg_banPlayer_title.localized,
                BUSLocaKeys.dlg_banPlayer_content_.localize(getSteamName()));
            }
        }
        else
        {
            //unban must always work
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue((res) =>
            {
                if (res == DialogueResult.Yes)
                    GARRETRAFriendSingleton<Company>.instance(this).banUnbanPlayer(_steamID, false);
            }, GeneralDialogue.DialogueMode.YesNo,
            BUSLocaKeys.dlg_unbanPlayer_title.localized,
            BUSLocaKeys.dlg_unbanPlayer_content_.localize(getSteamName()));
        }
    }

    private string getSteamName()
    {
        // Looks up the display name through the company by the stored Steam ID, for the ban and
        // unban dialogue texts.
        return GARRETRAFriendSingleton<Company>.instance(this).getSteamNameFromID(_steamID);
    }

}
