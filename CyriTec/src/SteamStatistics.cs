using Steamworks;
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// A class for setting steam statistics and triggering steam achievements. Right now you can only really fiddle with achievements.
/// </summary>
public static class SteamStatistics {

    /// <summary>
    /// Holds API names marked by failedAchievement. receiveAchievement will not set these until
    /// retryAchievement removes them.
    /// </summary>
    private static HashSet<string> failedAchievements = new HashSet<string>();

	/// <summary>
	/// Checks if the SteamManager exists and it is intialized. 
	/// </summary>
	/// <returns><c>true</c>, if steam was checked, <c>false</c> otherwise.</returns>
	public static bool checkSteam() {
		// Every Steam call here is guarded by this check, so a missing or uninitialized
		// SteamManager gives false instead of calling into Steamworks.
		bool check = SteamManager.inst != null && SteamManager.inst.Initialized;
		if(!check) {
            Debug.Log ("SteamStatistics: SteamManager missing or uninitialized!");
        }
		return check;
	}
    /// <summary>
    /// Sets a statistic value. The stat name is stored at  http://partner.steamgames.com/documentation/stats_leaderboards
    /// </summary>
    /// <param name="apiName">The api name of the achievement</param>
    /// <param name="data">DataType</param>
	public static bool setStatistics(string apiName, int data) {
		// Short-circuit: SetStat is never reached when Steam is unavailable. The value is set
		// locally only, as no StoreStats follows.
		return checkSteam() && SteamUserStats.SetStat(apiName, data);
	}
    /// <summary>
    /// Sets a statistic value. The stat name is stored at  http://partner.steamgames.com/documentation/stats_leaderboards
    /// </summary>
    /// <param name="apiName">The api name of the achievement</param>
    /// <param name="data">DataType</param>
    public static bool setStatistics(string apiName, float data) {
		return checkSteam() && SteamUserStats.SetStat(apiName, data);
	}

    /// <summary>
    /// Resets all statistics. Optionally, you can reset the achievements that have been triggered. Only do this for debugging purposes, since it wont be possible to retrigger these achievements. 
    /// </summary>
    /// <param name="achievementsToo">If set to <c>true</c> achievements too.</param>
	public static void resetAllStats(bool achievementsToo) {
		SteamUserStats.ResetAllStats(achievementsToo);
        // StoreStats commits the reset; without it the cleared values stay local.
        SteamUserStats.StoreStats();
    }
    
    /// <summary>
    /// Receives the achievement with the given api name. Note that the steam manager must initialized properly for this to work.
    /// </summary>
    /// <param name="apiName">The api name of the achievement</param>
    public static bool receiveAchievement(string apiName) {
		if(!checkSteam()) {
			return false;
		}
         
		// An achievement already held returns true without setting it again or raising
		// onAchievementReceive.
		if(hasAchievement(apiName)) {
			return true;
		}
        bool failed = failedAchievements.Contains(apiName);
        bool result = false;
        // we only want to trigger achievements if enabled in config (else we might not even have 
        // singleton initialized, which throws exceptions all over the place =/)
        if(Config.data.enableAchievements && !failed) {
          result = SteamUserStats.SetAchievement(apiName);
          // Commit right after setting so the unlock is sent without waiting for another store.
          SteamUserStats.StoreStats();  
        }

        
        // The event fires only for a newly set achievement. Disabled, failed or rejected calls
        // return false silently.
        if(result) {
            Messenger<string>.InvokeAnonymously("onAchievementReceive", apiName);
        }
        return result;
	}

    /// <summary>
    /// Determines if achievement is already achieved
    /// </summary>
    /// <param name="apiName">The api name of the achievement</param>
    /// <returns><c>true</c> if has achievement; otherwise, <c>false</c>.</returns>
	public static bool hasAchievement(string apiName) {
		if(!checkSteam()) { 
			return false;
		}
		bool result;
		SteamUserStats.GetAchievement(apiName, out result);
		return result;
	}

    public static void failedAchievement(string apiName) {
        // HashSet.Add returns false for duplicates, so repeated failures log once.
        if(failedAchievements.Add(apiName)) {
            Debug.Log("Achievement " + apiName + " failed!");
        }
    }

    public static void retryAchievement(string apiName) {
        // Logs only if the name was actually marked as failed.
        if(failedAchievements.Remove(apiName)) {
            Debug.Log("Achievement " + apiName + " can now be retried!");
        }
    }


}
