/*
 * Fills the tablet balance screen with money and reputation figures from the company's current
 * tick data when the state is entered. Money events are summed per event type and colored by sign.
 * Reputation events are summed into achieved and possible amounts per type and shown as a
 * percentage, with a color and icon picked from three bands. Both passes share one scratch
 * dictionary, cleared before each use, and hand their finished lists to the entries controllers,
 * which are entered and left together with this state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabletMenuBalanceState : BasicBusMenuState, GARRETRAFriendSingleton<Company>.Friend
{
    [SerializeField]
    private MoneyEntriesController moneyEntries;

    private RectTransform moneyTrans;

    [SerializeField]
    private RepEntriesController reputationEntries;

    [SerializeField]
    private Slider reputation;

    [SerializeField]
    private Color positiveColor = Color.black;

    [SerializeField]
    private Color negativeColor = Color.black;

    [SerializeField]
    private Color neutralColor = Color.black;

    /// <summary>
    /// Scratch buffer keyed by event type. Money uses only first; reputation uses first as the
    /// summed achieved amount and second as the summed possible amount.
    /// </summary>
    private Dictionary<Company.TickData.Event, Pair<float, float>> _tmpAccBuffer = new Dictionary<Company.TickData.Event, Pair<float, float>>();

    protected override void onEnter()
    {
        moneyEntries.onEnter();
        reputationEntries.onEnter();
        // Values are read once on entry; nothing here refreshes them while the screen stays open.
        updateValues();
    }

    protected override void onLeave()
    {
        moneyEntries.onLeave();
        reputationEntries.onLeave();
    }

    private void updateValues()
    {
        Company.CompanyData companyData = GARRETRAFriendSingleton<Company>.instance<TabletMenuBalanceState>(this).getCompanyData();
        // Without company data the method returns before touching either list or the slider.
        if (companyData == null)
        {
            return;
        }
        Company.TickData tickData = GARRETRAFriendSingleton<Company>.instance<TabletMenuBalanceState>(this).getTickData();
        updateMoneyValues(companyData, tickData);
        updateRepValues(companyData, tickData);
    }

    private void updateMoneyValues(Company.CompanyData data, Company.TickData tickData)
    {
        // Route duration is 0 when no route is active; it scales per-tick earnings through
        // extrapolatMoneyPerTick.
        float duration = Registry.Session.activeRoute != null ? BusRouteRuntime.calcRouteDuration(Registry.Session.activeRoute.getRawRoute()) : 0f;
        // The sum shown at the top is extrapolated earnings minus losses.
        float totalMoney = Company.extrapolatMoneyPerTick(tickData.moneyEarn, duration) - tickData.moneyLoss;
        moneyEntries.setSum(totalMoney.toCurrency());
        List<MoneyRepEntry.Data> list = new List<MoneyRepEntry.Data>();
        if (tickData != null)
        {
            _tmpAccBuffer.Clear();
            using List<Pair<float, Company.TickData.Event>>.Enumerator enumerator = tickData.moneyEvents.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Pair<float, Company.TickData.Event> current = enumerator.Current;
                // The first occurrence of an event type starts a zero pair, and the pair is
                // written back so later amounts of that type add onto it.
                if (!_tmpAccBuffer.TryGetValue(current.second, out var value))
                {
                    value = new Pair<float, float>(0f, 0f);
                }
                value.first += current.first;
                _tmpAccBuffer[current.second] = value;
            }
            using Dictionary<Company.TickData.Event, Pair<float, float>>.Enumerator sumEnumerator = _tmpAccBuffer.GetEnumerator();
            while (sumEnumerator.MoveNext())
            {
                KeyValuePair<Company.TickData.Event, Pair<float, float>> eventSum = sumEnumerator.Current;
                // The event type with enum value 0 is extrapolated over the route duration like
                // the total earnings, while every other type shows its raw sum. Negative sums take
                // negativeColor; zero or more takes positiveColor.
                MoneyRepEntry.Data item = ((eventSum.Key != 0) ? new MoneyRepEntry.Data(eventSum.Value.first.toCurrency(), eventSum.Key, (!(eventSum.Value.first >= 0f)) ? negativeColor : positiveColor) : new MoneyRepEntry.Data(Company.extrapolatMoneyPerTick(eventSum.Value.first, duration).toCurrency(), eventSum.Key, (!(eventSum.Value.first >= 0f)) ? negativeColor : positiveColor));
                list.Add(item);
            }
        }
        moneyEntries.fillList(list);
    }

    private void updateRepValues(Company.CompanyData data, Company.TickData tickData)
    {
        List<MoneyRepEntry.Data> list = new List<MoneyRepEntry.Data>();
        if (tickData != null)
        {
            _tmpAccBuffer.Clear();
            using List<Triple<int, int, Company.TickData.Event>>.Enumerator enumerator = tickData.repEvents.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Triple<int, int, Company.TickData.Event> current = enumerator.Current;
                if (!_tmpAccBuffer.TryGetValue(current.third, out var value))
                {
                    value = new Pair<float, float>(0f, 0f);
                }
                value.first += current.first;
                // second sums the possible amount, so first over second is the share achieved for
                // that event type.
                value.second += (float)current.second;
                _tmpAccBuffer[current.third] = value;
            }
            using Dictionary<Company.TickData.Event, Pair<float, float>>.Enumerator sumEnumerator = _tmpAccBuffer.GetEnumerator();
            while (sumEnumerator.MoveNext())
            {
                KeyValuePair<Company.TickData.Event, Pair<float, float>> eventSum = sumEnumerator.Current;
                // Example: 3 achieved out of 4 possible gives 0.75, shown as "75%" in the positive
                // band. The share is clamped to 0..1 before banding.
                float repShare = Mathf.Clamp01(eventSum.Value.first / eventSum.Value.second);
                Color color;
                MoneyRepEntry.Data.SpriteType type = MoneyRepEntry.Data.SpriteType.Neutral;
                // Bands: below 0.33 is negative, below 0.66 is neutral, anything else is positive.
                if (repShare < 0.33f)
                {
                    color = negativeColor;
                    type = MoneyRepEntry.Data.SpriteType.Negative;
                }
                else if (repShare < 0.66f)
                {
                    color = neutralColor;
                    type = MoneyRepEntry.Data.SpriteType.Neutral;
                }
                else
                {
                    color = positiveColor;
                    type = MoneyRepEntry.Data.SpriteType.Positive;
                }
                list.Add(new MoneyRepEntry.Data(Mathf.RoundToInt(repShare * 100f).ToString() + "%", eventSum.Key, color, type));
            }
            // The slider is only updated when tick data exists.
            reputation.value = tickData.getReputationPercentage(true);
        }
        reputationEntries.fillList(list);
    }
}
