/*
 * Shows the result of the company's last tick on a money board: the week and driver header, income
 * and expense lines, the balance, the reputation level and stars, and the unlocks.
 * updateDataDisplay is the entry point. NotAnimated fills everything at once from the current
 * company data. Animated first rewinds the displays to their pre-tick values, posts the bi-weekly
 * earnings score and opens the tick-completed dialogue. When that dialogue closes,
 * onClosedTickCompleteDlg leads through startCompleteScreenAnimation into animatedBoardFillCo,
 * which plays the income, expense, balance, reputation and unlock steps one after another. That
 * chain reads _totalMoney and _totalRep, which only updateDataDisplay sets, so updateDataDisplay
 * must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class TickCompOverviewEntriesController : GARRETRAMonoBehaviour,
    GARRETRAFriendSingleton<ModManager>.Friend, 
    GARRETRAFriendSingleton<UISoundController>.Friend,
    GARRETRAFriendSingleton<Company>.Friend
{
    [SerializeField]
    Text tickOwnerText;

    [SerializeField]
    Text weekTitle;

    [SerializeField]
    GameObject expenseLinePrefab;

    [SerializeField]
    GameObject incomeLinePrefab;

    [SerializeField]
    RectTransform expensesContainer;

    [SerializeField]
    RectTransform incomeContainer;

    [SerializeField]
    RectTransform activateWhenNoDataAvailable;

    [SerializeField]
    Text balanceText;

    [SerializeField]
    RectTransform balanceAnimGoal;
    /// <summary>
    /// Fade rate in alpha per second of unscaled time for each income or expense line. At 0.1 a
    /// line takes about 10 seconds to become opaque; at 2 it takes about half a second.
    /// </summary>
    public float alphaBlendSpeed = 0.1f;

    [SerializeField]
    Slider reputationSlider;

    [SerializeField]
    Slider tickReputationStars;

    [SerializeField]
    Text levelText;

    [SerializeField]
    GameObject unlockPrefab;
    [SerializeField]
    RectTransform unlocksContainer;

    [SerializeField]
    GameObject nextLevelUnlocksLabel;

    /// <summary>
    /// Instantiated income lines, kept so that clearEntries and the fill methods can destroy them
    /// before rebuilding.
    /// </summary>
    List<GameObject> _goIncomeEntries = new List<GameObject>();

    /// <summary>
    /// Tick totals written by getLastTickIncome in updateDataDisplay and read later by
    /// animatedBoardFillCo for the balance and reputation count-ups.
    /// </summary>
    long _totalMoney = 0;
    long _totalRep = 0;

    [SerializeField]
    Sprite garageSprite;
    [SerializeField]
    Sprite driverSprite;

    /// <summary>
    /// Instantiated expense lines, tracked like _goIncomeEntries.
    /// </summary>
    List<GameObject> _goExpensesEntries = new List<GameObject>();

    /// <summary>
    /// Instantiated unlock icons, added by createUnlockEntry and destroyed by clearEntries or
    /// fillUnlocksList.
    /// </summary>
    List<GameObject> _goUnlockEntries = new List<GameObject>();

    /// <summary>
    /// Flying copy of the balance text made at the end of countUpBalance; it is kept here so
    /// clearEntries can destroy it if a refresh interrupts the animation.
    /// </summary>
    GameObject _balanceCloneForAnim = null;

    /// <summary>
    /// Scratch map from a label to its summed amount, reused by sumDataPerEvent on every call.
    /// </summary>
    Dictionary<string, float> _tmpAccBuffer = new Dictionary<string, float>();

    /// <summary>
    /// Fallback board used when the company has no last tick: a zero balance, the current level
    /// with its fractional progress, no stars, and empty header texts.
    /// </summary>
    void displayNoData()
    {
        balanceText.text = 0.toCurrency();
        levelText.text = Language.Get(BUSLocaKeys.ui_level.key) + " " + Mathf.FloorToInt(get<Company>().getCompanyData().reputationLevel);
        // The slider shows only the fractional part of the level, so a reputationLevel of 3.4
        // gives level 3 and a slider value of 0.4.
        reputationSlider.value = get<Company>().getCompanyData().reputationLevel - Mathf.FloorToInt(get<Company>().getCompanyData().reputationLevel);
        tickReputationStars.value = 0;
        nextLevelUnlocksLabel.SetActive(false);
        tickOwnerText.text = string.Empty;
        weekTitle.text = string.Empty;

        if (activateWhenNoDataAvailable != null)
        {
            activateWhenNoDataAvailable.gameObject.SetActive(true);
        }

    }

    public void updateDataDisplay(TabletMenuMoneyState.DisplayState dispState)
    {
        Company.TickData lastTickData = get<Company>().getLastTickData();
        List<int> lastTickRoute = get<Company>().getLastTickDataRoute();
        // Both the tick record and its route are needed, because the route feeds
        // calcMaxRouteReputation and the income extrapolation in fillIncomeList.
        if (lastTickData == null || lastTickRoute == null)
        {
            displayNoData();
            return;
        }

        weekTitle.text = BUSLocaKeys.ui_lastTick.localize(get<Company>().getCompanyData().ticksPassed);
        // A negative routeID marks a tick that does not come from a driven route, so the job-offer
        // header is shown instead of driver and route.
        if (lastTickData.routeID >= 0)
        {
            tickOwnerText.text = BUSLocaKeys.ui_lastTick_drivingPlayer.localize(lastTickData.driverName, lastTickData.routeID);
        }
        else
        {
            tickOwnerText.text = BUSLocaKeys.ui_lastTick_joboffer.localized;
        }

        if (activateWhenNoDataAvailable != null)
        {
            activateWhenNoDataAvailable.gameObject.SetActive(false);
        }

        int rideMoneyGain, rideRepGain;
        // Fills the _totalMoney and _totalRep fields that the animated chain reads later; the
        // ride-only gains stay local and feed the leaderboard score and the dialogue.
        get<Company>().getLastTickIncome(out _totalMoney, out _totalRep, out rideMoneyGain, out rideRepGain);

        int routeMaxReputation = Company.calcMaxRouteReputation(lastTickRoute);
        Debug.Log("Last Tick Results: Total Money " + _totalMoney.toCurrency() + " ; Total Reputation " + _totalRep + " (Your Route: " + lastTickData.getReputationPercentage(true) + " of " + routeMaxReputation + ")!");

        // Removes lines, unlocks and any balance clone left from a previous call, so repeated
        // calls do not stack entries.
        clearEntries();

        switch (dispState)
        {
            // Static mode: final balance, current level, and this tick's star rating are set
            // directly. In this mode the fill coroutines take their immediate branches and have no
            // waits of their own, while the unlock icons go through showUnlocks, which does yield.
            case TabletMenuMoneyState.DisplayState.NotAnimated:
                balanceText.text = _totalMoney.toCurrency();
                levelText.text = Language.Get(BUSLocaKeys.ui_level.key) + " " + Mathf.FloorToInt(get<Company>().getCompanyData().reputationLevel);
                reputationSlider.value = get<Company>().getCompanyData().reputationLevel - Mathf.FloorToInt(get<Company>().getCompanyData().reputationLevel);
                
                tickReputationStars.value = lastTickData.getReputationPercentage(true);
                nextLevelUnlocksLabel.SetActive(true);
                HelperFunctions.startCoroutineIgnoreYields(fillIncomeList(dispState, lastTickData));
                HelperFunctions.startCoroutineIgnoreYields(fillExpensesList(dispState, lastTickData));
                HelperFunctions.startCoroutineIgnoreYields(fillUnlocksList(dispState));
                break;
            // Animated mode starts from a zero balance and the pre-tick reputation level, so the
            // count-ups in animatedBoardFillCo have a starting point.
            case TabletMenuMoneyState.DisplayState.Animated:
                balanceText.text = 0f.toCurrency();
                // Pre-tick reputation is the current reputation minus what this tick added. For
                // example, 1200 now with a tick gain of 150 rewinds to 1150, which is then
                // converted to a level.
                long preTickReputation = get<Company>().getCompanyData().reputation - _totalRep;
                float preTickReputationLevel = Company.calcReputationLevel(preTickReputation);
                setReputationLevel(preTickReputationLevel);
                
                tickReputationStars.value = 0f;
                nextLevelUnlocksLabel.SetActive(false);

                // The bi-weekly score is the stored running total plus this ride's money gain. It
                // is posted to a leaderboard named from the year and the week pair (week 7 gives
                // "_7_8"), but only when no Traffic mod is active. The total is stored either way.
                int weekNumber = GARRETRASingleton<SteamManager>.inst.getBiWeeklyWeekNumber();
                int earningsScore = GARRETRASingleton<SteamManager>.inst.BiWeeklyEarningsScore + rideMoneyGain;
                if (!get<ModManager>().isModTypeActive(ModManager.ModType.Traffic))
                {
                    GARRETRASingleton<SteamManager>.inst.postScoreToLeaderboard("TopEarners_" + SteamManager.getCurrentSteamTime().Year + "_" + weekNumber + "_" + (weekNumber + 1), earningsScore);
                }
                GARRETRASingleton<SteamManager>.inst.BiWeeklyEarningsScore = earningsScore;

                get<UISoundController>().play(UISoundEvent.onTickCompleteCongratulations);
                // The board animation does not start here: it begins from onClosedTickCompleteDlg
                // once the player closes this dialogue.
                GARRETRASingleton<DialogueManager>.inst.openTickCompletedDialogue(onClosedTickCompleteDlg, _totalMoney, rideMoneyGain, lastTickData.getReputationPercentage(true));
                break;
        }
    }

    /// <summary>
    /// Splits a fractional level into the level label and slider progress; 2.75 shows as level 2
    /// with the slider at 0.75.
    /// </summary>
    void setReputationLevel(float reputationLevel)
    {
        levelText.text = Language.Get(BUSLocaKeys.ui_level.key) + " " + Mathf.FloorToInt(reputationLevel);
        reputationSlider.value = reputationLevel - Mathf.FloorToInt(reputationLevel);
    }

    /// <summary>
    /// Destroys every tracked line and unlock icon and empties the three lists, then removes the
    /// balance clone if one exists.
    /// </summary>
    void clearEntries()
    {
        foreach (GameObject goEntry in _goIncomeEntries)
        {
            Destroy(goEntry);
        }
        _goIncomeEntries.Clear();

        foreach (GameObject goEntry in _goExpensesEntries)
        {
            Destroy(goEntry);
        }
        _goExpensesEntries.Clear();

        foreach (GameObject goEntry in _goUnlockEntries)
        {
            Destroy(goEntry);
        }
        _goUnlockEntries.Clear();

        if (_balanceCloneForAnim != null)
        {
            Destroy(_balanceCloneForAnim);
        }
    }

    /// <summary>
    /// Merges entries that share the same label by adding their amounts. For example, (10,"A"),
    /// (5,"A"), (3,"B") becomes (15,"A"), (3,"B"). The list is rebuilt in place from the
    /// dictionary's enumeration, so the output order follows the dictionary rather than the input.
    /// Because the key is the localized text, different events that localize to the same string are
    /// merged too.
    /// </summary>
    private void sumDataPerEvent(ref List<Pair<float, string>> data)
    {
        _tmpAccBuffer.Clear();

        foreach (var entry in data)
        {
            float cnt = 0f;
            if (!_tmpAccBuffer.TryGetValue(entry.second, out cnt))
            {
                cnt = 0f;
            }

            cnt += entry.first;
            _tmpAccBuffer[entry.second] = cnt;
        }

        data.Clear();

        foreach (var amtedevent in _tmpAccBuffer)
        {
            data.Add(new Pair<float, string>(amtedevent.Value, amtedevent.Key));
        }
    }

    /// <summary>
    /// Turns each money event into a display label by looking up "ui_tickevent_" plus the event's
    /// string form, keeping the amount unchanged.
    /// </summary>
    private List<Pair<float, string>> createEntries(List<Pair<float, Company.TickData.Event>> events)
    {
        return events.ConvertAll(x => new Pair<float, string>(x.first, Language.Get("ui_tickevent_" + x.second)));
    }

    /// <summary>
    /// Builds the income lines: positive tick events are localized, merged per label, and scaled
    /// with the last route's duration through Company.extrapolatMoneyPerTick. Positive company-wide
    /// money events are then appended unmerged and unscaled. Events with an amount of exactly zero
    /// appear in neither income nor expenses.
    /// </summary>
    IEnumerator fillIncomeList(TabletMenuMoneyState.DisplayState dispState, Company.TickData tickData)
    {
        if (tickData == null)
        {
            Debug.LogWarning("TickData was null");
            yield break;
        }

        if (incomeLinePrefab == null)
        {
            Debug.LogWarning("Income prefab not set!");
            yield break;
        }

        List<Pair<float, string>> incomeEntries = createEntries(tickData.moneyEvents.FindAll(x => x.first > 0f));
        sumDataPerEvent(ref incomeEntries);

        float routeDuration = BusRouteRuntime.calcRouteDuration(get<Company>().getLastTickDataRoute());
        foreach (var it in incomeEntries)
        {
            it.first = Company.extrapolatMoneyPerTick(it.first, routeDuration);
        }

        //Also add global money events, that do not belong to a specifc tick
        foreach (var it in get<Company>().getCompanyData().lastCompanyMoneyEvents)
        {
            if (it != null
                && it.amount > 0)
            {
                incomeEntries.Add(new Pair<float, string>(it.amount, it.getLocalizedText()));
            }
        }

        // Any display state other than NotAnimated or Animated builds the list but shows nothing.
        if (dispState == TabletMenuMoneyState.DisplayState.NotAnimated)
        {
            fillListImmediately(incomeEntries, incomeContainer, _goIncomeEntries, incomeLinePrefab);
        }
        else if (dispState == TabletMenuMoneyState.DisplayState.Animated)
        {
            yield return StartCoroutine(fillListSequentially(incomeEntries, incomeContainer, _goIncomeEntries, incomeLinePrefab));
        }
    }

    /// <summary>
    /// Builds the expense lines the same way as fillIncomeList, from negative amounts only. Unlike
    /// income, the merged expense sums are listed without the route-duration scaling step.
    /// </summary>
    IEnumerator fillExpensesList(TabletMenuMoneyState.DisplayState dispState, Company.TickData tickData)
    {
        if (tickData == null)
        {
            Debug.LogWarning("TickData was null");
            yield break;
        }

        if (expenseLinePrefab == null)
        {
            Debug.LogWarning("Expense prefab not set!");
            yield break;
        }

        List<Pair<float, string>> expenseEntries = createEntries(tickData.moneyEvents.FindAll(x => x.first < 0f));
        sumDataPerEvent(ref expenseEntries);

        //Also add global money events, that do not belong to a specifc tick
        foreach (var it in get<Company>().getCompanyData().lastCompanyMoneyEvents)
        {
            if (it != null
                && it.amount < 0)
            {
                expenseEntries.Add(new Pair<float, string>(it.amount, it.getLocalizedText()));
            }
        }

        if (dispState == TabletMenuMoneyState.DisplayState.NotAnimated)
        {
            fillListImmediately(expenseEntries, expensesContainer, _goExpensesEntries, expenseLinePrefab);
        }
        else if (dispState == TabletMenuMoneyState.DisplayState.Animated)
        {
            yield return StartCoroutine(fillListSequentially(expenseEntries, expensesContainer, _goExpensesEntries, expenseLinePrefab));
        }
    }

    /// <summary>
    /// Works out which unlock icons to show. NotAnimated previews what the next level brings.
    /// Animated shows what was gained since the last unlock snapshot. The unlock data holds counts
    /// into the ordered config lists (bus models, colors, decal and ad textures), so list slices
    /// are taken by index.
    /// </summary>
    IEnumerator fillUnlocksList(TabletMenuMoneyState.DisplayState dispState)
    {
        if (unlockPrefab == null)
        {
            Debug.LogWarning("Unlocks prefab not set!");
            yield break;
        }

        foreach (GameObject unlockEntry in _goUnlockEntries)
        {
            Destroy(unlockEntry);
        }
        _goUnlockEntries.Clear();

        int currentLevel = Mathf.FloorToInt(get<Company>().getCompanyData().reputationLevel);
        ConfigData.UnlockData totalcurrUnlocks = get<Company>().getTotalUnlocksOfLevel(currentLevel);

        int garageUnlocks = 0;
        List<ConfigData.BusModel> busUnlocks = null;
        List<Color> colorUnlocks = null;
        List<Texture> decalUnlocks = null;
        List<Texture> adUnlocks = null;
        int driverUnlocks = 0;

        if (dispState == TabletMenuMoneyState.DisplayState.NotAnimated)
        {
            // unlocksPerLevel is indexed by the current level to read the following level's
            // additions. Past the end of that list nothing is shown. Example: 4 buses unlocked so
            // far and 2 more at the next level shows busDb[4] and busDb[5].
            if (currentLevel < Config.data.unlocksPerLevel.Count)
            {
                ConfigData.UnlockData nextLevelUnlocks = Config.data.unlocksPerLevel[currentLevel];
                var busDb = Config.data.getBuiltinBusModels();
                var decals = new List<ConfigData.DecalInfo>(Config.data.getDecalTextures(false,false).Values).ConvertAll(x => x.texture);
                var ads = new List<ConfigData.DecalInfo>(Config.data.getAdTextures(false).Values).ConvertAll(x => x.texture);
                busUnlocks = getListRange(busDb, totalcurrUnlocks.newBusUnlocks, nextLevelUnlocks.newBusUnlocks);
                colorUnlocks = getListRange(Config.data.busColors, totalcurrUnlocks.newColorUnlocks, nextLevelUnlocks.newColorUnlocks);
                decalUnlocks = getListRange(decals, totalcurrUnlocks.newDecalUnlocks, nextLevelUnlocks.newDecalUnlocks);
                adUnlocks = getListRange(ads, totalcurrUnlocks.newAdUnlocks, nextLevelUnlocks.newAdUnlocks);
                driverUnlocks = nextLevelUnlocks.newDriverApplications;
                garageUnlocks = nextLevelUnlocks.newCompanyGarages;
                HelperFunctions.startCoroutineIgnoreYields(showUnlocks(dispState, busUnlocks, colorUnlocks, decalUnlocks, driverUnlocks, adUnlocks, garageUnlocks));
            }
        }
        else if (dispState == TabletMenuMoneyState.DisplayState.Animated)
        {
            // The range runs from the last snapshot's counts up to the current totals. For
            // example, 3 colors before and 5 now shows colors at indices 3 and 4. Drivers and
            // garages have no list, so only the count differences are passed on.
            var lastUnlocks = get<Company>().getLastUnlocks();
            var busDb = Config.data.getBuiltinBusModels();
            var decals = new List<ConfigData.DecalInfo>(Config.data.getDecalTextures(false,false).Values).ConvertAll(x => x.texture);
            var ads = new List<ConfigData.DecalInfo>(Config.data.getAdTextures(false).Values).ConvertAll(x => x.texture);
            busUnlocks = getListRangeFromTo(busDb, lastUnlocks.newBusUnlocks, totalcurrUnlocks.newBusUnlocks);
            colorUnlocks = getListRangeFromTo(Config.data.busColors, lastUnlocks.newColorUnlocks, totalcurrUnlocks.newColorUnlocks);
            decalUnlocks = getListRangeFromTo(decals, lastUnlocks.newDecalUnlocks, totalcurrUnlocks.newDecalUnlocks);
            adUnlocks = getListRangeFromTo(ads, lastUnlocks.newAdUnlocks, totalcurrUnlocks.newAdUnlocks);
            driverUnlocks = totalcurrUnlocks.newDriverApplications - lastUnlocks.newDriverApplications;
            garageUnlocks = totalcurrUnlocks.newCompanyGarages - lastUnlocks.newCompanyGarages;
            yield return StartCoroutine(showUnlocks(dispState, busUnlocks, colorUnlocks, decalUnlocks, driverUnlocks, adUnlocks, garageUnlocks));
        }
    }

    /// <summary>
    /// Converts an end index into a count, so (list, 3, 5) takes two items starting at index 3.
    /// </summary>
    List<T> getListRangeFromTo<T>(List<T> list, int from, int to)
    {
        return getListRange<T>(list, from, to - from);
    }

    /// <summary>
    /// Clamps the start into [0, Count] and caps the count at the items left after it. For example,
    /// a 6-item list with from 8 yields an empty list instead of throwing.
    /// </summary>
    List<T> getListRange<T>(List<T> list, int from, int count)
    {
        from = Mathf.Clamp(from, 0, list.Count);
        count = Mathf.Min(Mathf.Max(list.Count - from, 0), count);
        return list.GetRange(from, count);
    }

    /// <summary>
    /// Creates the unlock icons in a fixed order: buses, colors, decals, drivers, ads, garages. It
    /// waits half a second through WaitForSecondsRT after each one. Null buses, decals and ads are
    /// skipped without a wait.
    /// </summary>
    IEnumerator showUnlocks(
        TabletMenuMoneyState.DisplayState dispState,
        List<ConfigData.BusModel> busUnlocks,
        List<Color> colorUnlocks,
        List<Texture> decalUnlocks,
        int driverUnlocks,
        List<Texture> adUnlocks,
        int garageUnlocks
        )
    {
        bool anyUnlocked = false;

        foreach (var busUnlock in busUnlocks)
        {
            if (busUnlock == null)
                continue;
            createUnlockEntry(x => x.fill(busUnlock.busPreview, BUSLocaKeys.ui_tooltip_unlockedBus.key), dispState);
            yield return WaitForSecondsRT(0.5f);
            anyUnlocked = true;
        }

        foreach (var colorUnlock in colorUnlocks)
        {
            createUnlockEntry(x => x.fill(colorUnlock, BUSLocaKeys.ui_tooltip_unlockedColor.key), dispState);
            yield return WaitForSecondsRT(0.5f);
            anyUnlocked = true;
        }

        foreach (var decalUnlock in decalUnlocks)
        {
            if (decalUnlock == null)
                continue;

            // The decal texture is cast to Texture2D for UnlockEntry.fill; a texture of any other
            // type makes this cast throw.
            createUnlockEntry(x => x.fill((Texture2D)decalUnlock, BUSLocaKeys.ui_tooltip_unlockedDecal.key), dispState);
            yield return WaitForSecondsRT(0.5f);
            anyUnlocked = true;
        }

        for (int i = 0; i < driverUnlocks; i++)
        {
            createUnlockEntry(x => x.fill(driverSprite, BUSLocaKeys.ui_tooltip_unlockedDriver.key), dispState);
            yield return WaitForSecondsRT(0.5f);
            anyUnlocked = true;
        }

        foreach (var adUnlock in adUnlocks)
        {
            if (adUnlock == null)
                continue;

            createUnlockEntry(x => x.fill((Texture2D)adUnlock, BUSLocaKeys.ui_tooltip_unlockedAd.key), dispState);
            yield return WaitForSecondsRT(0.5f);
            anyUnlocked = true;
        }

        for (int i = 0; i < garageUnlocks; i++)
        {
            createUnlockEntry(x => x.fill(garageSprite, BUSLocaKeys.ui_tooltip_unlockedGarage.key), dispState);
            yield return WaitForSecondsRT(0.5f);
            anyUnlocked = true;
        }

        // The closing sound plays only in animated mode and only if at least one icon was created.
        if (anyUnlocked && dispState == TabletMenuMoneyState.DisplayState.Animated)
        {
            get<UISoundController>().play(UISoundEvent.onTickCompleteAllUnlocked);
        }
    }

    /// <summary>
    /// Lets showUnlocks choose which UnlockEntry.fill overload runs, while createUnlockEntry
    /// handles creation, parenting and tracking.
    /// </summary>
    delegate void FillDelegate(UnlockEntry e);
    void createUnlockEntry(FillDelegate fillAction, TabletMenuMoneyState.DisplayState dispState)
    {
        var goEntry = Instantiate(unlockPrefab);
        if (goEntry == null)
        {
            Debug.LogError("Something went wrong when instantiating UnlockPrefab!");
            return;
        }

        // Passing false keeps the prefab's local layout values, so the icon fits the container
        // instead of keeping its world position.
        goEntry.transform.SetParent(unlocksContainer, false);

        UnlockEntry cntEntry = goEntry.GetComponent<UnlockEntry>();
        fillAction(cntEntry);

        // In animated mode each new icon gets its own unlock sound and reveal animation. Static
        // mode just places it.
        if (dispState == TabletMenuMoneyState.DisplayState.Animated)
        {
            get<UISoundController>().play(UISoundEvent.onTickCompleteUnlock);
            cntEntry.showUnlockAnimation();
        }

        // Only entries that were created are tracked, so a failed Instantiate leaves nothing to
        // destroy later.
        _goUnlockEntries.Add(goEntry);
    }

    /// <summary>
    /// Replaces the lines in one go. A null or empty list returns early and leaves existing lines
    /// in place. updateDataDisplay clears them beforehand through clearEntries anyway.
    /// </summary>
    void fillListImmediately(List<Pair<float, string>> entries, RectTransform container, List<GameObject> goEntries, GameObject entryPrefab)
    {
        if (entries != null
            && entries.Count > 0)
        {
            foreach (GameObject goEntry in goEntries)
            {
                Destroy(goEntry);
            }
            goEntries.Clear();

            foreach (Pair<float, string> entry in entries)
            {
                if (entry == null)
                    continue;

                var goEntry = Instantiate(entryPrefab);
                if (goEntry == null)
                {
                    Debug.LogError("Something went wrong when instantiating MoneyRepEntry!");
                    continue;
                }
                goEntry.transform.SetParent(container, false);

                IncomeExpenseEntry cntEntry = goEntry.GetComponent<IncomeExpenseEntry>();
                cntEntry.fill(entry);

                goEntries.Add(goEntry);
            }
        }
    }

    /// <summary>
    /// Replaces the lines one at a time. Each new line plays an income sound for a positive amount
    /// or the expense sound otherwise, then fades in fully before the next one is created.
    /// </summary>
    IEnumerator fillListSequentially(List<Pair<float, string>> entries, RectTransform container, List<GameObject> goEntries, GameObject entryPrefab)
    {
        foreach (GameObject goEntry in goEntries)
        {
            Destroy(goEntry);
        }
        goEntries.Clear();

        foreach (Pair<float, string> entry in entries)
        {
            if (entry == null)
                continue;

            var goEntry = Instantiate(entryPrefab);
            if (goEntry == null)
            {
                Debug.LogError("Something went wrong when instantiating MoneyRepEntry!");
                continue;
            }
            goEntry.transform.SetParent(container, false);

            var cntEntry = goEntry.GetComponent<IncomeExpenseEntry>();
            cntEntry.fill(entry);

            goEntries.Add(goEntry);
            get<UISoundController>().play(entry.first > 0 ? UISoundEvent.onTickCompleteIncome : UISoundEvent.onTickCompleteExpense);

            // The alpha rises by alphaBlendSpeed per unscaled second, so pausing time scale does
            // not stop the fade. Setting 1 afterwards removes any overshoot or leftover from the
            // final step.
            float alpha = 0;
            while (alpha < 1)
            {
                cntEntry.setAlpha(alpha);
                yield return new WaitForEndOfFrame();
                alpha += alphaBlendSpeed * Time.unscaledDeltaTime;
            }
            cntEntry.setAlpha(1f);
        }
    }
    
    /// <summary>
    /// Counts the balance text up from 0 toward the tick money with Smoother.exponential, stopping
    /// once within 1 unit and then writing the exact value. After that a copy of the text flies
    /// toward balanceAnimGoal while fading out.
    /// </summary>
    private IEnumerator countUpBalance(long tickMoney)
    {
        Smoother.Value<float> dspValue = new Smoother.Value<float>(0);

        balanceText.text = dspValue.curr.toCurrency();
        get<UISoundController>().play(UISoundEvent.onTickCompleteMoneyCountupStart);

        long moneyChange = tickMoney;
        while (Mathf.Abs(((float)dspValue) - moneyChange) > 1)
        {
            Smoother.exponential(ref dspValue, (float)moneyChange, 0.07f);
            balanceText.text = dspValue.curr.toCurrency();
            yield return new WaitForEndOfFrame();
        }
        balanceText.text = moneyChange.toCurrency();

        get<UISoundController>().play(UISoundEvent.onTickCompleteMoneyCountupEnd);

        //start fancy exit animation
        _balanceCloneForAnim = Instantiate(balanceText.gameObject);
        _balanceCloneForAnim.transform.SetParent(balanceText.gameObject.transform.parent, false);
        RectTransform cloneTrans = (RectTransform)_balanceCloneForAnim.transform;
        Vector2 clonePos = cloneTrans.anchoredPosition;
        Text cloneText = _balanceCloneForAnim.GetComponent<Text>();
        Color cloneTextColor = cloneText.color;
        // Alpha is tied to the remaining distance over the starting distance, so the copy fades as
        // it approaches the goal. The loop ends below 0.02, which is within 2% of the start
        // distance. If the copy already starts on the goal, 0/0 gives NaN and the loop ends at
        // once.
        float startMag = (clonePos - balanceAnimGoal.anchoredPosition).magnitude;
        while (cloneTextColor.a > 0.02f)
        {
            clonePos = Vector2.Lerp(clonePos, balanceAnimGoal.anchoredPosition, 3*Time.unscaledDeltaTime);
            cloneTrans.anchoredPosition = clonePos;
            cloneTextColor.a = (clonePos - balanceAnimGoal.anchoredPosition).magnitude / startMag;
            cloneText.color = cloneTextColor;
            // The scale eases toward the goal's scale at a slower rate than the position, so it
            // may not match the goal by the time the copy is destroyed.
            cloneTrans.localScale = Vector3.Lerp(cloneTrans.localScale, balanceAnimGoal.localScale, Time.unscaledDeltaTime);
            yield return new WaitForEndOfFrame();
        }
        Destroy(_balanceCloneForAnim);
    }

    /// <summary>
    /// Two phases: first the star slider eases from 0 to the tick's reputation percentage, then
    /// after a short pause the level display counts up from the pre-tick level to the current one.
    /// </summary>
    private IEnumerator countUpReputation(long tickRep, float repPercentage)
    {
        get<UISoundController>().play(UISoundEvent.onTickCompleteStarsCountupStart);

        Smoother.Value<float> stars = new Smoother.Value<float>(0);

        while (HelperFunctions.abs(stars.curr - repPercentage) > 0.007f)
        {
            Smoother.exponential(ref stars, repPercentage, 0.05f);
            tickReputationStars.value = stars.curr;
            yield return new WaitForEndOfFrame();
        }

        tickReputationStars.value = repPercentage;

        get<UISoundController>().play(UISoundEvent.onTickCompleteStarsCountupEnd);

        yield return WaitForSecondsRT(0.4f);

        //Rewind reputation and numerically count up the display reputation
        long preTickReputation = get<Company>().getCompanyData().reputation - tickRep;
        float preTickReputationLevel = Company.calcReputationLevel(preTickReputation);
        setReputationLevel(preTickReputationLevel);

        int currentDisplayedLevel = Mathf.FloorToInt(preTickReputationLevel);
        float currentDisplayedSubLevel = preTickReputationLevel - currentDisplayedLevel;
        // Progress grows by 0.33 level per unscaled second, about three seconds per whole level.
        // For example, from 2.8 to 3.1 the sub-level wraps after about 0.6 seconds, plays the
        // level-up sound, and stops near 0.9 seconds.
        float countupSpeed = 0.33f;

        get<UISoundController>().play(UISoundEvent.onTickCompleteReputationCountupStart);

        while (true)
        {
            currentDisplayedSubLevel += Time.unscaledDeltaTime * countupSpeed;
            if (currentDisplayedSubLevel >= 1.0f)
            {
                currentDisplayedSubLevel -= 1.0f;
                ++currentDisplayedLevel;

                get<UISoundController>().play(UISoundEvent.onTickCompleteLevelUp);
            }

            // The target is re-read each frame from the company data. If reputation did not rise,
            // the first check already ends the loop.
            if (currentDisplayedLevel + currentDisplayedSubLevel >= get<Company>().getCompanyData().reputationLevel)
                break;

            setReputationLevel(currentDisplayedLevel + currentDisplayedSubLevel);
            yield return new WaitForEndOfFrame();
        }

        // Snaps the display to the exact current level, since the loop stops at or just past it.
        setReputationLevel(get<Company>().getCompanyData().reputationLevel);

        get<UISoundController>().play(UISoundEvent.onTickCompleteReputationCountupEnd);
    }

    /// <summary>
    /// Runs when the tick-completed dialogue closes. If any drivers levelled up, a dialogue lists
    /// one line per driver (trimmed name, skill text from efficiency, cost per tick), and the board
    /// animation starts when that dialogue closes. Otherwise the animation starts right away.
    /// </summary>
    void onClosedTickCompleteDlg()
    {
        if (get<Company>().getCompanyData().driversLeveledUp.Count > 0)
        {
            string driverString = string.Empty;
            foreach (int driverId in get<Company>().getCompanyData().driversLeveledUp)
            {
                Company.CompanyData.DriverInfo dInfo = get<Company>().getDriverInfo(driverId);
                driverString += BUSLocaKeys.dlg_npcDriverLevelup_singleLine_.localize(dInfo.name.Trim(), BUSHelper.getSkillLevelDescFrom(dInfo.efficiency), dInfo.costPerTick.toCurrency());
                driverString += "\n";
            }
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(res => startCompleteScreenAnimation(), GeneralDialogue.DialogueMode.Ok,
                BUSLocaKeys.dlg_npcDriverLevelup_title.localized, BUSLocaKeys.dlg_npcDriverLevelup_content_.localize(driverString), GARRETRASingleton<DialogueManager>.inst.driverLevelUpBanner);
        }
        else
        {
            startCompleteScreenAnimation();
        }
    }


    /// <summary>
    /// Unity cannot start a coroutine on an inactive object, so if the board is hidden the animated
    /// fill is skipped entirely.
    /// </summary>
    void startCompleteScreenAnimation()
    {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(animatedBoardFillCo());
        }
    }

    /// <summary>
    /// Plays the board steps in order, waiting for each: a one-second pause, income, expenses,
    /// balance, reputation, unlocks. The tick data is read again here, while the totals come from
    /// the fields set by updateDataDisplay.
    /// </summary>
    IEnumerator animatedBoardFillCo()
    {
        var lastTickData = get<Company>().getLastTickData();
        yield return WaitForSecondsRT(1f);

        yield return StartCoroutine(fillIncomeList(TabletMenuMoneyState.DisplayState.Animated, lastTickData));
        yield return StartCoroutine(fillExpensesList(TabletMenuMoneyState.DisplayState.Animated, lastTickData));
        yield return StartCoroutine(countUpBalance(_totalMoney));
        yield return StartCoroutine(countUpReputation(_totalRep, lastTickData.getReputationPercentage(true)));
        yield return StartCoroutine(fillUnlocksList(TabletMenuMoneyState.DisplayState.Animated));

        // If the company cannot afford even a zero expense, a player with more than two buses gets
        // a debt warning. With two or fewer buses the game-over dialogue opens and returns to the
        // main menu when closed.
        if (!get<Company>().canMakeExpense(0))
        {
            if (get<Company>().getCompanyData().ownedBusses.Count > 2)
            {
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_tooMuchDept_title,
                                                                   BUSLocaKeys.dlg_tooMuchDept_content, null, 600);
            }
            else
            {
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(res => GARRETRASingleton<LevelSwitcher>.inst.loadMainMenu(), GeneralDialogue.DialogueMode.Ok,
                                                               BUSLocaKeys.dlg_gameOver_title, BUSLocaKeys.dlg_gameOver_content, null, 600);
            }
        }
    }

    /// <summary>
    /// Stops every coroutine started through this component's StartCoroutine, including the whole
    /// animated chain, and then all UI sounds.
    /// </summary>
    public void abortAnimationsAndSound()
    {
        StopAllCoroutines();

        // The sound stop is skipped when get returns no live controller.
        if (get<UISoundController>())
        {
            get<UISoundController>().stopAllSounds();
        }
    }
}
