/*
 * Leaderboard page whose board name is the configured prefix plus "_sp" or "_mp", depending on
 * whether the company is shared. It starts an update on every enter and shows no timespan.
 */
using UnityEngine;

public class StatisticsRichestPlayersState : StatisticsLeaderboardState, GARRETRAFriendSingleton<Company>.Friend
{
    #region BasicMenuState Implementation
    protected override void onEnter()
    {
        base.onEnter();

        // The name is set after base.onEnter so the prefab exists, and before the update that uses
        // it.
        _currentDisplayingLeaderboardName = leaderboardNamePrefix + (!GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().isShared ? "_sp" : "_mp");

        updateLeaderboards();
    }

    protected override void onLeave()
    {

    }
    #endregion


    #region class implementation
    protected override void updateLeaderboards()
    {
        base.updateLeaderboards();
        _statsLeaderboard.setDisplayedTimespan(string.Empty);
    }
    #endregion
}
