/*
 * Runs the tablet's rotating challenges: a fixed set of challenge types, each built from delegates
 * that generate a Vector2 target, validate it, measure progress from 0 to 1 and describe it. The
 * active challenge's ID, target data and tick counters live in the Company data, reached through
 * the friend singleton. A coroutine started on enable checks once per interval while the tablet
 * route state is shown. With no active challenge, a seeded roll may start one; otherwise the
 * active one is completed, kept or dropped. Starting and removing both run inside Company synced
 * operations, and the _isSaving flag keeps them from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Logic for new challenges on the tablet.
/// </summary>
public class ChallengeSystem : GARRETRASingleInstance<ChallengeSystem>, GARRETRAFriendSingleton<Company>.Friend {
    /// <summary>
    /// Interval to decided if new challenge gets generated.
    /// </summary>
    public const float updateInterval = 1;

    /// <summary>
    /// Minimum level to get a new challenge on the tablet.
    /// </summary>
    public const int minReputationLevelForChallenges = 12;

    /// <summary>
    /// Meaning of the Vector2 depends on the type: x is the target value, and y is a route ID for
    /// the route types and 0 for the others. Because this is a struct, each Add in init stores a
    /// copy, so reusing one variable still leaves every list entry with its own delegates.
    /// </summary>
    private struct ChallengeType {
        public int moneyReward;

        public System.Func<Vector2, bool> validate;
        public System.Func<Vector2, float> evaluate;
        public System.Func<Vector2> generate;
        public System.Func<Vector2, string> getDescription;
    }

    /// <summary>
    /// Current challenge description.
    /// </summary>
    /// <returns>Get description for UI.</returns>
    public string getCurrChallengeDesc() {
        Company.CompanyData companyData = GARRETRAFriendSingleton<Company>.instance<ChallengeSystem>(this).getCompanyData();

        // Returns an empty string when no challenge is active.
        return isChallengeActive() ? _availableChallenges[companyData.activeChallengeID].getDescription(companyData.activeChallengeData) : string.Empty;
    }

    /// <summary>
    /// Get money reward for the current challenge.
    /// </summary>
    /// <returns>Money reward for the current challenge.</returns>
    public int getCurrChallengeReward() {
        return !isChallengeActive() ? 0 : getChallengeReward(GARRETRAFriendSingleton<Company>.instance<ChallengeSystem>(this).getCompanyData().activeChallengeID);
    }

    /// <summary>
    /// Get reward for a challenge by given identifier.
    /// </summary>
    /// <param name="id">Challenge identifier.</param>
    /// <returns>Money reward for the challenge.</returns>
    public int getChallengeReward(int id) {
        return _availableChallenges[id].moneyReward;
    }

    /// <summary>
    /// Is a challenge currently in progress.
    /// </summary>
    /// <returns><c>true</c> if a challnege is active; else <c>false</c>.</returns>
    public bool isChallengeActive() {
        // A negative ID means no challenge; removal writes -1.
        return GARRETRAFriendSingleton<Company>.instance<ChallengeSystem>(this).getCompanyData().activeChallengeID >= 0;
    }

    /// <summary>
    /// Current progress of the active challenge.
    /// </summary>
    /// <returns>Challnege progress (0 - not started to 1 - done).</returns>
    public float getCurrChallengeProgress() {
        Company.CompanyData companyData = GARRETRAFriendSingleton<Company>.instance<ChallengeSystem>(this).getCompanyData();

        if (companyData.activeChallengeID >= 0) {
            return _availableChallenges[companyData.activeChallengeID].evaluate(companyData.activeChallengeData);
        }

        return 0;
    }

    #region GARRETRASingleton

    protected override void onAwake() {
        base.onAwake();

        if (!ReferenceEquals(_singleInstance, this)) {
            return;
        }
    }

    protected override void onEnable() {
        StartCoroutine(slowUpdateCo());
    }

    protected override void onStart() {
        base.onStart();

        // init fills _availableChallenges, and the order of its Add calls fixes which index each
        // type gets. The stored activeChallengeID and prevChallengeID are indices into that list,
        // so reordering the types changes what a stored ID refers to.
        init();
    }

    #endregion GARRETRASingleton

    private List<ChallengeType> _availableChallenges = new List<ChallengeType>(16);
    /// <summary>
    /// Start thresholds indexed by ticks since the last completed challenge, clamped to 0..2: 0
    /// ticks gives 0.05, 1 gives 0.55, and 2 or more gives 1.
    /// </summary>
    private static float[] _challengeProbability = new float[] { 0.05f, 0.55f, 1 };
    private bool _isSaving = false;
    /// <summary>
    /// Starts at -1, so the four-second cooldown after a removal does not block the first check.
    /// </summary>
    private float _lastTimeRemoved = -1;

    /// <summary>
    /// Loads all challenge types which can get active.
    /// </summary>
    private void init() {
        Company company = GARRETRAFriendSingleton<Company>.instance<ChallengeSystem>(this);

        ChallengeType type = new ChallengeType();

        #region Route reputation

        type.moneyReward = 25000;
        type.generate = () => {
            // Candidates are active routes whose best reputation is below 99% of their maximum
            // extrapolated reputation.
            List<Company.CompanyData.RouteInfo> activeRoutes = company.getCompanyData().busRoutes.FindAll(x => x.isActiveRoute() && (float)x.bestReputation / Company.maxExtrapolatedRouteReputation(x.route) < 0.99f);
            Company.CompanyData.RouteInfo chosenRoute = activeRoutes.Count > 0 ? activeRoutes[UnityEngine.Random.Range(0, activeRoutes.Count)] : null;

            if (chosenRoute != null) {
                float currentReputation = (float)chosenRoute.bestReputation / Company.maxExtrapolatedRouteReputation(chosenRoute.route);

                // The goal is the next fifth above the current ratio. For 0.47, (int)2.35 = 2,
                // plus 1 gives 3/5 = 0.6. For 0.85 the result is 5/5 = 1, and Min caps it at 1.
                float goalRating = Mathf.Min(1, ((int)(currentReputation * 5) + 1) / 5f);

                // The route ID is stored as a float and read back with RoundToInt.
                return new Vector2(goalRating, chosenRoute.ID);
            }

            // With no candidate route the target is (-1, -1), and the other delegates look up
            // route -1 like any other ID.
            return new Vector2(-1, -1);
        };
        type.getDescription = data => {
            GARRETRALocaKey locaKey = BUSLocaKeys.challenge_routeRating_;
            // The rating is shown on a five-point scale, so 0.6 is shown as 3.
            return locaKey.localize((data.x * 5).ToString("#.#"), company.getBusRoute(UnityEngine.Mathf.RoundToInt(data.y))?.name);
        };
        type.validate = data => company.getBusRoute(UnityEngine.Mathf.RoundToInt(data.y)) != null;
        type.evaluate = data => {
            Company.CompanyData.RouteInfo chosenRoute = company.getBusRoute(UnityEngine.Mathf.RoundToInt(data.y));
            if (chosenRoute == null) return 0;
            float currentReputation = (float)chosenRoute.bestReputation / Company.maxExtrapolatedRouteReputation(chosenRoute.route);

            // All or nothing: progress stays at 0 until the goal rating is reached; a missing route
            // has no progress.
            return currentReputation >= data.x ? 1 : 0;
        };

        _availableChallenges.Add(type);

        #endregion Route reputation

        #region Advertisments earnings

        type.moneyReward = 10000;
        // Int Random.Range excludes its maximum, so the target is current ad earnings plus 500,
        // 1000 or 1500.
        type.generate = () => new Vector2(company.getTotalAdEarnings() + 500 * UnityEngine.Random.Range(1, 4), 0);
        type.getDescription = data => BUSLocaKeys.challenge_adsEarnings_.localize(FloatExtension.toCurrency(data.x));
        type.validate = data => true;
        // Progress is current total earnings divided by the target, clamped to 0..1.
        type.evaluate = data => Mathf.Clamp01(company.getTotalAdEarnings() / data.x);

        _availableChallenges.Add(type);

        #endregion Advertisments earnings

        #region Route duration

        type.moneyReward = 20000;
        type.generate = () => {
            IList<Company.CompanyData.RouteInfo> busRoutes = company.getAllBusRoutes();
            Company.CompanyData.RouteInfo chosenRoute = busRoutes.Count > 0 ? busRoutes[UnityEngine.Random.Range(0, busRoutes.Count)] : null;

            // The target is the route duration plus 60 to 180, rounded to a multiple of 60. For
            // example, 1500 + 100 = 1600, and 1600 / 60 = 26.67 rounds to 27, giving 1620.
            return chosenRoute != null ? new Vector2(60 * UnityEngine.Mathf.RoundToInt((chosenRoute.duration + UnityEngine.Random.Range(60f, 180f)) / 60f), chosenRoute.ID) : new Vector2(-1, -1);
        };
        type.getDescription = data => BUSLocaKeys.challenge_routeLength_.localize(BUSHelper.getFormatedTime(data.x), company.getBusRoute(UnityEngine.Mathf.RoundToInt(data.y))?.name);
        type.validate = data => company.getBusRoute(UnityEngine.Mathf.RoundToInt(data.y)) != null;
        // The route must also exist and be active; a long but inactive route does not count.
        type.evaluate = data => company.getBusRoute(UnityEngine.Mathf.RoundToInt(data.y))?.isActiveRoute() == true && company.getBusRoute(UnityEngine.Mathf.RoundToInt(data.y)).duration >= data.x ? 1 : 0;

        _availableChallenges.Add(type);

        #endregion Route duration

        #region Driver

        type.moneyReward = 7500;
        // The target is the current driver count plus 2 or 3.
        type.generate = () => new Vector2(company.getHiredDrivers().Count + UnityEngine.Random.Range(2, 4), 0);
        type.getDescription = data => BUSLocaKeys.challenge_driver_.localize(UnityEngine.Mathf.RoundToInt(data.x));
        type.validate = data => true;
        // Dividing the int count by the float target gives a fractional ratio, not integer
        // division.
        type.evaluate = data => Mathf.Clamp01(company.getHiredDrivers().Count / data.x);

        _availableChallenges.Add(type);

        #endregion Driver

        #region Busses

        type.moneyReward = 30000;
        // The target is the owned bus count plus 1 or 2.
        type.generate = () => new Vector2(company.getCompanyData().ownedBusses.Count + UnityEngine.Random.Range(1, 3), 0);
        type.getDescription = data => BUSLocaKeys.challenge_busses_.localize(UnityEngine.Mathf.RoundToInt(data.x));
        type.validate = data => true;
        type.evaluate = data => Mathf.Clamp01(company.getCompanyData().ownedBusses.Count / data.x);

        _availableChallenges.Add(type);

        #endregion Busses

        #region Modern Busses

        type.moneyReward = 50000;
        // Only buses whose model year is after 2013 count, and the target is that count plus 1 or
        // 2.
        type.generate = () => new Vector2(company.getCompanyData().ownedBusses.FindAll(x => Config.data.getBusModel(x.busModel).yearOfManifacture > 2013).Count + UnityEngine.Random.Range(1, 3), 0);
        type.getDescription = data => BUSLocaKeys.challenge_modernBusses_.localize(UnityEngine.Mathf.RoundToInt(data.x));
        type.validate = data => true;
        type.evaluate = data => Mathf.Clamp01(company.getCompanyData().ownedBusses.FindAll(x => Config.data.getBusModel(x.busModel).yearOfManifacture > 2013).Count / data.x);

        _availableChallenges.Add(type);

        #endregion Modern Busses

        #region Transported passengers

        type.moneyReward = 75000;
        // The target is total passengers plus 60 to 199, rounded to tens. For example, 1234 + 100
        // = 1334, then 133.4 rounds to 133, giving 1330.
        type.generate = () => new Vector2((UnityEngine.Mathf.RoundToInt((company.getCompanyData().totalPassengersTransported + UnityEngine.Random.Range(60, 200)) * 0.1f) * 10), 0);
        type.getDescription = data => BUSLocaKeys.challenge_transportedPassengers_.localize(UnityEngine.Mathf.RoundToInt(data.x));
        type.validate = data => true;
        type.evaluate = data => Mathf.Clamp01(company.getCompanyData().totalPassengersTransported / data.x);

        _availableChallenges.Add(type);

        #endregion Transported passengers

        #region Income per Tick

        type.moneyReward = 30000;
        // The target adds the larger of 1500 and 15% to the last tick's income, then rounds to
        // hundreds. An income of 20000 gives 23000, and 4000 gives 5500.
        type.generate = () => new Vector2((int)(100 * UnityEngine.Mathf.RoundToInt((company.getLastTickIncomeMoney() + UnityEngine.Mathf.Max(1500, company.getLastTickIncomeMoney() * 0.15f)) * 0.01f)), 0);
        type.getDescription = data => BUSLocaKeys.challenge_minIncome_.localize(UnityEngine.Mathf.RoundToInt(data.x).toCurrency());
        type.validate = data => true;
        type.evaluate = data => Mathf.Clamp01(company.getLastTickIncomeMoney() / data.x);

        _availableChallenges.Add(type);

        #endregion Income per Tick

        #region Route Count

        type.moneyReward = 50000;
        // The target is the active route count plus 2 to 4.
        type.generate = () => new Vector2(company.getActiveRouteCount() + UnityEngine.Random.Range(2, 5), 0);
        type.getDescription = data => BUSLocaKeys.challenge_routeCount_.localize(UnityEngine.Mathf.RoundToInt(data.x));
        type.validate = data => true;
        type.evaluate = data => Mathf.Clamp01(company.getActiveRouteCount() / data.x);

        _availableChallenges.Add(type);

        #endregion Route Count
    }

    /// <summary>
    /// Checks the current challenge once per update interval while the tablet route state is shown.
    /// </summary>
    private IEnumerator slowUpdateCo() {
        // Waits one frame before the first check.
        yield return null;
        while (true) {
            yield return WaitForSecondsRT(updateInterval); //1 sec

            if (CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getCurrentState() is TabletMenuRouteState) {
                updateCurrChallenge();
            }
        }
    }

    /// <summary>
    /// Starts a new challenge or completes or drops the active one.
    /// </summary>
    private void updateCurrChallenge() {
        Company company = GARRETRAFriendSingleton<Company>.instance<ChallengeSystem>(this);
        // numMissed counts ticks since the last completed challenge, and numNoUpdate counts ticks
        // since the current one was received.
        int numMissed = company.getCompanyData().ticksPassed - company.getCompanyData().lastChallengeDone;
        int numNoUpdate = company.getCompanyData().ticksPassed - company.getCompanyData().lastChallengeReceived;

        // Below the minimum reputation level nothing happens, so an active challenge is neither
        // completed nor dropped.
        if (Mathf.FloorToInt(company.getCompanyData().reputationLevel) < minReputationLevelForChallenges) {
            return;
        }

        int currChallengeID = company.getCompanyData().activeChallengeID;

        // An out-of-range ID is treated like no challenge and can lead to a new one.
        if (currChallengeID < 0 || currChallengeID >= _availableChallenges.Count) {
            // The seed comes from lastChallengeDone, so the roll stays the same on every check
            // until a challenge completes, while the threshold rises with numMissed. A roll of 0.3
            // fails at 0 ticks and passes at 1. The previous seed is restored so other random
            // calls are unaffected.
            int prevSeed = UnityEngine.Random.seed;

            UnityEngine.Random.seed = company.getCompanyData().lastChallengeDone + 100;
            float chanceRand = UnityEngine.Random.value;
            UnityEngine.Random.seed = prevSeed;

            // A new challenge also waits four real seconds after the last removal.
            if (chanceRand <= _challengeProbability[Mathf.Clamp(numMissed, 0, _challengeProbability.Length - 1)] && _lastTimeRemoved + 4 < UnityEngine.Time.realtimeSinceStartup) {
                StartCoroutine(createNewChallenge());
            }
        }
        else {
            ChallengeType challenge = _availableChallenges[currChallengeID];

            // The challenge is dropped without reward once its data fails validation or 10 ticks
            // have passed since it was received.
            if (challenge.validate(company.getCompanyData().activeChallengeData) && numNoUpdate < 10) {
                // Completion needs exactly 1. The clamped ratios reach it when the value meets the
                // target, and the route types return 1 or 0.
                if (_availableChallenges[currChallengeID].evaluate(company.getCompanyData().activeChallengeData) == 1) {
                    removeChallenge(true);
                }
            }
            else {
                removeChallenge(false);
            }
        }
    }

    #region Challenge Management

    /// <summary>
    /// Try to remove a challenge.
    /// </summary>
    /// <param name="completed">If set to <c>true</c> challenge completed.</param>
    private void removeChallenge(bool completed) {
        // While a save is running the call is ignored, and the cooldown timestamp is not updated.
        if (_isSaving) {
            return;
        }

        StartCoroutine(removeChallengeCo(completed));
        _lastTimeRemoved = UnityEngine.Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Removes the challenge.
    /// </summary>
    /// <param name="completed">If set to <c>true</c> challenge completed.</param>
    private IEnumerator removeChallengeCo(bool completed) {
        Company company = GARRETRAFriendSingleton<Company>.instance<ChallengeSystem>(this);

        _isSaving = true;

        yield return StartCoroutine(company.performSyncedOperation(() => {
            int activeChallengeID = company.getCompanyData().activeChallengeID;

            // The ID is checked again inside the synced operation, because a start or removal may
            // have changed it since the caller read it.
            if (activeChallengeID >= 0 && activeChallengeID < _availableChallenges.Count) {
                if (completed) {
                    company.addCompanyMoney(_availableChallenges[activeChallengeID].moneyReward);
                }


                if (completed) {
                    // Only a completed challenge is recorded as previous, which blocks it from
                    // being picked next. A dropped one can be picked again.
                    company.getCompanyData().prevChallengeID = company.getCompanyData().activeChallengeID;
                }

                company.getCompanyData().activeChallengeID = -1;

                if (completed) {
                    // This resets numMissed to 0, which lowers the start threshold back to 0.05
                    // and gives a new seed for the roll.
                    company.getCompanyData().lastChallengeDone = company.getCompanyData().ticksPassed;
                }
            }
        }));

        _isSaving = false;

        if (completed) {
            // The completion event is raised only after the synced operation finishes and the flag
            // is cleared.
            Messenger<GameObject>.Invoke(MsgEvent.onChallengeComplete, gameObject, this.gameObject);
        }
    }

    /// <summary>
    /// Save challenge for current session.
    /// </summary>
    private IEnumerator createNewChallenge() {
        if (_isSaving) {
            yield break;
        }

        Company company = GARRETRAFriendSingleton<Company>.instance<ChallengeSystem>(this);

        _isSaving = true;

        yield return StartCoroutine(company.performSyncedOperation(() => {
            // No challenge is started if one became active while this was waiting.
            if (company.getCompanyData().activeChallengeID < 0) {
                int activeChallengeID = -1;


                // Rerolls until the pick differs from prevChallengeID. The int Range excludes
                // Count, so every pick is a valid index.
                while (activeChallengeID < 0 || company.getCompanyData().prevChallengeID == activeChallengeID) {
                    activeChallengeID = UnityEngine.Random.Range(0, _availableChallenges.Count);
                }


                company.getCompanyData().activeChallengeID = activeChallengeID;
                // generate reads company state at this moment, so the target is fixed relative to
                // the values when the challenge starts.
                company.getCompanyData().activeChallengeData = _availableChallenges[activeChallengeID].generate();
                // This starts the 10-tick window that updateCurrChallenge checks.
                company.getCompanyData().lastChallengeReceived = company.getCompanyData().ticksPassed;

                Messenger<GameObject>.Invoke(MsgEvent.onChallengeStarted, gameObject, this.gameObject);
            }
        }));

        _isSaving = false;
    }

    #endregion Challenge Management
}
