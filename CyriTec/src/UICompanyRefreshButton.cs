/*
 * Button whose tooltip is the latest company changelog line, which is also written to the log. The
 * tooltip is empty when no Company instance exists, and shouldShowTooltip always returns true.
 */
using CyriTec;
using UnityEngine;

public class UICompanyRefreshButton : UIButton, GARRETRAFriendSingleton<Company>.Friend {
    public override string getTooltip() {
        if (GARRETRAFriendSingleton<Company>.instance<UICompanyRefreshButton>(this)) {
            Debug.Log(GARRETRAFriendSingleton<Company>.instance<UICompanyRefreshButton>(this).getCompanyData().changelogLines.last(false).getLogLine());
            return GARRETRAFriendSingleton<Company>.instance<UICompanyRefreshButton>(this).getCompanyData().changelogLines.last(false).getLogLine();
        }
        return string.Empty;
    }

    public override bool shouldShowTooltip() {
        return true;
    }
}
