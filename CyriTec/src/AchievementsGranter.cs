/*
 * Decides when Steam achievements are earned and grants them through SteamStatistics. onAwake
 * fills a table that maps each achievement ID to a condition check, and it subscribes to game
 * messages. The message handlers either latch one-shot flags or copy per-tick session values into
 * fields that several checks read. Once the component is enabled, a coroutine waits for Company to
 * finish loading. It then keeps walking the table, evaluating at most one unearned check per frame
 * and pausing two seconds between passes. fiveStar1 is not in the table; the tick handler grants
 * it directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementsGranter : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend
{
   /// <summary>
   /// Income of the most recent tick, overwritten on every tick, so earnALot looks at a single
   /// tick's earnings rather than a running total.
   /// </summary>
   long _lastMoneyEarned;
   bool _lastReverseOn;
   /// <summary>
   /// These event flags only go from false to true when their message arrives; nothing in this
   /// class clears them again.
   /// </summary>
   bool _busRaceFinished;
   bool _busParcourFinished;
   bool _busSold;
   bool _songSkipped;
   bool _driverFired;
   /// <summary>
   /// Starts true so noQuickStart cannot be granted before the first tick has reported the real
   /// session settings.
   /// </summary>
   bool _lastQuickStartOrEnd = true;

   /// <summary>
   /// Kept so onEnable can stop the previous loop before starting a new one, leaving a single grant
   /// loop running after a re-enable.
   /// </summary>
   IEnumerator _grantAchievements;
   /// <summary>
   /// Keys are the IDs handed to SteamStatistics, and values return true once their condition
   /// holds. The table is filled only in onAwake, which matters because the grant loop enumerates
   /// it across yields.
   /// </summary>
   readonly Dictionary<string, Func<bool>> _achievementChecks = new Dictionary<string, Func<bool>>();

   protected override void onAwake()
   {
      _achievementChecks["bigFive"] = checkDistricts;
      _achievementChecks["coverage50"] = () => coverage(0.5f);
      _achievementChecks["coverage75"] = () => coverage(0.75f);
      _achievementChecks["coverage100"] = () => coverage(1);
      _achievementChecks["allBusses"] = checkOwnedBusses;
      _achievementChecks["missionsDone"] = missionsDone;
      _achievementChecks["manyDriver"] = () => checkDriverCount(20);
      _achievementChecks["manyBusses"] = () => checkBusCount(15);
      _achievementChecks["earnALot"] = () => checkLastEarnings(30000);
      _achievementChecks["fiveStar5"] = () => checkFiveStarRoutes(5);
      _achievementChecks["fiveStar10"] = () => checkFiveStarRoutes(10);
      _achievementChecks["level10"] = () => checkRepLevel(10);
      _achievementChecks["level20"] = () => checkRepLevel(20);
      _achievementChecks["driven10"] = () => checkDistanceDriven(10000);
      _achievementChecks["driven100"] = () => checkDistanceDriven(100000);
      _achievementChecks["driven1000"] = () => checkDistanceDriven(1000000);
      _achievementChecks["manyPassengers"] = () => checkPassengersTransported(1000);
      _achievementChecks["bigNetwork"] = () => checkRouteNetworkLength(20 * 1000);
      _achievementChecks["manyRoutes"] = () => checkDrivenRouteCount(10);
      _achievementChecks["bendyBus"] = checkBendyBus;
      _achievementChecks["busRace"] = checkBusRaceFinished;
      _achievementChecks["busParcour"] = checkBusParcourFinished;
      _achievementChecks["customizeBus"] = checkBusCustomization;
      _achievementChecks["adsOnBus"] = checkBusAds;
      _achievementChecks["reverseDrive"] = checkReverseDrive;
      _achievementChecks["noQuickStart"] = checkNoQuickStart;
      _achievementChecks["sellBus"] = checkBusSell;
      _achievementChecks["fireDriver"] = checkFireDriver;
      _achievementChecks["skipSong"] = checkSkipSong;

      // Every listener added here is removed in onDestroy with the same event and handler pair.
      Messenger<GameObject>.AddAnonymousListener(MsgEvent.onOwnTickComplete, onTickComplete);
      Messenger<GameObject>.AddAnonymousListener(MsgEvent.onBusRaceFinished, onBusRaceFinished);
      Messenger<GameObject>.AddAnonymousListener(MsgEvent.onBusParcourFinished, onBusParcourFinished);
      Messenger<GameObject>.AddAnonymousListener(MsgEvent.onBusSell, onBusSell);
      Messenger<GameObject>.AddAnonymousListener(MsgEvent.onBusRadioSongSkipped, onSongSkipped);
      Messenger<GameObject>.AddAnonymousListener(MsgEvent.onDriverFired, onDriverFired);
   }

   protected override void onEnable()
   {
      if (_grantAchievements != null)
         StopCoroutine(_grantAchievements);
      _grantAchievements = grantAchievementsCo();
      StartCoroutine(_grantAchievements);
   }

   protected override void onDestroy()
   {
      Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onOwnTickComplete, onTickComplete);
      Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onBusRaceFinished, onBusRaceFinished);
      Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onBusParcourFinished, onBusParcourFinished);
      Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onBusSell, onBusSell);
      Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onBusRadioSongSkipped, onSongSkipped);
      Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onDriverFired, onDriverFired);
   }

   IEnumerator grantAchievementsCo()
   {
      // No check runs while Company is still loading, since most of them read company data.
      while (GARRETRAFriendSingleton<Company>.instance(this).isCurrentlyLoading())
         yield return null;

      while (true)
      {
         // The table holds 29 entries, so with one yield per entry a full pass spans about 29
         // frames plus the two-second wait.
         foreach (var it in _achievementChecks)
         {
            // The yield sits outside the try because C# forbids yield return inside a try that has
            // a catch; a check that throws is logged and the loop moves on to the next entry.
            try
            {
               // Achievements already held are skipped before their check runs, so a check stops
               // being evaluated once it has succeeded.
               if (SteamStatistics.hasAchievement(it.Key) || it.Value == null)
                  continue;

               if (it.Value.Invoke())
               {
                  SteamStatistics.receiveAchievement(it.Key);
               }
            }
            catch (Exception e)
            {
               Debug.LogException(e);
            }

            yield return null;
         }

         yield return new WaitForSeconds(2.0f);
      }
   }

   bool checkDistricts()
   {
      // True once at least five districts are unlocked.
      return 5 <= GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().unlockedDistricts;
   }

   bool coverage(float threshold)
   {
      // Route and bus checks that start like this answer false outside management mode, so they
      // can only succeed there.
      if (!Registry.inManagementMode)
         return false;

      // The static set is reused across calls and cleared first, so stops from an earlier
      // evaluation are not counted.
      _tmpFoundBusstopIDs.Clear();
      foreach (Company.CompanyData.RouteInfo it in GARRETRAFriendSingleton<Company>.instance(this).getAllBusRoutes())
      {
         for (int i = 0; i < it.route.Count; ++i)
         {
            _tmpFoundBusstopIDs.Add(it.route[i]);
         }
      }

      int activeAdIDs = 0;
      // Only stops known to BusStopID count, and a stop shared by several routes is counted once
      // because the set holds it once.
      foreach (var it in BusStopID.getAllIDs())
      {
         if (_tmpFoundBusstopIDs.Contains(it))
         {
            ++activeAdIDs;
         }
      }

      // The 0.001 tolerance absorbs float rounding. With 40 stops and 30 covered, 30/40 = 0.75
      // meets coverage75's 0.749 cutoff, and 40/40 = 1.0 meets 0.999 for coverage100. With no
      // known stops, 0/0 is NaN and the comparison is false.
      return (((float)activeAdIDs / BusStopID.getAllIDs().Count) >= (threshold - 0.001f));
   }

   bool checkOwnedBusses()
   {
      if (!Registry.inManagementMode)
         return false;

      // All six default models, "GARRETRADefaultBus_0" through "_5", must be owned.
      for (int model = 0; model < 6; ++model)
      {
         // Returns false at the first model name with no matching owned bus.
         if (!HelperFunctions.Contains(GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().ownedBusses, x => x.busModel == "GARRETRADefaultBus_" + model))
            return false;
      }

      return true;
   }

   bool missionsDone()
   {
      return GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().allMissionsDone;
   }

   bool checkDriverCount(int count)
   {
      return GARRETRAFriendSingleton<Company>.instance(this).getHiredDrivers().Count >= count;
   }

   bool checkBusCount(int count)
   {
      return GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().ownedBusses.Count >= count;
   }

   bool checkFiveStarRoutes(int min)
   {
      if (!Registry.inManagementMode)
         return false;

      int result = 0;
      foreach (Company.CompanyData.RouteInfo it in GARRETRAFriendSingleton<Company>.instance(this).getAllBusRoutes())
      {
         // A route counts only when its best reputation has reached the route's maximum and the
         // local Steam user holds that record.
         if ((it.bestReputation >= Company.maxExtrapolatedRouteReputation(it.route)) &&
            (it.bestReputationBy == SteamManager.inst.getSteamID()))
         {
            ++result;
         }
      }

      return result >= min;
   }

   bool checkRepLevel(int lvl)
   {
      return GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().reputationLevel >= lvl       ;
   }

   bool checkRouteNetworkLength(float minLength)
   {
      if (!Registry.inManagementMode)
         return false;

      return BUSHelper.getRouteNetworkLength(GARRETRAFriendSingleton<Company>.instance(this).getAllBusRoutes()) >= minLength;
   }

   bool checkDrivenRouteCount(int min)
   {
      int result = 0;
      foreach (Company.CompanyData.RouteInfo it in GARRETRAFriendSingleton<Company>.instance(this).getAllBusRoutes())
      {
         // Null route entries are skipped. Unlike the other route checks, this one also runs
         // outside management mode.
         if ((it != null) && it.wasDrivenOnce())
            ++result;
      }

      return min <= result;
   }

   bool checkBendyBus()
   {
      if (!Registry.inManagementMode)
         return false;

      foreach (Company.CompanyData.BusInfo it in GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().ownedBusses)
      {
         // Buses whose model has no config entry are ignored; one bendy bus is enough.
         var busConfig = Config.data.getBusModel(it.busModel);
         if ((busConfig != null) && busConfig.isBendyBus)
            return true;
      }

      return false;
   }

   bool checkBusCustomization()
   {
      if (!Registry.inManagementMode)
         return false;

      foreach (Company.CompanyData.BusInfo it in GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().ownedBusses)
      {
         // A single customized owned bus satisfies the check, and the loop returns on the first
         // match.
         if (it.customization.hasData())
            return true;
      }

      return false;
   }

   bool checkBusAds()
   {
      if (!Registry.inManagementMode)
         return false;

      foreach (Company.CompanyData.BusInfo it in GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().ownedBusses)
      {
         if (it.customization.hasAds())
            return true;
      }

      return false;
   }

   bool checkDistanceDriven(int minMeters)
   {
      if (!Registry.inManagementMode)
         return false;
      
      return GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().totalDistanceDriven >= minMeters;
   }

   bool checkPassengersTransported(int min)
   {
      if (!Registry.inManagementMode)
         return false;

      return GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().totalPassengersTransported >= min;
   }

   bool checkLastEarnings(int minEarnings)
   {
      return _lastMoneyEarned >= minEarnings;
   }

   bool checkReverseDrive()
   {
      return _lastReverseOn;
   }

   bool checkNoQuickStart()
   {
      // Succeeds only after a tick in which neither quickStart nor quickEnd was set.
      return _lastQuickStartOrEnd == false;
   }

   bool checkBusRaceFinished()
   {
      return _busRaceFinished;
   }

   bool checkBusParcourFinished()
   {
      return _busParcourFinished;
   }

   bool checkBusSell()
   {
      return _busSold;
   }

   bool checkSkipSong()
   {
      return _songSkipped;
   }

   bool checkFireDriver()
   {
      return _driverFired;
   }

   void onTickComplete(GameObject obj)
   {
      long otherIncome;
      int unusedFirst, unusedSecond;
      // Only the first income figure is kept; the other three out values are discarded.
      GARRETRAFriendSingleton<Company>.instance(this).getLastTickIncome(out _lastMoneyEarned, out otherIncome, out unusedFirst, out unusedSecond);
      _lastReverseOn = Registry.Session.reverseDrive;
      _lastQuickStartOrEnd = (Registry.Session.quickStart || Registry.Session.quickEnd);

      // fiveStar1 is checked on every tick rather than by the grant loop, and hasAchievement
      // prevents a repeat grant.
      if (checkFiveStarRoutes(1) && !SteamStatistics.hasAchievement("fiveStar1"))
      {
         SteamStatistics.receiveAchievement("fiveStar1");
      }
   }

   void onBusRaceFinished(GameObject obj)
   {
      _busRaceFinished = true;
   }

   void onBusParcourFinished(GameObject obj)
   {
      _busParcourFinished = true;
   }

   void onBusSell(GameObject obj)
   {
      _busSold = true;
   }

   void onDriverFired(GameObject obj)
   {
      _driverFired = true;
   }

   void onSongSkipped(GameObject obj)
   {
      _songSkipped = true;
   }

   /// <summary>
   /// Shared by all instances and used only inside coverage as scratch storage, so each call reuses
   /// the same set instead of allocating a new one.
   /// </summary>
   static readonly HashSet<int> _tmpFoundBusstopIDs = new HashSet<int>();
}
