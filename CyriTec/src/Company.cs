/*
 * Holds one bus company's state and runs its economy. The nested CompanyData is the persistent
 * state and TickData collects the money and reputation events of the drive in progress. tick()
 * turns those events into balance, reputation, level unlocks, driver level-ups and lifetime
 * totals, then resets the live data. Changes to shared companies mostly go through
 * performSyncedOperation, which refreshes and locks against the network room, applies the change
 * and always saves afterwards. Loading waits for the city and prewarms materials outside the
 * editor, then loads the save and joins the room for shared companies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using UnityEngine;
using System.Xml.Serialization;
using Rewired;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class Company : GARRETRAFriendSingleton<Company>, GARRETRAFriendSingleton<GARRETRALodSystemBase>.Friend,
											GARRETRAFriendSingleton<NetworkManager>.Friend
{
    /// <summary>
    /// The persistent company state, restored from saveGame.companyData by loadSaveGame and
    /// uploaded as a whole by save() when the company is shared and online. Lists are initialized
    /// inline so a fresh instance is usable before any data is loaded.
    /// </summary>
    [System.Serializable]
    public class CompanyData
    {
        /// <summary>
        /// The getter adds the number of mod decals, but the setter stores only the base count, so
        /// writing n and reading back gives n plus the mod decal count. The property itself is
        /// excluded from serialization, so only the private base field is saved.
        /// </summary>
        [GARRETRASerializer.DoNotSerializeField]
        public int unlockedAndModdedDecalTextures
        {
            get
            {
                return unlockedDecalTextures + GARRETRAFriendSingleton<ModManager>.inst.ModDecals.Count;
            }
            set
            {
                unlockedDecalTextures = value;
            }
        }

        /// <summary>
        /// knownName keeps the last name seen for the ID, so getSteamNameFromID can still show a
        /// name when the live Steam lookup returns nothing.
        /// </summary>
        [System.Serializable]
        public class SteamPlayerInfo
        {
            public ulong steamID;
            public string knownName;
        }
        
        [System.Serializable]
        public class BlackboardLine
        {
            public ulong steamID;
            public string message;
        }

        /// <summary>
        /// One generated driver. Its ID links it from hiredDrivers, availableDrivers and
        /// RouteInfo.assignedDrivers. A ticksToNextLevelUp of -1 means no further level-ups are
        /// counted down.
        /// </summary>
        [System.Serializable]
        public class DriverInfo
        {
            public int ID;

            public string name = "Max Mustermann";
            public bool male;
            public float efficiency = 0.5f;
            public int ticksToNextLevelUp = -1;

            public int costPerTick = 1100;
            public int generationTick;

            public List<string> shortCVKeys = new List<string>();

            public int portraitIndex;
        }


        /// <summary>
        /// An owned bus. lockedBy and lockTimestamp form an edit lock, which canEdit treats as
        /// expired once the timestamp is more than two update periods old.
        /// </summary>
        [System.Serializable]
        public class BusInfo
        {
            public const float lockUpdatePeriod = 30f; //lock timestamp gets changed each 30sec while the menu is open and bus is being edited
            public const string defaultGARRETRABusPrefix = "GARRETRADefaultBus_";

            public int ID;
            public string name = "My New Bus";
            public string busModel;
            public BusCustomization.Data customization = new BusCustomization.Data();

            public int costPerTick;
            public int boughtTickCount;

            //Locking
            //clients aren't allowed to edit a bus while another one does
            public ulong lockedBy; //holds the steamID of the user that currently has the lock, 0 if not in use
            public DateTime lockTimestamp; //last time the bus got edited/locked

            public bool canEdit()
            {
                // Editing is allowed in three cases: nobody holds the lock, the lock is older than
                // 60 seconds, or the local user holds it. The 60 seconds are twice
                // lockUpdatePeriod, so a single missed refresh does not free the lock. Example: a
                // lock taken by another user 45 seconds ago blocks, while one taken 61 seconds ago
                // allows editing.
                bool canEdit = lockedBy == 0 || SteamManager.getCurrentSteamTime() - lockTimestamp > TimeSpan.FromSeconds(lockUpdatePeriod * 2) //editing not blocked
                    || lockedBy == GARRETRASingleton<SteamManager>.inst.getSteamID(); //editing blocked by me
                return canEdit;
            }
        }

        /// <summary>
        /// A bus route: the ordered stop list in route, its computed length and duration, and its
        /// best recorded results. It also holds the assigned drivers, plus the edit lock and
        /// driving markers that coordinate players of a shared company.
        /// </summary>
        [Serializable]
        public class RouteInfo
        {
            public const float lockTimeout = 30f; //timeout if it isn't refreshed (e.g. alt+f4 while in route editor) in seconds

            public int ID;
            public ulong lockedBy = 0; //0 = unlocked, else steamID
            public float length;
            public float duration;
            public List<ulong> currentlyDriving = new List<ulong>(); //steamIDs of users that are currently driving this route

            public string name = "1";
            public int lastTimeDriven = -1; //-1 = never driven, else index in ticksPassed=(lastTick+1)
            public List<int> route = new List<int>();

            public int bestMoney = -1, bestReputation = -1; //-1 = no drive yet
            public ulong bestMoneyBy = ulong.MaxValue, bestReputationBy = ulong.MaxValue; //ulong.MaxValue = no drive yet

            /// <summary>
            /// Driver IDs. updateDriverAssignment removes a driver from all routes before adding
            /// it, so each driver stays on at most one route.
            /// </summary>
            public List<int> assignedDrivers = new List<int>();
            public int onlineId = -1; //-1 = invalid, set while driving online

            /// <summary>
            /// Copies each field assigned below from r and gives this instance its own copies of
            /// the three lists, so later edits to either route leave the other untouched.
            /// </summary>
            public void clone(RouteInfo r)
            {
                ID = r.ID;
                lockedBy = r.lockedBy;
                currentlyDriving = new List<ulong>(r.currentlyDriving);
                name = r.name;
                onlineId = r.onlineId;
                lastTimeDriven = r.lastTimeDriven;
                length = r.length;
                duration = r.duration;
                bestMoney = r.bestMoney;
                bestReputation = r.bestReputation;
                route = new List<int>(r.route);
                assignedDrivers = new List<int>(r.assignedDrivers);
            }

            /// <summary>
            /// Length is computed first because the duration calculation takes it as an input.
            /// </summary>
            public void updateLenghtAndDuration()
            {
                length = BusRouteRuntime.calcRouteLength(route);
                duration = BusRouteRuntime.calcRouteDuration(route, length);
            }

            //route stuff
            public bool isBeingEdited()
            {
                // Expiry depends on when the lock holder was last seen on the network, not on a
                // lock timestamp. The lock therefore counts only while that player has been heard
                // from within the last 30 seconds.
                return lockedBy != 0 && //I think this usually means someone is editing it
                    (SteamManager.getCurrentSteamTime() - GARRETRAFriendSingleton<NetworkManager>.inst.lastSeen(lockedBy)).TotalSeconds < lockTimeout; //If lock hasn't been updated shortly, route is probably not driven anymore so we can reset
            }

            public bool wasDrivenOnce()
            {
                return lastTimeDriven >= 0;
            }

            public float getRouteInterval()
            {
                // Average spacing between buses on the route: the duration is split evenly over
                // the assigned drivers, so duration 1200 with 3 drivers gives 400. The value -1
                // signals that no drivers are assigned.
                return assignedDrivers.Count <= 0 ? -1f : duration / assignedDrivers.Count;
            }

            public bool isActiveRoute()
            {
                // completeTickWithCompanyData stamps lastTimeDriven with ticksPassed and only then
                // increments ticksPassed. A route paid in the most recent tick therefore satisfies
                // this equality until the next tick runs.
                return lastTimeDriven >= 0 && lastTimeDriven == (GARRETRAFriendSingleton<Company>.inst.getCompanyData().ticksPassed - 1); //-1 = route wasn't driven last tick
            }

            public bool canLock()
            {
                // Locking needs nobody recently seen driving the route, and either no live edit
                // lock or one held by the local user.
                return !isBeingDriven(false) && (!isBeingEdited() || haveLock());
            }

            public bool haveLock()
            {
                return lockedBy == GARRETRASingleton<SteamManager>.inst.getSteamID();
            }

            /// <summary>
            /// With byLocalPlayer false, the result is true if any listed driver was seen in the
            /// last 30 seconds. With byLocalPlayer true, only the local user's entries are checked
            /// and the first one decides: true if recent, false if stale. An empty list, or one
            /// holding only other users, gives false.
            /// </summary>
            public bool isBeingDriven(bool byLocalPlayer = false)
            {
                ulong mySteamID = GARRETRASingleton<SteamManager>.inst.getSteamID();

                ulong otherSteamID;
                foreach (ulong t in currentlyDriving)
                {
                    otherSteamID = t;

                    if (byLocalPlayer && otherSteamID != mySteamID)
                    {
                        continue;
                    }

                    var timeSinceLastSeen = (SteamManager.getCurrentSteamTime() - GARRETRAFriendSingleton<NetworkManager>.inst.lastSeen(otherSteamID));

                    if (timeSinceLastSeen.TotalSeconds < lockTimeout)
                    {
                        return true;
                    }

                    if (byLocalPlayer)
                    {
                        return false;
                    }
                }

                return false;
            }

            public string getRouteFromTo()
            {
                // Needs at least one stop; with a single stop both lines show the same name.
                return BusStopID.getBusstopItemData(route[0]).readableNameLoca.localized + "\n" +
                       BusStopID.getBusstopItemData(route[route.Count - 1]).readableNameLoca.localized;
            }

            public bool routeEquals(RouteInfo other)
            {
                return routeEquals(other.route);
            }

            /// <summary>
            /// Compares element by element in order, so the same stops in a different order are not
            /// equal.
            /// </summary>
            private bool routeEquals( List<int> otherRoute){
                if(route.Count != otherRoute.Count ){
                    return false;
                }
                for( int i = 0; i < route.Count; i++){
                    if (route[i] != otherRoute[i]){
                        return false;
                    }
                }
                return true;
            }
        }
        
        /// <summary>
        /// A company-level entry in the last tick's money or reputation list. It is shown as a
        /// localized label followed by plain text, such as the ad-earnings label plus ": " and the
        /// bus name.
        /// </summary>
        [System.Serializable]
        public class CompanyMoneyRepEvent
        {
            public long amount;
            public string locaKey = string.Empty;
            public string plainText = string.Empty;

            public CompanyMoneyRepEvent()
            {
            }

            public CompanyMoneyRepEvent(GARRETRALocaKey locaKey, string plainText, long amount)
            {
                this.locaKey = locaKey.getKey();
                this.plainText = plainText;
                this.amount = amount;
            }
            
            public string getLocalizedText()
            {
                // An empty key skips the lookup, leaving only plainText.
                return (locaKey == string.Empty ? string.Empty : Language.Get(locaKey)) + plainText;
            }
        }

        [System.Serializable]
        public class MissionSave
        {
            public GARRETRALocaKey mission;
            public Mission.State state = new Mission.State();
        }

        /// <summary>
        /// The name also identifies the save file in BUSSaveGamesManager and is the prefix of a
        /// shared company's room name.
        /// </summary>
        public string name = debugCompanyName;
        public long reputation;
        public float reputationLevel = 1f;
        /// <summary>
        /// The balance can go negative. calcDeptInterests charges on a negative balance, and when
        /// realisticBankruptcy is on, canMakeExpense limits new spending against
        /// Config.data.maxCompanyDept.
        /// </summary>
        public long money = 250000;
        public bool realisticBankruptcy = true;
        public DateTime creationDate = DateTime.MinValue;

        public bool isShared;
        public bool tutorialDone;
        public DateTime lastUploadDate = DateTime.MinValue;
        /// <summary>
        /// When a loaded save has this flag set, loadAndSetupCompany runs initNewCompany, which
        /// clears it again.
        /// </summary>
        public bool isNewCompany;

        /// <summary>
        /// Steam ID of the owner. kickAndBanPlayerCo hands ownership to another shareholder when
        /// this user is removed.
        /// </summary>
        public ulong owner;
        public List<SteamPlayerInfo> shareholders = new List<SteamPlayerInfo>(), //SteamPlayerInfo
                                     banList = new List<SteamPlayerInfo>();

        //news + changelog
        public List<BlackboardLine> blackboardLines = new List<BlackboardLine>();
        public List<CompanyChangelog.Entry> changelogLines = new List<CompanyChangelog.Entry>();

        public List<DriverInfo> driverPool = new List<DriverInfo>();
        /// <summary>
        /// hireDriver moves an ID from availableDrivers to hiredDrivers; fireDriver drops it from
        /// hiredDrivers and from driverPool.
        /// </summary>
        public List<int> hiredDrivers = new List<int>(), //driver ID
                         availableDrivers = new List<int>(),
                         completedJobIds = new List<int>();

        /// <summary>
        /// Counts generated applications, not including substitutes for fired drivers.
        /// updateUnlocks compares it with the level's total and creates any missing applications.
        /// </summary>
        public int receivedDriverApplications;

        public List<BusInfo> ownedBusses = new List<BusInfo>();
        public int unlockedBusModels;
        public int unlockedBusColors = 1, unlockedDecalColors = 1, unlockedAdTextures = 1;

        /// <summary>
        /// Serialized in place of the property above, which is marked not to be serialized.
        /// </summary>
        [SerializeThis()]
        private int unlockedDecalTextures = 1; //use unlockedAndModdedDecalTextures instead

        public List<RouteInfo> busRoutes = new List<RouteInfo>();

        public List<CompanyGarage.ID> unlockedGarages = new List<CompanyGarage.ID>();
        /// <summary>
        /// A count, not an index: unlockDistrictUpTo stores the district's enum value plus one and
        /// only ever raises it.
        /// </summary>
        public int unlockedDistricts = 1;

        //tick stuff
        public int ticksPassed;
        /// <summary>
        /// lastTickData is a copy made by saveLastTickData before the live data is reset. The two
        /// event lists below are rebuilt by each completeTickWithCompanyData.
        /// </summary>
        public TickData lastTickData;
        public List<CompanyMoneyRepEvent> lastCompanyMoneyEvents = new List<CompanyMoneyRepEvent>(), lastCompanyReputationEvents = new List<CompanyMoneyRepEvent>();
        public ConfigData.UnlockData lastUnlocks;
        /// <summary>
        /// Stop list of the route driven in the last tick. It stays null until one is recorded, and
        /// while it is null getLastTickIncome reports zeros.
        /// </summary>
        public List<int> lastDrivenRoute = null;

        //drivers
        public List<int> driversLeveledUp = new List<int>(8); //includes the ID of all drivers that leveled up last tick

        //challenges
        public int lastChallengeReceived = -1, lastChallengeDone = -1, activeChallengeID = -1, prevChallengeID = -1;
        public Vector2 activeChallengeData = Vector.Zero2;

        //mission save
        public MissionSave savedMission;

        //mission 2 reward received
        public bool mission02RewardReceived;

        //all missions done
        public bool allMissionsDone;

        //realisticNumbers
        public int totalPassengersTransported;
        public int totalDistanceDriven; 
        public int totalBusStopStops; 
        public int totalSpeedingTickets; 
        public float totalAccumulatedDelays; 
        public int totalJumpedRedLights; 
        public int totalAccidentsCount; 
        public float totalAccidentsCosts; 
        public int totalHornUseCount;   
        public int totalCoffeesConsumed;
        
        /// <summary>
        /// A new company starts at reputation 0, which maps to level 1.
        /// </summary>
        public CompanyData()
        {
            reputationLevel = calcReputationLevel(reputation);
        }

        /// <summary>
        /// A null ban list means nobody is banned.
        /// </summary>
        public bool isBanned(ulong steamID)
        {
            return banList != null && banList.Contains(x => x.steamID == steamID);
        }
    }

    /// <summary>
    /// Running results of the drive in progress. They are filled through addTickReputation,
    /// earnTickMoney and looseTickMoney, snapshotted by saveLastTickData and cleared in place by
    /// resetTick.
    /// </summary>
    [System.Serializable]
    public class TickData
    {
        public enum Event
        {
            Ticket, Accident, PerfectBusStop, UnjammedDoor, SpeedingTicket, OverRedLight, WrongBusstopOrder, WrongBusstop, SkippedBusstop, PassengerRequests, CashierHandling, IndicatorUsedBusstop, WellKnelt, KneltWhileDriving, DrunkCoffee, ClearBusstop, BendyBusBroken, OffroadDriving, HarshBreaking, SpeedingComplaint, SharpCornering, LeavePassengersBehind, WrongOneWayDir
        }

        /// <summary>
        /// -1 means no company route. tickOtherJobOfferFinishedFromTickData treats any non-negative
        /// ID as a company route rather than a job offer.
        /// </summary>
        public int routeID = -1;
        public string driverName = string.Empty;

        public int reputationGain;
        public int bonusReputation; //number of perfectly driven busstops that exceeded the maxRep limit. we leave space for perfect bonus busstop each tick
        /// <summary>
        /// Sum of the maxima passed to addTickReputation. Zero means no reputation event has
        /// happened yet, which isTickDataAvailable treats as nothing to tick.
        /// </summary>
        public int maxReputationGain;

        /// <summary>
        /// Signed amounts: earnings are stored positive, and looseTickMoney stores losses negated.
        /// </summary>
        public List<Pair<float, Event>> moneyEvents = new List<Pair<float, Event>>();
        public float moneyEarn;
        public float moneyLoss;

        /// <summary>
        /// Each entry holds the raw reputation, the maximum allowed for that event and its cause.
        /// </summary>
        public List<Triple<int, int, Event>> repEvents = new List<Triple<int, int, Event>>();

        public float distanceDriven;  //billboard distance covered this tick
        public int busStopStops;
        public int passengersTransported;
        public int speedingTickets;
        public float accumulatedScheduleDelays; //>0 means earlier, <0 later
        public int jumpedRedLights;
        public int accidentsCount;
        public float accidentsCost;
        public int hornUseCount;
        public int coffeesConsumed;

        public TickData()
        {
        }

        /// <summary>
        /// Copies every counter and fills new lists with new pair and triple objects, so clearing
        /// the live lists in resetTick leaves the copy intact.
        /// </summary>
        public TickData(TickData copyFrom)
        {
            routeID = copyFrom.routeID;
            driverName = copyFrom.driverName;

            moneyLoss = copyFrom.moneyLoss;
            moneyEarn = copyFrom.moneyEarn;
            reputationGain = copyFrom.reputationGain;
            bonusReputation = copyFrom.bonusReputation;
            maxReputationGain = copyFrom.maxReputationGain;
            distanceDriven = copyFrom.distanceDriven;
            busStopStops = copyFrom.busStopStops;
            speedingTickets  = copyFrom.speedingTickets;
            passengersTransported = copyFrom.passengersTransported;
            accumulatedScheduleDelays  = copyFrom.accumulatedScheduleDelays;
            jumpedRedLights = copyFrom.jumpedRedLights;
            accidentsCount = copyFrom.accidentsCount;
            accidentsCost = copyFrom.accidentsCost;
            hornUseCount  = copyFrom.hornUseCount;
            coffeesConsumed = copyFrom.coffeesConsumed; 

            foreach (var a in copyFrom.moneyEvents)
            {
                moneyEvents.Add(new Pair<float, Event>(a.first, a.second));
            }

            foreach (var a in copyFrom.repEvents)
            {
                repEvents.Add(new Triple<int, int, Event>(a.first, a.second, a.third));
            }
        }

        public float getReputationPercentage(bool includeBonus = true)
        {
            // Bonus reputation can push the sum past the maximum, so the ratio is clamped to 0..1:
            // gain 480 plus bonus 30 over a maximum of 500 gives 1. With maxReputationGain 0 the
            // ratio is 0 and no division happens.
            var reputationRatio = maxReputationGain == 0 ? 0f : Mathf.Clamp01((reputationGain + (includeBonus ? bonusReputation : 0)) / (float)maxReputationGain);
            // Only ratios strictly above 0.98 become 1: 495/500 = 0.99 becomes 1, while exactly
            // 0.98 stays as it is.
            return reputationRatio > 0.98f ? 1f : reputationRatio; //don't show 98,11%
        }
    }

    public const string debugCompanyName = "selrolix Busses";
    /// <summary>
    /// Upper bounds for the blackboard and changelog lists; the oldest entries are trimmed first.
    /// </summary>
    public const int maxBlackboardLines = 200, maxChangelogLines = 200;

    /// <summary>
    /// The current company state. It is null until loadSaveGame or createNewCompanyData sets it,
    /// and many members dereference it without a check, so they need loading to have finished.
    /// </summary>
    private CompanyData _companyData;
    /// <summary>
    /// Live results of the drive in progress. It is created in loadAndSetupCompany if absent, and
    /// after each tick it is reset in place rather than replaced.
    /// </summary>
    private TickData _tickData;

    /// <summary>
    /// Invoked by addCompanyMoney with the new balance first and the change second.
    /// </summary>
    private System.Action<long, long> _onMoneyChangeCallback;

    private Queue<System.Action> _queuedSyncedOperation = new Queue<System.Action>();

    /// <summary>
    /// True from an upload request in save() until onCompanySavedOnServer runs.
    /// </summary>
    private bool _isSavingOnline = false;
    /// <summary>
    /// Set when the local player leaves, so that save() stops writing the local file that
    /// kickAndBanPlayerCo deletes.
    /// </summary>
    private bool _isLeavingCompany;

    /// <summary>
    /// Set by loadSaveGame when no usable save data was found. loadAndSetupCompany consumes the
    /// flag and returns to the main menu.
    /// </summary>
    private bool _saveGameWasCorrupt;

    /// <summary>
    /// For shared companies this stays true until onJoinedRoomAfterLoad completes the room join.
    /// </summary>
    private bool _isCurrentlyLoading = false;
    /// <summary>
    /// True while performSyncedOperationCo runs; it is reset in that coroutine's finally block.
    /// </summary>
    private bool _performingSyncedOperation = false;

    /// <summary>
    /// Reputation needed for each level. Entry i is the reputation at which level i+1 begins, so
    /// entry 0 (value 0) is level 1 and the last of the 21 entries is level 21.
    /// </summary>
    private static long[] _repLevelThresholds;
    static Company()
    {
        _repLevelThresholds = new long[] { 0, 5000, 12929, 23123, 36229, 53080, 74746, 102602, 138416, 184464, 243668, 319787, 417655, 543485, 705266, 913270, 1180705, 1524549, 1966634, 2535030, 3265824 };
    }

    /// <summary>
    /// Name pools for generated drivers. createRandomName takes a first name from the list for the
    /// driver's gender and a surname from _surNames.
    /// </summary>
    private static List<string> _maleNames = new List<string>
                                            {
                                                "Finn", "Milo", "Hans", "Peter", "Johannes", "Julian", "Dieter", "Bernd", "Tobias", "Adrian", //A
                                                "Alex", "Chris", "Christian", "Christoph", "Ricardo", "Jens", "Xander", "Manuel", "Jason", "Martin", //B
                                                "Achim", "Hendrik", "Daniel", "Knut", "Carlo"
                                            };

    private static List<string> _femaleNames = new List<string>
                                              {
                                                  "Susanne", "Sini", "Stefanie", "Monika", "Berta", "Sandra", "Ursula", "Heather", "Joana", "Christine",
                                                  "Julia", "Alexandra", "Danielle", "Ina", "Lia", "Lola", "Cindy", "Eve", "Cornelia", "Rebecca",
                                                  "Maria", "Lisa"
                                              };

    private static List<string> _surNames = new List<string>
                                           {
                                               "Amberg", "Birkner", "Corvell", "Dannhof", "Eckmar", "Falkstedt", "Gorrin", "Hallberg", "Imhoff", "Jastrow", //A
                                               "Kellner", "Lindqvist", "Morrow", "Norbeck", "Ostrand",
                                               "Pellham", "Quillen", "Rossel", "Stegmar", "Tolliver", //B
                                               "Uhlmann", "Vosberg"
                                           };

    /// <summary>
    /// Subscribers accumulate in the multicast delegate, and each must be unregistered with the
    /// same delegate instance to be removed.
    /// </summary>
    public void registerOnMoneyChangeCallback(System.Action<long, long> c) { _onMoneyChangeCallback += c; }
    public void unregisterOnMoneyChangeCallback(System.Action<long, long> c) { _onMoneyChangeCallback -= c; }


    public CompanyData getCompanyData() { return _companyData; }

    public void setCompanyData(CompanyData compData) { _companyData = compData; }

    public TickData getTickData() { return _tickData; }
    public TickData getLastTickData() { return _companyData.lastTickData; }
    public List<int> getLastTickDataRoute() { return _companyData.lastDrivenRoute; }
    public ConfigData.UnlockData getLastUnlocks() { return _companyData.lastUnlocks; }

    /// <summary>
    /// A tick needs live data, at least one recorded reputation event (maxReputationGain above
    /// zero), and the session reporting the route as completed.
    /// </summary>
    public bool isTickDataAvailable()
    {
        return _tickData != null && _tickData.maxReputationGain > 0 && Registry.Session.routeCompleted;
    }

    public bool isPerformingSyncedOperation()
    {
        return _performingSyncedOperation;
    }

    public bool isCompanySavingOnline()
    {
        return _isSavingOnline;
    }

    /// <summary>
    /// Below the last threshold, finds the first threshold above the reputation and interpolates
    /// linearly inside that band. For example, 8964 lies between 5000 and 12929, so the level is 2
    /// + 3964/7929, about 2.5. Negative reputation stays in the first band and yields a level below
    /// 1.
    /// </summary>
    public static float calcReputationLevel(long reputation) //custom logarithmic scale for custom level thresholds
    {
        if (reputation >= _repLevelThresholds[_repLevelThresholds.Length - 1])
        {
            long max = _repLevelThresholds[_repLevelThresholds.Length - 1];
            // At or above the last threshold (3265824, level 21), each 0.25 rise of the natural
            // log adds one level, so doubling the reputation adds about 2.77 levels.
            return ((Mathf.Log(reputation) - Mathf.Log(max)) / (0.25f)) + _repLevelThresholds.Length; //0.25 -> increase in log needed for +1 lvl
        }

        int index = 1;
        for (int i = 1; i < _repLevelThresholds.Length; ++i)
        {
            if (_repLevelThresholds[i] > reputation)
            {
                index = i;
                break;
            }
        }

        return index + ((float)(reputation - _repLevelThresholds[index - 1])) / ((float)(_repLevelThresholds[index] - _repLevelThresholds[index - 1]));
    }

    /// <summary>
    /// Uses the floored level as the index of the next threshold. At 8964 the level is about 2.5,
    /// its floor is 2, and entry 2 is 12929, so 3965 more is needed. Past the last threshold the
    /// result is 0.
    /// </summary>
    public static long getNeededReputationToNextLevel(long reputation)
    {
        if (_repLevelThresholds[_repLevelThresholds.Length - 1] <= reputation)
        {
            return 0;
        }

        float currLevel = calcReputationLevel(reputation);
        return _repLevelThresholds[Mathf.FloorToInt(currLevel)] - reputation;
    }

    /// <summary>
    /// Returns -1 when no bus is owned.
    /// </summary>
    public int getNewestBusID()
    {
        int maxID = -1;
        foreach (var bus in _companyData.ownedBusses)
        {
            maxID = Mathf.Max(bus.ID, maxID);
        }
        return maxID;
    }

    /// <summary>
    /// Requires at least one owned bus; with none, index 0 is out of range.
    /// </summary>
    public int getRandomBusID()
    {
        return _companyData.ownedBusses[Random.Range(0, _companyData.ownedBusses.Count)].ID;
    }

    /// <summary>
    /// Returns null when no bus has the ID.
    /// </summary>
    public CompanyData.BusInfo getBusInfo(int id)
    {
        return _companyData.ownedBusses.Find(x => x.ID == id);
    }


    public long getTotalAdEarnings()
    {
        long sum = 0;
        foreach (var bus in _companyData.ownedBusses)
        {
            sum += bus.customization.getEarningFromAds();
        }
        return sum;
    }

    /// <summary>
    /// Counts routes whose lastTimeDriven equals the previous tick.
    /// </summary>
    public int getActiveRouteCount()
    {
        return _companyData.busRoutes.FindAll(x => x.isActiveRoute()).Count;
    }


    /// <summary>
    /// Recomputes the last tick's income from the stored copies. The route part is extrapolated
    /// again from the saved tick data and a freshly calculated duration of the recorded stops. The
    /// company-level events recorded by completeTickWithCompanyData are then added on top. All four
    /// outputs stay 0 without a last tick or a recorded route.
    /// </summary>
    public void getLastTickIncome(out long totalMoney, out long totalRep, out int routeMoney, out int routeRep)
    {
        totalMoney = 0;
        totalRep = 0;
        routeMoney = 0;
        routeRep = 0;

        if (getCompanyData().lastTickData == null)
        {
            return;
        }

        if (getCompanyData().lastDrivenRoute == null || getCompanyData().lastDrivenRoute.Count < 1)
        {
            return;
        }

        var lastDrivenRoute = _companyData.lastDrivenRoute;
        var tickData = _companyData.lastTickData;

        extrapolateTickData(lastDrivenRoute,
                            BusRouteRuntime.calcRouteDuration(lastDrivenRoute),
                            tickData.moneyEarn, tickData.moneyLoss,
                            tickData.getReputationPercentage(), out routeMoney, out routeRep);
        totalRep = routeRep;
        totalMoney = routeMoney;

        foreach (var m in getCompanyData().lastCompanyMoneyEvents)
        {
            totalMoney += m.amount;
        }

        foreach (var r in getCompanyData().lastCompanyReputationEvents)
        {
            totalRep += r.amount;
        }
    }

    public long getLastTickIncomeMoney()
    {
        long money;
        long rep;
        int routeMoney;
        int routeRep;
        getLastTickIncome(out money, out rep, out routeMoney, out routeRep);

        return money;
    }

    public bool isCurrentlyLoading() { return _isCurrentlyLoading; }

    //--------- ALL LOADING & SAVING ------
    private void createNewCompanyData()
    {
        // Creates fresh data plus the default setup: a free starting bus, the unlocks for level 1
        // and an immediate offline save.
        _companyData = new CompanyData();
        initNewCompany();
    }

    //default company elements
    private void initNewCompany()
    {
        // The free starting bus gets ID 0 because no bus exists yet. updateUnlocks then generates
        // the driver applications for the starting level.
        buyBus("GARRETRADefaultBus_0", forFree: true);
        updateUnlocks();
        // Stored as the baseline that saveLastTickData refreshes before each tick.
        _companyData.lastUnlocks = getTotalUnlocksOfLevel(Mathf.FloorToInt(_companyData.reputationLevel));
        _companyData.isNewCompany = false;
        
        _companyData.creationDate = SteamManager.getCurrentSteamTime();
        _companyData.owner = GARRETRASingleton<SteamManager>.inst.getSteamID();
        // forceOffline writes the new company's file locally without requesting an upload.
        save(forceOffline: true);
    }

    protected override void onAwake()
    {
        Registry.reset();

        base.onAwake();

        // Only the instance that became the singleton loads a company. Outside the editor, loading
        // waits for the scene loader and prewarming; in the editor it runs at once.
        if (inst == this)
        {
            if (!Application.isEditor)
            {
                StartCoroutine(loadCompanyDelayedCo());
            }
            else
            {
                loadAndSetupCompany();
            }
        }
    }

    protected override void onEnable()
    {
        base.onEnable();
        // Starts the periodic ban check each time the component is enabled.
        StartCoroutine(checkForBannedState());
    }

    /// <summary>
    /// Checks every 5 seconds, real time, and ends once a ban has been handled; while the player is
    /// not banned it keeps polling.
    /// </summary>
    private IEnumerator checkForBannedState()
    {
        yield return WaitForSecondsRT(5.0f);

        while (!returnToMainMenuIfBanned())
        {
            yield return WaitForSecondsRT(5.0f);
        }
    }

    //Kick user back to main menu and remove company if steam id-s match
    public bool returnToMainMenuIfBanned()
    {
        // Without the Steam manager no ID is known, so it reports not banned and
        // checkForBannedState tries again later.
        if (GARRETRASingleton<SteamManager>.inst == null)
        {
            Debug.LogWarning("SteamManager not initialized!");
            return false;
        }

        var steamID = GARRETRASingleton<SteamManager>.inst.getSteamID();

        if (isPlayerBanned(steamID))
        {
            string ownerName = _companyData == null ? "?" : getSteamNameFromID(_companyData.owner);

            // The save is deleted only when the player confirms the dialogue, right after the main
            // menu load is requested.
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(
                (res) =>
                {
                    GARRETRASingleton<LevelSwitcher>.inst.loadMainMenu();
                    BUSSaveGamesManager.deleteSaveGame(_companyData.name);
                },
                GeneralDialogue.DialogueMode.Ok,
                BUSLocaKeys.dlg_youHaveBeenBanned_title.localized,
                BUSLocaKeys.dlg_youHaveBeenBanned_content_.localize(ownerName), width: 600
            );

            return true;
        }

        return false;
    }

    public bool isPlayerBanned(ulong steamID)
    {
        if (_companyData == null)
        {
            return false;
        }

        return _companyData.isBanned(steamID);
    }

    /// <summary>
    /// Returns null before a company is loaded; otherwise a read-only view of the live list.
    /// </summary>
    public IList<CompanyData.SteamPlayerInfo> getBannedPlayers()
    {
        if (_companyData == null)
        {
            return null;
        }

        return _companyData.banList.AsReadOnly();
    }

    /// <summary>
    /// Steam ID 0 is rejected. Both branches run as synced operations in their own coroutines, so
    /// the change is not yet applied when this method returns.
    /// </summary>
    public void banUnbanPlayer(ulong steamID, bool ban)
    {
        if (steamID == 0)
        {
            return;
        }

        if (ban)
        {
            StartCoroutine(kickAndBanPlayerCo(steamID));
        }
        else
        {
            StartCoroutine(unbanPlayer(steamID));
        }
    }

    /// <summary>
    /// Leaving reuses the kick path with isLocal set, which removes the local user from the
    /// shareholders without banning them and then deletes the local save.
    /// </summary>
    public void leaveCompany()
    {
        StartCoroutine(kickAndBanPlayerCo(GARRETRASingleton<SteamManager>.inst.getSteamID(), isLocal: true));
    }

    //Kicking a player also removes him from shareholders list & transfers owner if needed
    private IEnumerator kickAndBanPlayerCo(ulong steamID, bool isLocal = false)
    {
        // All list changes happen inside one synced operation, so they apply to freshly refreshed
        // server data and are saved together.
        yield return StartCoroutine(performSyncedOperation(() =>
        {
            if (!isLocal)
            {
                // A repeated ban is logged and skipped, keeping one ban entry per Steam ID.
                if (!_companyData.isBanned(steamID))
                {
                    _companyData.banList.Add(new CompanyData.SteamPlayerInfo { steamID = steamID, knownName = getSteamNameFromID(steamID) });
                }
                else
                {
                    Debug.LogWarning(string.Format("User with steamID {0} was already present in ban list!", steamID));
                }
            }

            if (_companyData.shareholders.RemoveAll(x => x.steamID == steamID) == 0)
            {
                Debug.LogWarning(string.Format("Player {0} was not present in the shareholders list!", steamID));
            }

            if (isLocal)
            {
                addChangelogLine(new CompanyChangelog.LeftCompany());
            }
            else
            {
                addChangelogLine(new CompanyChangelog.BannedPlayer { bannedPlayer = steamID });
            }
            
            Debug.Log(string.Format("User with steamID {0} was {1} from company.", steamID, !isLocal ? "banned" : "removed"));

            //remove ownership
            if (_companyData.owner == steamID)
            {
                // The removed user is already gone from the shareholders, so this takes the first
                // remaining shareholder. With none left, the owner stays unchanged.
                var nextOwner = _companyData.shareholders.Find(x => x.steamID != steamID);
                if (nextOwner != null)
                {
                    _companyData.owner = nextOwner.steamID;
                    Debug.LogWarning(string.Format("Owner left, new owner is {0}", _companyData.owner));
                }
                else
                {
                    Debug.LogWarning("Owner left, but no next owner could be determined!");
                }
            }
        }));

        if (isLocal)
        {
            // Set before deleting the file, so that later save() calls no longer write it locally.
            _isLeavingCompany = true;
            BUSSaveGamesManager.deleteSaveGame(_companyData.name);
            GARRETRASingleton<LevelSwitcher>.inst.loadMainMenu();
        }
    }

    private IEnumerator unbanPlayer(ulong steamID)
    {
        yield return StartCoroutine(performSyncedOperation(() =>
        {
            if (GARRETRASingleton<SteamManager>.inst.getSteamID() == steamID)
            {
                Debug.LogError("Unbanning myself, this cannot happen!");
                return;
            }

            if (_companyData.banList.RemoveAll(x => x.steamID == steamID) > 0)
            {
                Debug.Log(string.Format("User with steamID {0} was unbanned.", steamID));
                addChangelogLine(new CompanyChangelog.UnbannedPlayer { unbannedPlayer = steamID });
            }
            else
            {
                Debug.LogWarning(string.Format("User with steamID {0} was not present in ban list!", steamID));
            }
        }));
    }

    public void addMeToShareholders(bool checkForBan = true)
    {
        // The ban check runs inside the synced operation, after the refresh from the server, so a
        // ban added by another player is seen. The room event and the changelog line are sent only
        // when the user was actually added.
        StartCoroutine(performSyncedOperation(() =>
        {
            ulong mySteamID = GARRETRASingleton<SteamManager>.inst.getSteamID();
            if (checkForBan && isPlayerBanned(mySteamID))
            {
                Debug.LogWarning("Local player banned, cannot add to shareholders!");
                return;//do not continue and join a banned company before the ban-check for online is done
            }

            bool exists = _companyData.shareholders.Contains(x => x.steamID == mySteamID);
            if (!exists)
            {
                _companyData.shareholders.Add(new CompanyData.SteamPlayerInfo { steamID = mySteamID, knownName = GARRETRASingleton<SteamManager>.inst.getSteamNameForSteamID(mySteamID, "ITSMARIO") });

                GARRETRAFriendSingleton<NetworkManager>.inst.sendEventToPhoton(NetworkManager.EventCode.ShareholderJoined, new Dictionary<byte, object> { { (byte)NetworkManager.DataKey.SteamID, GARRETRASingleton<SteamManager>.inst.getSteamID().ToString() } });

                addChangelogLine(new CompanyChangelog.JoinedCompany());
            }
            else
            {
                Debug.LogWarning("I am already registered in the shareholders!");
            }
        }));
    }

    public IList<CompanyData.SteamPlayerInfo> getShareholders()
    {
        return _companyData.shareholders.AsReadOnly();
    }

    public string getSteamNameFromID(ulong ID)
    {
        // A null result marks a failed lookup and triggers the fallback to stored known names. IDs
        // found in neither list give a placeholder.
        var name = GARRETRASingleton<SteamManager>.inst.getSteamNameForSteamID(ID, null);
        if (name != null)
        {
            return name;
        }

        //steam fails if user isn't online or if he changed the name in the meantime
        //-> reverting to last known name if we have his id in our lists
        var shareholder = _companyData.shareholders.Find(x => x.steamID == ID);
        if (shareholder == null)
        {
            shareholder = _companyData.banList.Find(x => x.steamID == ID);
        }

        return shareholder == null ? "[?]" : shareholder.knownName;
    }


    private IEnumerator loadCompanyDelayedCo()
    {
        // Marks loading before waiting on the scene. For shared companies the flag stays set until
        // the room is joined.
        _isCurrentlyLoading = true;

        Debug.Log("Company.load: Waiting for city to be loaded completely");
        while (!Registry.sceneLoaderDone)
        {
            yield return null; //don't destroy our dialogues / modelspawns while they are in create / prewarm phase
        }

        //Prewarming
        yield return StartCoroutine(prewarmRAM());

        //load after city was loaded to ensure data integrity
        Debug.Log("Company.load: Proceeding to load company");
        loadAndSetupCompany();
    }
    
    /// <summary>
    /// Renders one small quad per loaded material for a frame, then hides the quads and keeps them
    /// referenced in DebugStatics instead of destroying them.
    /// </summary>
    private IEnumerator prewarmRAM()
    {
        // Without a main camera no quads are created and loading simply continues.
        var cam = GARRETRACamera.main;
        if (cam == null)
        {
            Debug.LogError("Cannot prewarm RAM because no main camera was found!");
            yield break;
        }

        Debug.Log("Company.load: Prewarming RAM");
        Stopwatch watch = new Stopwatch();
        watch.Start();

        GameObject quads = createMaterialQuads();
        yield return null; //so the first renderings take place (Update)
        Debug.Log(string.Format("Rendering material quads took {0}", watch.Elapsed));

        //at this point, reflection probes are done because we've waited for the up to 100 frame fade at the end

        if (quads != null)
        {
            quads.SetActive(false); //all subsequent renders should have had no effect on the ram
            DebugStatics._materialQuads = quads;
        }
    }

    private GameObject createMaterialQuads()
    {
        var quads = new GameObject("MaterialQuads").transform;
        // Placed five units in front of the main camera so that the quads are in view when they
        // render.
        quads.position = GARRETRACamera.main.transform.position + GARRETRACamera.main.transform.forward * 5f; //ensure ros classes do some renderings in foreground when the menu is open

        // The set removes duplicates, so each material gets only one quad.
        var materials = new HashSet<Material>();
        //get materials from all objects, materials may not be deleted even if all the objects are gone yet because else "breaking glass" in vehicle-entering camera would reference a destroyed material
        var mats = Resources.FindObjectsOfTypeAll<Material>();
        foreach (var t in mats)
        {
            var mat = t;
            if (mat != null)
            {
                materials.Add(mat);
            }
        }
        
        foreach (var mat in materials)
        {
            var quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
            quad.transform.parent = quads;
            quad.transform.localScale = 0.1f * Vector3.one;
            quad.transform.localPosition = new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(1f, 1f), Random.Range(-2f, 5f));
            var renderer = quad.GetComponent<Renderer>();
            renderer.material = mat;
        }

        return quads.gameObject;
    }


    /// <summary>
    /// Loads the save chosen in the level switcher. A save flagged as new gets the default setup,
    /// and a missing or unreadable save triggers the corrupt-save dialogue and the return to the
    /// menu. _tickData is created only if absent, so an existing instance survives.
    /// </summary>
    private void loadAndSetupCompany()
    {
        loadSaveGame(GARRETRASingleton<LevelSwitcher>.inst.getCompanyToLoad());
        if (_companyData != null && _companyData.isNewCompany)
        {
            initNewCompany();
        }
        else if (_saveGameWasCorrupt)
        {
            _saveGameWasCorrupt = false;
            Debug.LogError("Are you crazy?! The company data is null this may NEVER happen! Back to menu!");
             StartCoroutine(criticalErrorBackToMainCo());
        }

        if (_tickData == null)
        {
            _tickData = new TickData();
        }
    }

    /// <summary>
    /// Yields one frame before opening the dialogue.
    /// </summary>
    private IEnumerator criticalErrorBackToMainCo() //wait one frame so the benchmark thread can terminate
    {
        yield return null;

        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(
            (res) =>
            {
                GARRETRASingleton<LevelSwitcher>.inst.loadMainMenu();
            },
            GeneralDialogue.DialogueMode.Ok,
            BUSLocaKeys.dlg_savegameCorrupted_title,
            BUSLocaKeys.dlg_savegameCorrupted_content,
            null, width: 600
        );
    }

    //----------ACTUAL LOGIC-----------

    public static int calcMaxRouteReputation(List<int> route)
    {
        // Allows 330 reputation per 12 stops, rounded: a 12-stop route allows 330, 6 stops 165 and
        // 20 stops 550.
        return Mathf.RoundToInt(route.Count / 12f * 330f);
    }

    public static int maxExtrapolatedRouteReputation(List<int> route)
    {
        // The maximum reputation one tick of this route can give, i.e. calcMaxRouteReputation
        // scaled by extrapolatValuePerTick.
        return extrapolatValuePerTick(calcMaxRouteReputation(route), BusRouteRuntime.calcRouteDuration(route));
    }

    public static int extrapolatMoneyPerTick(float moneyAmount, float routeDuration)
    {
        // Scales earnings by the square root of 480 over the route duration before applying the
        // per-tick factor, so shorter routes earn more per unit earned. 100 earned on a route of
        // duration 480 gives 8000, on duration 1920 it gives 4000, and on 120 it gives 16000.
        var moneyAmountFloat = moneyAmount * Mathf.Pow(480f / routeDuration, 0.5f);

        return extrapolatValuePerTick(moneyAmountFloat, routeDuration);
    }

    public void calculateFinishData(BusRouteRuntime route, out int routeMoney, out int routeRep, out float routeDuration)
    {
        // Uses the route's raw stop list both for the duration and for the maximum reputation.
        routeDuration = BusRouteRuntime.calcRouteDuration(route.getRawRoute());
        extrapolateTickData(route.getRawRoute(), routeDuration, _tickData.moneyEarn, _tickData.moneyLoss, _tickData.getReputationPercentage(), out routeMoney, out routeRep);
    }

    //extrapolates current income for full day rounds
    public void extrapolateTickData(int routeID, float moneyEarn, float moneyLoss, float repPercentage, out int routeMoney, out int routeRep)
    {
        // Outputs stay 0 when the ID matches no company route, such as the negative ID of a job
        // offer.
        routeMoney = 0;
        routeRep = 0;
        var route = getBusRoute(routeID);
        if (route == null)
        {
            return;
        }
        extrapolateTickData(route.route, route.duration, moneyEarn, moneyLoss, repPercentage, out routeMoney, out routeRep);
    }

    private static int extrapolatValuePerTick(float amount, float routeDuration)
    {
        // Multiplies by 80 and rounds; routeDuration does not enter the result, and duration
        // effects on money come from extrapolatMoneyPerTick.
        return Mathf.RoundToInt(amount * 80f);
    }

    public void extrapolateTickData(List<int> route, float routeDuration, float moneyEarn, float moneyLoss, float repPercentage, out int routeMoney, out int routeRep)
    {
        // Losses are subtracted unscaled after the earnings are extrapolated: earning 100 and
        // losing 300 on a route of duration 480 gives 8000 - 300 = 7700. Reputation is the
        // achieved percentage of the route maximum times 80, so 50% on 12 stops gives 165 * 80 =
        // 13200.
        routeMoney = extrapolatMoneyPerTick(moneyEarn, routeDuration) - Mathf.RoundToInt(moneyLoss);
        routeRep = extrapolatValuePerTick(repPercentage * calcMaxRouteReputation(route), routeDuration);
    }

    private void saveLastTickData()
    {
        // A snapshot taken before resetTick clears the live data. It runs before this tick's
        // reputation is added, so lastUnlocks reflects the level before the gain.
        _companyData.lastUnlocks = getTotalUnlocksOfLevel(Mathf.FloorToInt(_companyData.reputationLevel));
        _companyData.lastTickData = new TickData(_tickData);
        if (Registry.Session.activeRoute != null)
        {
            _companyData.lastDrivenRoute = new List<int>(Registry.Session.activeRoute.getRawRoute());
        }
    }

    /// <summary>
    /// Sums the configured unlock entries for levels 1 through level; each level beyond the
    /// configured list adds two driver applications. With 20 entries, level 25 adds 2 * (25 - 19) =
    /// 12 applications, and levels up to 19 add none.
    /// </summary>
    public ConfigData.UnlockData getTotalUnlocksOfLevel(int level)
    {
        ConfigData.UnlockData unlocks = new ConfigData.UnlockData();
        for (int i = 0; i < level && i < Config.data.unlocksPerLevel.Count; ++i)
        {
            unlocks.add(Config.data.unlocksPerLevel[i]);
        }
        unlocks.newDriverApplications += Mathf.Max(0, 2 * (level - (Config.data.unlocksPerLevel.Count - 1)));
        return unlocks;
    }

    /// <summary>
    /// The order matters. The snapshot is taken first, then income is booked through manualTick,
    /// which increments ticksPassed. Drivers progress next, the lifetime totals are added from the
    /// snapshot, and only then is the live data reset.
    /// </summary>
    public void tick()
    {
        if (!isTickDataAvailable())
        {
            return;
        }

        saveLastTickData();
        
        int routeMoney;
        int routeRep;
        extrapolateTickData(_tickData.routeID, _tickData.moneyEarn, _tickData.moneyLoss, _tickData.getReputationPercentage(), out routeMoney, out routeRep);

        manualTick(_tickData.routeID, routeMoney, routeRep);

        // Runs after completeTickWithCompanyData has stamped lastTimeDriven, so a route first
        // driven in this tick already counts as driven.
        improveActiveDriverEfficiencies();

        if (_companyData.lastTickData == null)
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_error_title, BUSLocaKeys.dlg_error_lastTickDataNull);
        }
        else
        {
            // Realistic-Numbers
            addDistanceDriven(Mathf.RoundToInt(_companyData.lastTickData.distanceDriven));
            addBusStopStops(_companyData.lastTickData.busStopStops);
            addPassengersTransported(_companyData.lastTickData.passengersTransported);
            addSpeedingTickets(_companyData.lastTickData.speedingTickets);
            addScheduleDelays(_companyData.lastTickData.accumulatedScheduleDelays);
            addJumpedRedLights(_companyData.lastTickData.jumpedRedLights);
            addAccidents(_companyData.lastTickData.accidentsCount);
            addAccidentsCost(_companyData.lastTickData.accidentsCost);
            addHornUseCount(_companyData.lastTickData.hornUseCount);
            addConsumedCoffees(_companyData.lastTickData.coffeesConsumed);
        }

        resetTick();
        Messenger<GameObject>.InvokeAnonymously(MsgEvent.onOwnTickComplete, gameObject);
    }

    /// <summary>
    /// Books the drive of a job offer, which the tick data marks with a negative routeID; any
    /// non-negative ID is refused with an error. The payout is extrapolated from the given runtime
    /// route instead of a stored RouteInfo.
    /// </summary>
    public void tickOtherJobOfferFinishedFromTickData(BusRouteRuntime route)
    {
        if (!isTickDataAvailable())
        {
            return;
        }

        if (_tickData.routeID >= 0)
        {
            Debug.LogError("Seems like the current tickdata is not from driving a job offer! Something went wrong!");
            return;
        }

        saveLastTickData();

        int routeMoney;
        int routeRep;
        float routeDuration;
        calculateFinishData(route, out routeMoney, out routeRep, out routeDuration);

        tickOtherJobOfferFinished(routeMoney, routeRep);
    }

    private void tickOtherJobOfferFinished(int routeMoney, int routeRep)
    {
        // Note that we intentionally no longer take UI boosts into account.
        // This might change at some point, but since we no longer back up the online UI boosts anyway it'd get hard.
        long totalEarnedMoney = routeMoney;
        long totalEarnedReputation = routeRep;

        completeTickWithCompanyData(totalEarnedMoney, totalEarnedReputation);
    }

    /// <summary>
    /// Records a job-offer result on an existing company route and pays out only positive money.
    /// Passing the route's own bestReputation leaves the reputation record unchanged, and
    /// byJobOffer credits a new money record to no player.
    /// </summary>
    public void jobOfferFinished(Company.CompanyData.RouteInfo route, int routeMoney)
    {
        if (route != null)
        {
            updateRouteBestResult(route.ID, routeMoney, route.bestReputation, true);
        }


        if (routeMoney > 0)
        {
            addCompanyMoney(routeMoney);
        }
    }

    /// <summary>
    /// Only an existing route gets its best result updated and its extrapolated income added.
    /// Without one, the company tick still runs with zero route income.
    /// </summary>
    private void manualTick(int routeID, int routeMoney, int routeRep)
    {
        long totalEarnedMoney = 0;
        long totalEarnedReputation = 0;

        var route = _companyData.busRoutes.Find(x => x.ID == routeID);

        if (route != null)
        {
            updateRouteBestResult(routeID, routeMoney, routeRep, false);

            totalEarnedMoney += routeMoney;
            totalEarnedReputation += routeRep;
        }

        completeTickWithCompanyData(totalEarnedMoney, totalEarnedReputation);
    }

    //also used by UI to calc live-earnings
    public void getRouteTickEarnings(CompanyData.RouteInfo r, out long money, out long rep)
    {
        money = 0;
        rep = 0;

        foreach (var driverID in r.assignedDrivers)
        {
            var driver = getDriverInfo(driverID);

            if (driver == null)
            {
                continue;
            }

            money += Mathf.RoundToInt(driver.efficiency * Mathf.Max(r.bestMoney, 0));
            rep += Mathf.RoundToInt(driver.efficiency * r.bestReputation);
        }
    }

    /// <summary>
    /// Totals the company's tick and rebuilds the last-tick event lists in this order: ad earnings
    /// per bus, driver salaries as one entry, maintenance as one entry, income per qualifying
    /// route, then debt interest. Money and reputation are applied once at the end, and ticksPassed
    /// is incremented last, after the routes were stamped with its old value.
    /// </summary>
    private void completeTickWithCompanyData(long moneyTotal, long repTotal)
    {
        //company money events are ticked once per hour
        _companyData.lastCompanyMoneyEvents.Clear();
        _companyData.lastCompanyReputationEvents.Clear();

        //yearly bonus earnings from owned busses
        foreach (var bus in _companyData.ownedBusses)
        {
            long earning = bus.customization.getEarningFromAds();
            moneyTotal += earning;
            if (earning != 0)
            {
                _companyData.lastCompanyMoneyEvents.Add(new CompanyData.CompanyMoneyRepEvent(BUSLocaKeys.ui_earningsFromBusAds, ": " + bus.name, earning));
            }
        }

        //driver salaries
        long tempExpense = 0;
        foreach (var d in _companyData.hiredDrivers)
        {
            var driver = getDriverInfo(d);

            if (driver == null)
            {
                continue;
            }

            // Negative configured salaries are clamped to 0, so salaries never add money.
            int expense = Mathf.Max(driver.costPerTick, 0);
            moneyTotal -= expense;
            tempExpense += -expense;
        }

        if (tempExpense != 0)
        {
            _companyData.lastCompanyMoneyEvents.Add(new CompanyData.CompanyMoneyRepEvent(BUSLocaKeys.ui_driverSalaries, string.Empty, tempExpense));
        }

        //bus maintenance cost
        tempExpense = 0;
        foreach (var bus in _companyData.ownedBusses)
        {
            int expense = Mathf.Max(bus.costPerTick, 0);
            moneyTotal -= expense;
            tempExpense += -expense;
        }

        if (tempExpense != 0)
        {
            _companyData.lastCompanyMoneyEvents.Add(new CompanyData.CompanyMoneyRepEvent(BUSLocaKeys.ui_busMaintainenceCost, string.Empty, tempExpense));
        }

        //daytime-scaled route income from all routes that were driven at least once
        foreach (var r in _companyData.busRoutes)
        {
            if (r == null)
            {
                continue;
            }

            // A route pays only if it was driven before and has drivers, or if it is the route the
            // session just completed. In the second case a route without drivers is still stamped
            // as driven but earns nothing here.
            if ((!r.wasDrivenOnce() || r.assignedDrivers == null || r.assignedDrivers.Count == 0) && 
                (!Registry.Session.routeCompleted || Registry.Session.activeRoute == null || r.ID != Registry.Session.activeRoute.getID()))
            {
                //route was not driven by online player
                continue;
            }

            // Stamped with the tick index before increaseTickCount, which is the value
            // isActiveRoute compares against after the tick.
            r.lastTimeDriven = _companyData.ticksPassed;

            long moneyAdd;
            long repAdd;
            getRouteTickEarnings(r, out moneyAdd, out repAdd);
            moneyTotal += moneyAdd;
            repTotal += repAdd;

            if (moneyAdd != 0)
            {
                _companyData.lastCompanyMoneyEvents.Add(new CompanyData.CompanyMoneyRepEvent(BUSLocaKeys.ui_routeIncome, ": " + r.name, moneyAdd));
            }

            if (repAdd != 0)
            {
                _companyData.lastCompanyReputationEvents.Add(new CompanyData.CompanyMoneyRepEvent(BUSLocaKeys.ui_routeIncome, ": " + r.name, repAdd));
            }
        }

        //debt interests wait until the day recap is shown, since they're no longer counted as driving stats (actually, we could pray that they don't matter at all...)
        long moneyInterests = calcDeptInterests(_companyData.money);
        // The interest is based on the balance before this tick's total is added.
        moneyTotal -= moneyInterests;

        //company money interests
        if (moneyInterests != 0)
        {
            // Stored negated so that the event shows as a loss.
            _companyData.lastCompanyMoneyEvents.Add(new CompanyData.CompanyMoneyRepEvent(BUSLocaKeys.ui_deptInterests, string.Empty, -moneyInterests));
        }

        // Reputation is added after money. addCompanyReputation refreshes the level and the
        // unlocks, which can generate new driver applications.
        addCompanyMoney(moneyTotal);
        addCompanyReputation(repTotal);

        increaseTickCount();
    }

    /// <summary>
    /// With a negative balance, returns one fifteenth of the debt, truncated by integer division: a
    /// balance of -30000 gives 2000 and -20 gives 1. Non-negative balances give 0.
    /// </summary>
    public long calcDeptInterests(long money)
    {
        if (money < 0)
        {
            //why do we have an interest but also a bankruptcy limit...that blocked busmods and stuff, but how it it even required?
            //probably to make it more clear that you're now in the "cost" phase instead of "saving" phase.
            //Because that cost phase is plain annoying and not needed, i'll make it a fixed exponential growth.
            return -_companyData.money / 15;
        }

        return 0;
    }

    /// <summary>
    /// Clears the live tick in place, keeping the same object and its driverName; the copy in
    /// lastTickData is a separate object.
    /// </summary>
    public void resetTick()
    {
        if (_tickData == null)
        {
            return;
        }

        _tickData.routeID = -1;

        _tickData.moneyLoss = _tickData.moneyEarn = 0;
        _tickData.moneyEvents.Clear();
        _tickData.repEvents.Clear();

        _tickData.reputationGain = 0;
        _tickData.bonusReputation = 0;
        _tickData.maxReputationGain = 0;

        _tickData.distanceDriven = 0;
        _tickData.passengersTransported = 0;

        _tickData.accidentsCost = 0;
        _tickData.accidentsCount = 0;
        _tickData.accumulatedScheduleDelays = 0;
        _tickData.busStopStops = 0;
        _tickData.coffeesConsumed = 0;
        _tickData.distanceDriven = 0;
        _tickData.speedingTickets = 0;
        _tickData.jumpedRedLights = 0;
        _tickData.hornUseCount = 0;
        _tickData.coffeesConsumed = 0;
    }

    /// <summary>
    /// Requires _tickData to exist, which loadAndSetupCompany ensures.
    /// </summary>
    public void startNewTick(int routeID, string driverName)
    {
        resetTick();

        _tickData.routeID = routeID;
        _tickData.driverName = driverName;
    }

    /// <summary>
    /// Derives all unlock counts from the floored level and catches up on driver applications and
    /// garages granted but not yet created. Both loops only add, so once the counts match, further
    /// calls add nothing.
    /// </summary>
    private void updateUnlocks()
    {
        ConfigData.UnlockData unlocks = getTotalUnlocksOfLevel(Mathf.FloorToInt(_companyData.reputationLevel));

        _companyData.unlockedBusColors = _companyData.unlockedDecalColors = unlocks.newColorUnlocks;
        _companyData.unlockedAndModdedDecalTextures = unlocks.newDecalUnlocks;
        _companyData.unlockedAdTextures = unlocks.newAdUnlocks;
        _companyData.unlockedBusModels = unlocks.newBusUnlocks;

        //make up for lost driver applications
        for (int i = _companyData.receivedDriverApplications; i < unlocks.newDriverApplications; ++i)
        {
            // generateNewDriver also increments receivedDriverApplications, but the loop started
            // from its old value, so exactly the missing number of drivers is generated.
            generateNewDriver();
        }

        //unlock garages
        for (int i = _companyData.unlockedGarages.Count; i < unlocks.newCompanyGarages; ++i)
        {
            // Garage IDs start at 1 for the first unlocked garage, so enum value 0 is never added
            // here, and unlocks beyond the enum's values are skipped. Example: with no garages and
            // 2 granted, IDs 1 and 2 are added.
            if (i + 1 > 0 && i + 1 < CompanyGarage.ID.GetNames(typeof(CompanyGarage.ID)).Length)
            {
                _companyData.unlockedGarages.Add((CompanyGarage.ID)(i + 1));
            }
        }
    }

    public void unlockDistrictUpTo(District district)
    {
        // District values are zero-based, so unlocking a district needs a count of its value plus
        // one; counts at or below the current one are ignored.
        int count = (int)district + 1;
        if (count > _companyData.unlockedDistricts)
        {
            StartCoroutine(unlockDistrictUpToCo(count));
        }
    }

    private IEnumerator unlockDistrictUpToCo(int count)
    {
        yield return StartCoroutine(performSyncedOperation(() =>
        {
            _companyData.unlockedDistricts = count;
        }));
    }
    
    /// <summary>
    /// Accepts negative amounts for expenses; nothing here checks the result against the debt
    /// limit.
    /// </summary>
    public void addCompanyMoney(long money) //also delegates the money to all UIComponents that need it
    {
        _companyData.money += money;

        if (_onMoneyChangeCallback != null)
        {
            _onMoneyChangeCallback.Execute(_companyData.money, money);
        }
    }

    /// <summary>
    /// These lifetime totals are fed by tick() from the lastTickData snapshot.
    /// </summary>
    private void addDistanceDriven(int metersDriven)
    {
        _companyData.totalDistanceDriven += metersDriven;
    }

    private void addBusStopStops(int stops)
    {
        _companyData.totalBusStopStops += stops;
    }

    private void addPassengersTransported(int passCount)
    {
        _companyData.totalPassengersTransported += passCount;
    }

    private void addSpeedingTickets(int tickets)
    {
        _companyData.totalSpeedingTickets += tickets;
    }

    private void addScheduleDelays(float delays)
    {
        _companyData.totalAccumulatedDelays += delays;
    }

    private void addJumpedRedLights(int jumps)
    {
        _companyData.totalJumpedRedLights += jumps;
    }

    private void addAccidents(int acc)
    {
        _companyData.totalAccidentsCount += acc;
    }

    private void addAccidentsCost(float cost)
    {
        _companyData.totalAccidentsCosts += cost;
    }

    private void addHornUseCount(int uses)
    {
        _companyData.totalHornUseCount += uses;
    }

    private void addConsumedCoffees(int coffees)
    {
        _companyData.totalCoffeesConsumed += coffees;
    }

    /// <summary>
    /// Recomputes the level from the new total and applies its unlocks immediately.
    /// </summary>
    public void addCompanyReputation(long rep)
    {
        _companyData.reputation += rep;
        _companyData.reputationLevel = calcReputationLevel(_companyData.reputation);
        updateUnlocks();
    }

    /// <summary>
    /// Keeps the highest money and reputation seen for a route. On a route with no results yet, the
    /// first money value is taken even if it is negative; later values replace it only when larger.
    /// Reputation records are always credited to the local player, while money records from job
    /// offers are credited to no player (ulong.MaxValue).
    /// </summary>
    private void updateRouteBestResult(int routeID, int money, int rep, bool byJobOffer)
    {
        var route = _companyData.busRoutes.Find(x => x.ID == routeID);

        if (route == null)
        {
            return;
        }

        // A route with no result yet takes the first money value as its record and credits the
        // local player, or no player for a job offer.
        if (route.bestReputation < 0 && route.bestMoney == -1 && route.bestMoneyBy == ulong.MaxValue)
        {
            route.bestMoney = money;
            route.bestMoneyBy = byJobOffer ? ulong.MaxValue : GARRETRASingleton<SteamManager>.inst.getSteamID();
        }

        if (money > route.bestMoney)
        {
            route.bestMoney = Mathf.Max(route.bestMoney, money);

            if (byJobOffer)
            {
                route.bestMoneyBy = ulong.MaxValue;
            }
            else
            {
                route.bestMoneyBy = GARRETRASingleton<SteamManager>.inst.getSteamID();
            }
        }

        if (rep > route.bestReputation)
        {
            route.bestReputation = Mathf.Max(route.bestReputation, rep);
            route.bestReputationBy = GARRETRASingleton<SteamManager>.inst.getSteamID();
        }
    }

    //---update driven routes
    private void increaseTickCount()
    {
        _companyData.ticksPassed++;
    }

    //tick reputation feedback events are collected and then shown in the diary at the end of each day
    public void addTickReputation(int rep, int maxPossibleRep, TickData.Event cause)
    {
        // Negative reputation and events without a positive maximum are dropped. Up to the maximum
        // counts as normal gain and the rest as bonus: rep 12 with maximum 10 adds 10 gain, 2
        // bonus and 10 to the maximum.
        if (rep < 0 || maxPossibleRep <= 0)
        {
            return;
        }

        _tickData.reputationGain += Mathf.Clamp(rep, 0, maxPossibleRep);
        _tickData.bonusReputation += rep <= maxPossibleRep ? 0 : rep - maxPossibleRep;
        _tickData.maxReputationGain += maxPossibleRep;
        _tickData.repEvents.Add(new Triple<int, int, TickData.Event>(rep, maxPossibleRep, cause));

        Messenger<GameObject>.Invoke(MsgEvent.onReputationGain, gameObject, gameObject);
    }

    /// <summary>
    /// Only positive amounts are recorded; zero and negative amounts return without an event.
    /// </summary>
    public void earnTickMoney(float money, TickData.Event cause)
    {
        if (money <= 0)
        {
            return;
        }

        _tickData.moneyEarn += money;
        _tickData.moneyEvents.Add(new Pair<float, TickData.Event>(money, cause)); //debt interests are added at the end of every day.

        Messenger<GameObject>.Invoke(MsgEvent.onMoneyEarn, gameObject, gameObject);
    }

    /// <summary>
    /// Takes the cost as a positive number, adds it to moneyLoss and stores it negated in
    /// moneyEvents.
    /// </summary>
    public void looseTickMoney(float cost, TickData.Event cause)
    {
        if (cost <= 0)
        {
            return;
        }

        _tickData.moneyLoss += cost;
        _tickData.moneyEvents.Add(new Pair<float, TickData.Event>(-cost, cause));

        Messenger<GameObject>.Invoke(MsgEvent.onMoneyLoose, gameObject, gameObject);
    }

    /// <summary>
    /// Splits a signed ticket amount; zero goes to the loss branch, which ignores it.
    /// </summary>
    public void addTickMoneyFromTicket(float amount)
    {
        if (amount > 0f) earnTickMoney(amount, TickData.Event.Ticket);
        else looseTickMoney(-amount, TickData.Event.Ticket);
    }

    /// <summary>
    /// Runs as a synced operation and returns the coroutine so callers can wait for it. Once more
    /// than maxBlackboardLines exist, the oldest lines are dropped.
    /// </summary>
    public Coroutine postToBlackboard(string message)
    {
        return StartCoroutine(performSyncedOperationCo(() =>
        {
            _companyData.blackboardLines.Add(new CompanyData.BlackboardLine { steamID = GARRETRASingleton<SteamManager>.inst.getSteamID(), message = message });
            if (_companyData.blackboardLines.Count > maxBlackboardLines)
            {
                _companyData.blackboardLines.RemoveRange(0, _companyData.blackboardLines.Count - maxBlackboardLines);
            }
        }));
    }

    /// <summary>
    /// A fire-and-forget synced operation, so each call also ends in a save. Beyond
    /// maxChangelogLines the oldest entries are dropped.
    /// </summary>
    public void addChangelogLine(CompanyChangelog.Entry entry)
    {
        StartCoroutine(performSyncedOperationCo(() =>
        {
            _companyData.changelogLines.Add(entry);
            if (_companyData.changelogLines.Count > maxChangelogLines)
            {
                _companyData.changelogLines.RemoveRange(0, _companyData.changelogLines.Count - maxChangelogLines);
            }
        }));
    }

    /// <summary>
    /// Acts only for shared companies. It checks the room connection up to 51 times, 0.1 seconds
    /// apart, then lets NetworkManager lock and refresh. If the connection does not return, it
    /// gives up, and the caller's operation still runs on the local data.
    /// </summary>
    private IEnumerator lockAndUpdateCompanyWithServerData()
    {
        if (!getCompanyData().isShared)
        {
            yield break;
        }

        int loopCount = 0;
        while (!GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).isConnectedToPhotonRoom())
        {
            if (loopCount++ > 50)
            {
                Debug.LogWarning("lockAndUpdateCompanyWithServerData failed because the company was not back online within 5 seconds.");
                yield break;
            }
            yield return WaitForSecondsRT(0.1f);
        }

        if (loopCount > 0)
        {
            Debug.LogWarning(string.Format("lockAndUpdateCompanyWithServerData had to wait for {0} seconds until the company was back online.", loopCount * 0.1f));
        }

        yield return StartCoroutine(GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).lockAndUpdateCompanyWithServerData());
    }

    public IEnumerator performSyncedOperation(System.Action operation)
    {
        yield return StartCoroutine(performSyncedOperationCo(operation));
    }

    /// <summary>
    /// Runs the operation against fresh server data and repeats while the user chooses Retry after
    /// a failure; any other choice loads the main menu and ends the loop. The finally block clears
    /// the busy flag and the queue and always saves, so every synced operation ends in a save, even
    /// offline.
    /// </summary>
    private IEnumerator performSyncedOperationCo(System.Action operation)
    {
        _performingSyncedOperation = true;
        bool refreshAndRepeap = false;
        bool waitingForDialogue = false;

        try
        {
            do
            {
                refreshAndRepeap = false;
                // The lock and refresh run again on each attempt, so a retry works on the latest
                // data.
                yield return StartCoroutine(lockAndUpdateCompanyWithServerData());

                Exception operationException = null;
                try
                {
                    // The exception is caught in this inner try because C# forbids yield inside a
                    // try block that has a catch clause, and the dialogue handling below must
                    // yield.
                    operation();
                }
                catch (Exception e)
                {
                    operationException = e;
                }

                if (operationException != null)
                {
                    waitingForDialogue = true;

                    GARRETRASingleton<DialogueManager>.inst.openConnectionIssueDialogue(
                        (res) =>
                        {
                            if (res == ConnectionIssueDialogue.DialogueResult.Retry)
                            {
                                refreshAndRepeap = true;
                            }
                            else
                            {
                                refreshAndRepeap = false;
                                GARRETRASingleton<LevelSwitcher>.inst.loadMainMenu();
                            }

                            waitingForDialogue = false;
                        },
                        BUSLocaKeys.dlg_syncIssue_title,
                        BUSLocaKeys.dlg_syncIssue_content);

                    // Polls each frame until the dialogue callback clears the flag.
                    while (waitingForDialogue)
                    {
                        yield return null;
                    }

                    Debug.LogWarning(operationException.ToString());
                }

            } while (refreshAndRepeap);
        }
        finally
        {
            _performingSyncedOperation = false;
            _queuedSyncedOperation.Clear();

            GARRETRAFriendSingleton<Company>.inst.save(); //save after a synced operation
        }
    }

    /// <summary>
    /// Pulls the room's company data only when the company is shared and connected.
    /// </summary>
    public void updateCompanyWithServerData()
    {
        if (isSharedAndOnline())
        {
            GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).setCompanyDataFromRoom();
        }
    }

    //---------------UI-ACCESS----------------
    //routes, drivers, busses, ...

    //news + changelog
    public List<Pair<string, string>> getCompanyMessagesWithSteamNames()
    {
        // Each blackboard line becomes a pair of the poster's name and the message, in posting
        // order.
        return
            //i love this ...
            _companyData.blackboardLines.ConvertAll<Pair<string, string>>(x => new Pair<string, string>(getSteamNameFromID(x.steamID), x.message));
    }

    //---------------- SAVING --------------
    public void setSharedState(bool sharedState) //only sets shared = true at the moment
    {
        // Acts only on a change. Turning sharing on registers the join callback before creating
        // the room, named after the company plus an underscore and a new GUID. Turning it off only
        // clears the flag.
        if (_companyData.isShared != sharedState)
        {
            _companyData.isShared = sharedState;
            if (_companyData.isShared)
            {
                GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).registerJoinedRoomCallback(onJoinedRoomAfterSetShared);
                //explicitely calling createOrJoin with new ID, so use the name as a base but suffix an ID, just to make it unique. The GUID is slightly overkill, but hey, looks cool, right? :>
                GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).createOrJoinRoom(_companyData.name + "_" + System.Guid.NewGuid(), 0);
            }
        }
    }

    private void onJoinedRoomAfterSetShared(string roomName)
    {
        GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).unregisterJoinedRoomCallback(onJoinedRoomAfterSetShared);

        if (roomName == string.Empty || !roomName.StartsWith(_companyData.name)) //ensure that the prefix is the company name, otherwise we try to load stuff from a different save, which would cause a host-migration to another company
        {
            _companyData.isShared = false;
            Debug.LogError("Something went wrong while setting the company shared! Reverting to offline company.");
        }

        GARRETRASingleton<GameSessionManager>.inst.getCompanyManagementController().startConnectionCheckRoutine();
        StartCoroutine(onJoinedRoomAfterSetSharedCo());
    }

    private IEnumerator onJoinedRoomAfterSetSharedCo()
    {
        //this empty phase basically wipes all RouteInfo.currentlyDriving and saves the online file immediately after setting it shared
        yield return StartCoroutine(performSyncedOperation(() =>
        {
            Debug.Log("Empty save, just to upload the previously local-only data");
        }));

        // Joining the shareholders and storing the connection data come after the upload, so both
        // use the room that was just joined.
        addMeToShareholders(checkForBan: true);

        //set FileIO data
        GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).setCompanyConnectionData(GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).getCurrentRoom().Name,
                                                GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).getCurrentActorNumberInRoom());
    }


    //---------------- DRIVERS ---------------

    public static int getTicksToNextLevelUp(float eff)
    {
        //formula is exponentail, use y = e^(a*x) and map [clampMin, clampMax] (x) to [minLevelupTicks, maxLevelupTicks] (y)
        //get a from y = 1 for x = max --> a = log(e^a) = log(y(e^a)) = log(y(clampMax)) -> this is a in y = e^(a*x)
        //we still need to map the other values so they are between 0 and 1, so min(x) = 0 and max(x) = 1.
        //otherwise the exponential function would not start at y = 1 when x = 0
        //-> map observed doMap value [clampMin, clampMax] to [0, 1] (using partial lerp function)
        int doMap = Mathf.RoundToInt(Mathf.Clamp01((Mathf.Exp(eff * 3.5f) - 1) / (Mathf.Exp(3.5f) - 1)) * Config.data.maxTickCountBetweenLevelUp);
        // Efficiency 0 maps to 0 and is raised to 1 tick. Efficiency 0.5 gives (e^1.75 - 1)/(e^3.5
        // - 1), about 0.148, which is about 15 ticks if the configured maximum were 100.
        // Efficiency 1 gives the full maximum.
        return Mathf.Max(doMap, 1);
    }

    /// <summary>
    /// Counts down level-up timers only for drivers on routes that were driven and have drivers,
    /// and drivers at -1 are skipped. driversLeveledUp is cleared first, so it lists only this
    /// tick's level-ups.
    /// </summary>
    private void improveActiveDriverEfficiencies()
    {
        _companyData.driversLeveledUp.Clear();
        foreach (var route in _companyData.busRoutes)
        {
            if (route == null)
            {
                continue;
            }

            if (!route.wasDrivenOnce() || route.assignedDrivers == null || route.assignedDrivers.Count == 0) //ensure that route was driven at least once
            {
                continue; //route was not driven by online player
            }

            foreach (var driverID in route.assignedDrivers)
            {
                var driver = getDriverInfo(driverID);

                if (driver.ticksToNextLevelUp < 0)
                {
                    continue;
                }

                // The timer is decremented first, so a timer of 1 levels up in this tick.
                if (--driver.ticksToNextLevelUp <= 0)
                {
                    driverLevelUp(driver);
                    _companyData.driversLeveledUp.Add(driver.ID);
                }
            }
        }
    }

    /// <summary>
    /// Adds one efficiency step within the configured bounds. It then restarts the timer from the
    /// new efficiency, which means a longer wait for better drivers, or stops it at the maximum
    /// skill, and moves the salary towards the new level.
    /// </summary>
    private void driverLevelUp(CompanyData.DriverInfo driver)
    {
        driver.efficiency = clampDriverEfficiency(driver.efficiency + BUSHelper.getEfficiencyLevelUp());
        if (BUSHelper.isMaxSkillLevel(driver.efficiency)) //no further levelups needed once the driver is top max, since clamp will hold reaching that driver's limit
        {
            driver.ticksToNextLevelUp = -1;
        }
        else
        {
            driver.ticksToNextLevelUp = getTicksToNextLevelUp(driver.efficiency);
        }

        driver.costPerTick = calcDriverSalary(driver.efficiency, driver.costPerTick);
    }

    /// <summary>
    /// One above the highest ID in the pool, starting at 0. An ID removed from the pool comes back
    /// if it was the highest.
    /// </summary>
    private int getFreeDriverID()
    {
        int maxID = -1;
        foreach (var driver in _companyData.driverPool)
        {
            maxID = Mathf.Max(driver.ID, maxID);
        }
        return maxID + 1;
    }

    /// <summary>
    /// A first name or surname is skipped when any excluded name contains it as a substring, so an
    /// excluded name containing a shorter first name also rules out that shorter one.
    /// </summary>
    private string createRandomName(bool male, List<string> excludedSet)
    {
        var firstNames = male ? _maleNames : _femaleNames;

        string ret = string.Empty;
        using (var availOptFirstNames = GARRETRA.TempList<int>.acquire())
        using (var availOptLastNames = GARRETRA.TempList<int>.acquire())
        {
            for (int i = 0; i < firstNames.Count; ++i)
            {
                if (!excludedSet.Contains(x => x.Contains(firstNames[i])))
                {
                    availOptFirstNames.Add(i);
                }
            }

            for (int i = 0; i < _surNames.Count; ++i)
            {
                if (!excludedSet.Contains(x => x.Contains(_surNames[i])))
                {
                    availOptLastNames.Add(i);
                }
            }

            ret = firstNames[availOptFirstNames[Random.Range(0, availOptFirstNames.Count)]];
            ret += " ";
            ret += _surNames[availOptLastNames[Random.Range(0, availOptLastNames.Count)]];
        }
        return ret;
    }

    /// <summary>
    /// Portrait indices come from the configured sprite list for the gender, minus the indices
    /// passed in.
    /// </summary>
    private int getRandomPortrait(bool male, HashSet<int> excludedSet)
    {
        var portraits = male ? Config.data.npcDriverSpritesMale : Config.data.npcDriverSpritesFemale;

        int ret;
        using (var availOpt = GARRETRA.TempList<int>.acquire())
        {
            for (int i = 0; i < portraits.Count; ++i)
            {
                if (!excludedSet.Contains(i))
                {
                    availOpt.Add(i);
                }
            }

            ret = availOpt[Random.Range(0, availOpt.Count)];
        }
        return ret;
    }

    /// <summary>
    /// Fills shortCVKeys with three keys: one education, one experience and one other entry. Each
    /// is chosen among keys built as prefix plus an index below the localization count for that
    /// prefix, leaving out keys used by recent drivers. excludedByPort gathers the education keys,
    /// excludedByOther the experience keys and excludedByPersonal the other keys.
    /// </summary>
    private void createRandomCV(List<string> shortCVKeys, HashSet<string> excludedCVs)
    {
        shortCVKeys.Clear();

        System.Action<string, List<string>, HashSet<string>> insertKeysWithPrefix = (prefix, outList, excludes) =>
        {
            int keyCount = BUSHelper.getLocaKeyCountByPrefix(prefix);
            for (int i = 0; i < keyCount; ++i)
            {
                string keyInQuestion = prefix + i;
                if (!excludes.Contains(keyInQuestion))
                {
                    outList.Add(keyInQuestion);
                }
            }
        };

        using (var excludedByPort = GARRETRA.TempList<string>.acquire())
        using (var excludedByOther = GARRETRA.TempList<string>.acquire())
        using (var excludedByPersonal = GARRETRA.TempList<string>.acquire())
        {
            insertKeysWithPrefix("ui_driverCV_education_", excludedByPort, excludedCVs);
            insertKeysWithPrefix("ui_driverCV_experience_", excludedByOther, excludedCVs);
            insertKeysWithPrefix("ui_driverCV_other_", excludedByPersonal, excludedCVs);

            shortCVKeys.Add(excludedByPort[Random.Range(0, excludedByPort.Count)]);
            shortCVKeys.Add(excludedByOther[Random.Range(0, excludedByOther.Count)]);
            shortCVKeys.Add(excludedByPersonal[Random.Range(0, excludedByPersonal.Count)]);
        }
    }

    private float getNewDriverEfficiency()
    {
        // Starting efficiency rises with the reputation level. At level 0 it is the configured
        // minimum, from level 30 on it is 80% of the configured maximum, and level 15 sits halfway
        // between them. A random factor of 0.9 to 1.1 and clamping to the configured range follow.
        float randomSkillBase = Mathf.Lerp(Config.data.minMaxNPCDriverEfficiency.x, Config.data.minMaxNPCDriverEfficiency.y * 0.8f,
                                                          Mathf.Clamp01(_companyData.reputationLevel / 30f));
        randomSkillBase *= Random.Range(0.9f, 1.1f);
        return clampDriverEfficiency(randomSkillBase);
    }

    private float clampDriverEfficiency(float eff)
    {
        return Mathf.Clamp(eff, Config.data.minMaxNPCDriverEfficiency.x, Config.data.minMaxNPCDriverEfficiency.y);
    }

    /// <summary>
    /// Maps efficiency into 0..1 within the configured range, jitters it by up to 10% and
    /// interpolates the configured salary range; Mathf.Lerp clamps, so the jitter cannot leave that
    /// range. Results are rounded to tens. With a positive previous salary the result moves 80% of
    /// the way to the new value: previous 1000 and new 1500 give 1400.
    /// </summary>
    private int calcDriverSalary(float efficiency, int prevSalary = -1)
    {
        float mapped = Mathf.Clamp01((efficiency - Config.data.minMaxNPCDriverEfficiency.x) /
                       (Config.data.minMaxNPCDriverEfficiency.y - Config.data.minMaxNPCDriverEfficiency.x));
        int newSalary = Mathf.RoundToInt(Mathf.Lerp(Config.data.minMaxNPCDriverTickSalary.x,
                    Config.data.minMaxNPCDriverTickSalary.y, mapped * Random.Range(0.9f, 1.1f)) * 0.1f) * 10;

        if (prevSalary <= 0)
        {
            return newSalary; //init
        }

        return Mathf.RoundToInt((prevSalary + (newSalary - prevSalary) * 0.8f) * 0.1f) * 10; //20% raise from prev levelup and 80% new random one
    }

    /// <summary>
    /// Creates a driver application and adds it to the pool and to the available list, with a name,
    /// CV keys and portrait that avoid those of recent drivers of the same gender. Substitutes for
    /// fired drivers leave receivedDriverApplications unchanged, so updateUnlocks does not count
    /// them as granted applications.
    /// </summary>
    public int generateNewDriver(bool fireSubstitute = false) //returns new driver id
    {
        CompanyData.DriverInfo driverInfo = new CompanyData.DriverInfo();
        driverInfo.ID = getFreeDriverID();
        //generate gender
        driverInfo.male = (Random.value < 0.5f);

        //generate efficiency
        driverInfo.efficiency = getNewDriverEfficiency();
        driverInfo.costPerTick = calcDriverSalary(driverInfo.efficiency);

        //generate name (was very likely to generate double names in a short time frame)
        using (var nameExcludes = GARRETRA.TempList<string>.acquire())
        using (var cvExcludes = GARRETRA.TempHashSet<string>.acquire())
        using (var portExcluds = GARRETRA.TempHashSet<int>.acquire())
        {
            //check out up to 5 last generated
            driverInfo.generationTick = _companyData.ticksPassed;
            // Looks back over at most the 8 newest pool entries and stops once six names are
            // collected. Entries of the other gender are skipped but still use up one of the 8
            // steps.
            for (int i = 0; i < 8 && nameExcludes.Count <= 5; ++i)
            {
                int idx = _companyData.driverPool.Count - 1 - i;
                if (idx < 0)
                {
                    break;
                }

                if (_companyData.driverPool[idx].male != driverInfo.male)
                {
                    continue; //don't include in exclusion list if other gender, since it has no changes are no collission in first or last name
                }

                // At most three portrait indices are excluded.
                if (portExcluds.Count < 3)
                {
                    portExcluds.Add(_companyData.driverPool[idx].portraitIndex);
                }

                nameExcludes.Add(_companyData.driverPool[idx].name);
                foreach (var key in _companyData.driverPool[idx].shortCVKeys)
                {
                    cvExcludes.Add(key);
                }
            }

            driverInfo.name = createRandomName(driverInfo.male, nameExcludes);
            createRandomCV(driverInfo.shortCVKeys, cvExcludes);
            driverInfo.portraitIndex = getRandomPortrait(driverInfo.male, portExcluds);
        }

        driverInfo.ticksToNextLevelUp = getTicksToNextLevelUp(driverInfo.efficiency);

        //also include to general driver pool
        _companyData.driverPool.Add(driverInfo);
        _companyData.availableDrivers.Add(driverInfo.ID);

        if (!fireSubstitute)
        {
            _companyData.receivedDriverApplications++;
        }

        return driverInfo.ID;
    }

    /// <summary>
    /// Returns false unless the ID is available, exists in the pool and is not already hired. On
    /// success it moves the ID from available to hired and restarts the level-up countdown from the
    /// current efficiency.
    /// </summary>
    public bool hireDriver(int driverID)
    {
        //has to be available
        if (!_companyData.availableDrivers.Contains(driverID))
        {
            return false;
        }

        //driver has to exist
        if (!_companyData.driverPool.Exists(x => x.ID == driverID))
        {
            return false;
        }

        if (!_companyData.hiredDrivers.Contains(driverID))
        {
            _companyData.availableDrivers.Remove(driverID);
            _companyData.hiredDrivers.Add(driverID);

            var hiredDriver = getDriverInfo(driverID);
            hiredDriver.ticksToNextLevelUp = getTicksToNextLevelUp(hiredDriver.efficiency); //just to make it random

            if (isSharedAndOnline())
            {
                addChangelogLine(new CompanyChangelog.HireDriver { driverID = driverID });
            }

            return true;
        }

        return false;
    }

    public void renameDriver(int driverID, string newName)
    {
        if (string.IsNullOrEmpty(newName))
        {
            return;
        }

        var di = getDriverInfo(driverID);

        if (di == null)
        {
            return;
        }

        // Newlines are removed so the name stays on one line; empty names were ignored above.
        di.name = newName.Replace("\n", string.Empty);
    }

    public IList<int> getHiredDrivers()
    {
        updateCompanyWithServerData();              // Note: This isn't done automatically (anymore), but it's needed to tell the "You need more drivers" message.
        return _companyData.hiredDrivers.AsReadOnly();
    }

    public CompanyData.DriverInfo getDriverInfo(int driverID)
    {
        return _companyData.driverPool.Find(x => x.ID == driverID);
    }

    /// <summary>
    /// Firing removes the driver from every route, from the hired list and from the pool, then
    /// creates a substitute application at once. Because the ID is freed before generateNewDriver
    /// runs, the substitute gets the same ID if the fired driver had the highest one.
    /// </summary>
    public bool fireDriver(int driverID)
    {
        if (!_companyData.hiredDrivers.Contains(driverID))
        {
            return false;
        }

        if (!_companyData.driverPool.Exists(x => x.ID == driverID))
        {
            return false;
        }

        //clear driver on all busroutes (if assigned)
        foreach (var r in _companyData.busRoutes)
        {
            if (r.assignedDrivers == null)
            {
                continue;
            }

            r.assignedDrivers.Remove(driverID);
        }

        _companyData.hiredDrivers.Remove(driverID);
        _companyData.driverPool.RemoveAll(x => x.ID == driverID);

        if (isSharedAndOnline())
        {
            addChangelogLine(new CompanyChangelog.FiredDriver());
        }

        //Directly replace every fired driver with a new one. Clients would be able to circumvent this.
        generateNewDriver(true);

        return true;
    }

    /// <summary>
    /// The checks run inside the synced operation against refreshed data. Adding respects the
    /// route's driver limit and first removes the driver from every route, so each driver ends up
    /// on one route at most.
    /// </summary>
    public IEnumerator updateDriverAssignment(int driverID, int routeID, bool add)
    {
        yield return StartCoroutine(performSyncedOperation(() =>
        {
            CompanyData.RouteInfo route = getBusRoute(routeID);
            if (route == null)
            {
                return;
            }

            if (!_companyData.hiredDrivers.Contains(driverID))
            {
                return;
            }

            if (add)
            {
                if (getMaxDriverCountForRoute(route) <= route.assignedDrivers.Count)
                {
                    return;
                }

                //remove driver from all other routes
                foreach (var r in _companyData.busRoutes)
                {
                    r.assignedDrivers.Remove(driverID);
                }

                route.assignedDrivers.Add(driverID);
            }
            else
            {
                route.assignedDrivers.Remove(driverID);
            }
        }));

        if (isSharedAndOnline())
        {
            CompanyChangelog.DriverAssignment logEntry;
            if (add)
            {
                logEntry = new CompanyChangelog.AssignedDriver();
            }
            else
            {
                logEntry = new CompanyChangelog.UnassignedDriver();
                
            }

            logEntry.driverID = driverID;
            logEntry.routeID = routeID;
            addChangelogLine(logEntry);
        }
    }

    /// <summary>
    /// False for an unknown route or one already at its driver limit.
    /// </summary>
    public bool canDriversBeAssignedToRoute(int routeID)
    {
        var route = getBusRoute(routeID);
        if (route == null)
        {
            return false;
        }

        //driver on route check
        return getMaxDriverCountForRoute(route) > route.assignedDrivers.Count;
    }

    public int getMaxDriverCountForRoute(int routeID)
    {
        var route = getBusRoute(routeID);
        return getMaxDriverCountForRoute(route);
    }
    /// <summary>
    /// Divides the route duration by the minimum interval times 60, floored and at least 1:
    /// duration 1800 with an interval of 10 gives 3, and duration 500 gives 1. A null route allows
    /// 0.
    /// </summary>
    public int getMaxDriverCountForRoute(Company.CompanyData.RouteInfo route)
    {
        if (route == null)
        {
            return 0;
        }

        return Mathf.Max(Mathf.FloorToInt(route.duration / (Config.data.minDriverRouteInterval * 60f)), 1);
    }


    //---------------- BUSSES -------------
    private int getFreeBusID()
    {
        int maxID = -1;
        foreach (var bus in _companyData.ownedBusses)
        {
            maxID = Mathf.Max(bus.ID, maxID);
        }

        return maxID + 1;
    }


    /// <summary>
    /// Checks only the model's buy price against the debt limit.
    /// </summary>
    public bool canBuyBus(string busModel)
    {
        var bm = Config.data.getBusModel(busModel);
        return canMakeExpense(bm.buyValue);
    }

    /// <summary>
    /// Without realistic bankruptcy every expense is allowed. Otherwise the balance after the
    /// expense must stay strictly above Config.data.maxCompanyDept. Balance 10000, expense 50000
    /// and a limit of -100000 leave -40000, which is allowed.
    /// </summary>
    public bool canMakeExpense(long expense)
    {
        return !_companyData.realisticBankruptcy || _companyData.money - expense > Config.data.maxCompanyDept;
    }

    /// <summary>
    /// Takes or refreshes the edit lock whenever canEdit allows it and stamps the current Steam
    /// time, so repeated calls while editing keep the lock alive.
    /// </summary>
    public bool lockBus(int ID)
    {
        var c = getBusInfo(ID);
        if (c != null && c.canEdit())
        {
            c.lockedBy = GARRETRASingleton<SteamManager>.inst.getSteamID();
            c.lockTimestamp = SteamManager.getCurrentSteamTime();
            Debug.Log(string.Format("Locking bus {0}, timestamp: {1}", ID, c.lockTimestamp));
            return true;
        }
        Debug.LogWarning("Cannot lock bus with ID " + ID + " because it was locked by someone else!");
        return false;
    }

    /// <summary>
    /// Releases the lock only when this user could also take it; a live lock held by someone else
    /// stays.
    /// </summary>
    public bool unlockBus(int ID)
    {
        var c = getBusInfo(ID);
        if (c != null && c.canEdit())
        {
            c.lockedBy = 0;
            return true;
        }

        Debug.LogWarning("Cannot unlock bus with ID " + ID + " because it was locked by someone else!");
        return false;
    }

    /// <summary>
    /// Unless the bus is free, refuses when the price would break the debt limit. The ID is the
    /// highest owned ID plus one, cost and name come from the configured model, and the bought tick
    /// feeds getBusSellValue.
    /// </summary>
    public void buyBus(string busModel, bool forFree = false)
    {
        if (!forFree && !canBuyBus(busModel))
        {
            return;
        }

        CompanyData.BusInfo bus = new CompanyData.BusInfo();
        bus.ID = getFreeBusID();
        bus.busModel = busModel;

        bus.boughtTickCount = _companyData.ticksPassed;
        var bm = Config.data.getBusModel(bus.busModel);
        bus.costPerTick = bm.costPerTick;

        bus.name = bm.modelName;
        //add value to company money
        if (!forFree)
        {
            addCompanyMoney(-bm.buyValue);
        }

        _companyData.ownedBusses.Add(bus);

        if (isSharedAndOnline())
        {
            addChangelogLine(new CompanyChangelog.BoughtBus { busID = bus.ID });
        }
    }

    /// <summary>
    /// Existence is checked before the synced operation and again inside it, since the refreshed
    /// data may lack the bus or show it locked by another editor. The money is credited before the
    /// removal because getBusSellValue needs the bus to exist.
    /// </summary>
    public IEnumerator sellBus(int busID)
    {
        if (getBusInfo(busID) == null)
        {
            yield break;
        }

        yield return StartCoroutine(performSyncedOperation(() =>
        {
            if (getBusInfo(busID) != null)
            {
                var c = getBusInfo(busID);
                if (c.canEdit())
                {
                    addCompanyMoney(getBusSellValue(busID));
                    _companyData.ownedBusses.RemoveAll(x => x.ID == busID);
                }
            }
        }));

        if (isSharedAndOnline())
        {
            addChangelogLine(new CompanyChangelog.SoldBus()); //bus does not exist anymore, so ID cannot be logged anymore
        }
    }

    public void renameBus(int busID, string newName)
    {
        if (string.IsNullOrEmpty(newName))
        {
            return;
        }

        var bus = getBusInfo(busID);

        if (bus == null)
        {
            return;
        }

        bus.name = newName.Replace("\n", string.Empty);
    }

    /// <summary>
    /// Returns -1 for an unknown bus. The value falls quadratically from 100% to 40% of the buy
    /// price over 104 ticks and is rounded to hundreds. With buy value 100000, 52 ticks give alpha
    /// 0.5 and factor 1 - 0.6 * 0.25 = 0.85, so 85000; from 104 ticks on it stays at 40000.
    /// </summary>
    public int getBusSellValue(int busID)
    {
        var b = getBusInfo(busID);
        if (b == null)
        {
            return -1;
        }

        var bm = Config.data.getBusModel(b.busModel);

        int ticksSinceBought = _companyData.ticksPassed - b.boughtTickCount;
        float alpha = Mathf.Clamp01(ticksSinceBought / (2f * 52f)); //age in years means selling value starts to go down.

        return Mathf.RoundToInt(Mathf.Lerp(1f, 0.4f, alpha * alpha) * bm.buyValue * 0.01f) * 100;
    }

    /// <summary>
    /// Deducts the cost without consulting canMakeExpense.
    /// </summary>
    public bool payForCustomization(long cost)
    {
        addCompanyMoney(-cost);
        return true;
    }


    //------------ROUTES---------------
    private int getFreeRouteID()
    {
        // Starting from 0 gives the first route ID 1, while busses and drivers start at 0.
        int maxID = 0;
        foreach (var r in _companyData.busRoutes)
        {
            maxID = Mathf.Max(r.ID, maxID);
        }
        return maxID + 1;
    }

    /// <summary>
    /// The new route gets a fresh ID and that ID as its default name. Its results start at the
    /// no-result markers that updateRouteBestResult checks for.
    /// </summary>
    public int createNewBusRoute()
    {
        CompanyData.RouteInfo newRoute = new CompanyData.RouteInfo();

        newRoute.assignedDrivers = new List<int>();

        newRoute.bestMoney = newRoute.bestReputation = -1;
        newRoute.bestMoneyBy = newRoute.bestReputationBy = ulong.MaxValue;
        newRoute.lastTimeDriven = -1;

        newRoute.length = 0f;
        newRoute.duration = 0f;

        newRoute.lockedBy = 0;

        newRoute.ID = getFreeRouteID();
        newRoute.name = newRoute.ID.ToString();

        _companyData.busRoutes.Add(newRoute);

        if (isSharedAndOnline())
        {
            addChangelogLine(new CompanyChangelog.CreatedRoute { routeID = newRoute.ID });
        }

        return newRoute.ID;
    }

    /// <summary>
    /// Refused while anyone is recently seen driving the route or another user holds a live edit
    /// lock.
    /// </summary>
    public bool deleteBusRoute(int routeID)
    {
        var route = getBusRoute(routeID);
        if (route == null || !route.canLock())
        {
            return false;
        }

        _companyData.busRoutes.RemoveAll(x => x.ID == routeID);

        if (isSharedAndOnline())
        {
            addChangelogLine(new CompanyChangelog.DeletedRoute());
        }

        return true;
    }

    public CompanyData.RouteInfo getBusRoute(int busRouteID)
    {
        return _companyData.busRoutes.Find(x => x.ID == busRouteID);
    }

    /// <summary>
    /// Returns the first route whose stops BUSHelper.areRoutesSame finds equal to the given list,
    /// or null.
    /// </summary>
    public CompanyData.RouteInfo findBusRoute(List<int> route)
    {
        foreach (var r in _companyData.busRoutes)
        {
            if (BUSHelper.areRoutesSame(route, r.route))
            {
                return r;
            }
        }

        return null; //no existing route found
    }

    public IList<CompanyData.RouteInfo> getAllBusRoutes()
    {
        return _companyData.busRoutes.AsReadOnly();
    }

    /// <summary>
    /// Succeeds only when canLock allows it; a lockerID of 0 means the local user.
    /// </summary>
    public bool lockBusRoute(int busRouteID, ulong lockerID = 0)
    {
        var route = getBusRoute(busRouteID);
        if (route == null || !route.canLock())
        {
            return false;
        }

        if (lockerID == 0)
        {
            lockerID = GARRETRASingleton<SteamManager>.inst.getSteamID();
        }

        route.lockedBy = lockerID;

        return true;
    }

    /// <summary>
    /// Both problems are only logged; the lock is cleared only when the local user holds it.
    /// </summary>
    public void unlockBusRoute(int busRouteID)
    {
        var route = getBusRoute(busRouteID);

        if (route == null)
        {
            return;
        }

        if (!route.isBeingEdited())
        {
            Debug.LogError("Potential bug since you are trying to unlock busroute " + busRouteID + " which is not currently locked!");
        }

        if (route.haveLock())
        {
            route.lockedBy = 0;
        }
        else
        {
            Debug.LogError(string.Format("Potential bug since you are trying to unlock busroute {0} which was locked by someone else ({1})!", busRouteID, route.lockedBy));
        }
    }

    /// <summary>
    /// Adds or removes the local user in currentlyDriving. Driving is refused while another user
    /// holds a live edit lock, whereas holding the lock oneself only logs a warning and continues.
    /// Any existing route returns true, even when the add or remove found nothing to do.
    /// </summary>
    public bool setBusRouteDriven(int busRouteID, bool driven)
    {
        var route = getBusRoute(busRouteID);
        if (route == null)
        {
            return false;
        }

        if (driven && route.isBeingEdited())
        {
            if (route.haveLock())
            {
                Debug.LogWarning(string.Format("Potential bug, since we want to drive route {0}, but still have the lock for it!", busRouteID));
            }
            else
            {
                Debug.Log(string.Format("Cannot set bus route {0} driven because {1} is editing it", busRouteID, route.lockedBy));
                return false;
            }
        }

        //route driver visibility
        ulong mySteamID = GARRETRASingleton<SteamManager>.inst.getSteamID();

        if (driven)
        {
            if (!route.currentlyDriving.Contains(mySteamID))
            {
                route.currentlyDriving.Add(mySteamID);
            }
            else
            {
                Debug.LogWarning(string.Format("Route {0} is already being driven by me!", busRouteID));
            }
        }
        else
        {
            if (route.currentlyDriving.Contains(mySteamID))
            {
                route.currentlyDriving.Remove(mySteamID);
            }
            else
            {
                Debug.LogWarning(string.Format("Route {0} is not even being driven by me!", busRouteID));
            }
        }

        Debug.Log(string.Format("Route {0} is driven by {1} players.", busRouteID, route.currentlyDriving.Count));
        return true;
    }

    /// <summary>
    /// For every route the local user is recently seen driving or holds the lock on, clears
    /// lockedBy and removes the local user from the drivers.
    /// </summary>
    public void unlockAllBusRoutes()
    {
        var cnt = 0;
        for (int i = 0; i < _companyData.busRoutes.Count; ++i)
        {
            var route = _companyData.busRoutes[i];
            if (route == null)
            {
                continue;
            }

            ulong mySteamID = GARRETRASingleton<SteamManager>.inst.getSteamID();
            if (!route.isBeingDriven(true) && !route.haveLock())
            {
                continue;
            }

            cnt++;

            route.lockedBy = 0;
            route.currentlyDriving.Remove(mySteamID);
        }

        Debug.Log(string.Format("Unlocked {0} bus routes.", cnt));
    }


    //Saving updates the savefile, but does not close the route editor view. That is called by unlockRoute only
    public void updateAndUnlockBusRoute(int busRouteID, string newName, List<int> newRoute, float routeLength)
    {
        // Edits are applied only under a live lock held by the local user. A changed route loses
        // its history, so best results and lastTimeDriven are reset before the new length and
        // duration are stored.
        var route = getBusRoute(busRouteID);
        if (route.isBeingEdited())
        {
            if (!route.haveLock())
            {
                Debug.Log(string.Format("Cannot edit route {0}, because it was locked by someone else ({1})!", route.ID, route.lockedBy));
                return;
            }

            route.name = newName;

            if (newRoute != null)
            {
                route.route.Clear();
                route.route.AddRange(newRoute);
            }

            route.bestMoney = route.bestReputation = -1;
            route.bestMoneyBy = route.bestReputationBy = ulong.MaxValue;
            route.lastTimeDriven = -1;

            route.length = routeLength;
            route.duration = BusRouteRuntime.calcRouteDuration(route.route, route.length);

            //remove drivers if max driving count was decreased
            int maxDrivers = getMaxDriverCountForRoute(route);
            // When the new duration allows fewer drivers, the least efficient driver is removed
            // repeatedly until the count fits; on equal efficiency the earlier entry goes.
            while (route.assignedDrivers.Count > maxDrivers)
            {
                int removeID = -1;
                for (int i = 0; i < route.assignedDrivers.Count; ++i)
                {
                    if (removeID < 0 || getDriverInfo(route.assignedDrivers[i]).efficiency < getDriverInfo(removeID).efficiency)
                    {
                        removeID = route.assignedDrivers[i];
                    }
                }

                route.assignedDrivers.Remove(removeID);
            }

            if (isSharedAndOnline())
            {
                addChangelogLine(new CompanyChangelog.UpdatedRoute { routeID = route.ID });
            }

            // Unlocking comes last, so the route stays locked while it is being changed.
            unlockBusRoute(busRouteID);
        }
        else
        {
            Debug.LogError("Trying to update a bus route that is not locked! " + busRouteID);
        }
    }

    /// <summary>
    /// Writes the local save file and, for shared companies, requests an upload. The existing file
    /// is read first, so its room name and actor number can be kept when the current connection
    /// does not supply them, including for a shared company that is offline. forceOffline skips
    /// only the upload, and sendPhotonEvent is passed on to it.
    /// </summary>
    public void save(bool forceOffline = false, bool sendPhotonEvent = true)
    {
        var saveGame = BUSSaveGamesManager.loadSaveGame(_companyData.name, true); //check if there already is an online file
        var newSave = new CompanySaveGame(this);

        bool online = isSharedAndOnline();
        bool offlineSavefileExistsAndCompanyShouldNotSave = saveGame != null && 
                                                            saveGame.companyData.isShared && _companyData.isShared && !GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).isConnectedToPhotonRoom();
        if (online || offlineSavefileExistsAndCompanyShouldNotSave)
        {
            if (GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).getCurrentRoom() != null)
            {
                newSave.companyOnlineID = GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).getCurrentRoom().Name;
            }

            if (newSave.companyOnlineID == string.Empty && saveGame != null)
            {
                newSave.companyOnlineID = saveGame.companyOnlineID;
            }

            newSave.companyOnlineActorNr = GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).getCurrentActorNumberInRoom();

            if (newSave.companyOnlineActorNr == -1 && saveGame != null)
            {
                newSave.companyOnlineActorNr = saveGame.companyOnlineActorNr;
            }

            if (!forceOffline)
            {
                _isSavingOnline = true;
                GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).registerSaveFinishedCallback(onCompanySavedOnServer);
                GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).uploadCompanyData(_companyData, sendPhotonEvent);
            }
        }

        if (!_isLeavingCompany)
        {
            BUSSaveGamesManager.saveToFile(newSave);
        }
        else
        {
            Debug.LogWarning("Leaving company, won't save locally!");
        }
    }

    public bool isSharedAndOnline()
    {
        return getCompanyData() != null && getCompanyData().isShared && GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).isConnectedToPhotonRoom();
    }


    /// <summary>
    /// Unregisters itself, so each upload request gets a single callback.
    /// </summary>
    private void onCompanySavedOnServer()
    {
        GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).unregisterSaveFinishedCallback(onCompanySavedOnServer);
        _isSavingOnline = false;
    }

    /// <summary>
    /// A missing or empty save is copied aside with a .corrupt suffix and flagged for
    /// loadAndSetupCompany. A shared save is checked for a ban first and then joins its stored
    /// room, and loading stays marked until onJoinedRoomAfterLoad.
    /// </summary>
    private void loadSaveGame(string companyName)
    {
        var saveGame = BUSSaveGamesManager.loadSaveGame(companyName, false);
        if (saveGame != null && saveGame.companyData != null)
        {
            setCompanyData(saveGame.companyData);
        }
        else
        {
            BUSSaveGamesManager.cloneSaveFile(companyName, ".corrupt");
            _saveGameWasCorrupt = true;
            return;
        }

        if (saveGame.companyData.isShared)
        {
            // A banned user stops here, before any room is joined.
            if (returnToMainMenuIfBanned())
            {
                Debug.Log("Join aborted, user present in ban list.");
                _isCurrentlyLoading = false;
                return;
            }

            GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).registerJoinedRoomCallback(onJoinedRoomAfterLoad);
            GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).createOrJoinRoom(saveGame.companyOnlineID, saveGame.companyOnlineActorNr);
            GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).setCompanyConnectionData(saveGame.companyOnlineID, saveGame.companyOnlineActorNr);
        }
        else
        {
            _isCurrentlyLoading = false;
        }
        
        Debug.Log(string.Format("Loaded Company: {0}\nIsShared: {1}", saveGame.companyData.name, saveGame.companyData.isShared));
    }

    /// <summary>
    /// Returns the live list, so changes made by callers change the save data.
    /// </summary>
    public List<int> getCompletedJobIds()
    {
        return _companyData.completedJobIds;
    }

    public void addCompletedJobId(int jobId)
    {
        _companyData.completedJobIds.Add(jobId);
    }

    /// <summary>
    /// After the join it pulls the room's data over the loaded local copy and has NetworkManager
    /// temporarily deny locking. It then ends the loading state and registers as a shareholder once
    /// the connection is fully up.
    /// </summary>
    private void onJoinedRoomAfterLoad(string roomName)
    {
        GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).unregisterJoinedRoomCallback(onJoinedRoomAfterLoad);

        updateCompanyWithServerData();

        GARRETRAFriendSingleton<NetworkManager>.instance<Company>(this).temporarilyDenyLocking();

        _isCurrentlyLoading = false;

        StartCoroutine(waitForOnlineAndAddToShareholdersCo());
    }

    //add slight delay, since otherwise isSharedAndOnline() would return false, since networking has to provide the pid first (PhotonNetwork.LocalPlayer.ActorNumber)
    private IEnumerator waitForOnlineAndAddToShareholdersCo()
    {
        while (!isSharedAndOnline())
        {
            yield return null;
        }

        addMeToShareholders(checkForBan: true);
    }
}
