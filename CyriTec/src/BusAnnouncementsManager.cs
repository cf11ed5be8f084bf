/*
 * Queues voice-over announcements on the bus the player drives: the next stop name shortly after
 * leaving a stop, the stop name when doors open at a new stop, and a random general announcement
 * every several minutes. A repeating slowUpdate watches for a change of driven vehicle and moves
 * the door-open listener and the general announcement timer to the new bus. The leave-stop
 * listener is global and lives for the whole enabled lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BusAnnouncementsManager : GARRETRAFriendSingleton<BusAnnouncementsManager>, GARRETRAFriendSingleton<VoiceOverSystem>.Friend, GARRETRAFriendSingleton<PlayerObserver>.Friend
{
    private const bool _showSubtitle = true;

    [SerializeField]
    private List<GARRETRALocaKey> generalAnnouncements = new List<GARRETRALocaKey>();

    [SerializeField]
    private Vector2 generalAnnouncementsRandomDelay = new Vector2(480, 720); //8-12 minutes should be enough, shouldn't it?

    [SerializeField]
    private float afterLeftBusstopDelay = 5;

    private Vehicle _currentPlayerVehicle;

    protected override void onEnable()
    {
        base.onEnable();

        Messenger<GameObject>.AddGlobalListener<MsgEvent>(MsgEvent.onBusLeavesStop, onBusLeavesStop);
        InvokeRepeating(slowUpdate, 0.5f);
    }

    protected override void onDisable()
    {
        Messenger<GameObject>.RemoveGlobalListener<MsgEvent>(MsgEvent.onBusLeavesStop, onBusLeavesStop);

        base.onDisable();
    }


    private void onBusLeavesStop(GameObject busstopObj)
    {
        if (busstopObj == null)
        {
            return;
        }

        var busstop = busstopObj.GetComponent<BusStopID>();
        if (busstop == null)
        {
            return;
        }

        // Announces only while the route has stops left, contains the stop just left, and the next
        // stop index is within the stop count.
        var stopIndex = Registry.Session.activeRoute.getNextStopIndex();
        if (Registry.Session.activeRoute.getNumberOfStopsLeft() > 0 &&
            Registry.Session.activeRoute.containsStop(busstop.getID()) &&
            stopIndex < Registry.Session.activeRoute.getStopCount())
        {
            // The fixed opening key comes first, then the next stop's readable name; a closing key
            // is appended when that stop is the last one.
            var announcements = new List<GARRETRALocaKey>
            {
                BUSLocaKeys.bus_announcement_01,
                BusStopID.getBusstopItemData(Registry.Session.activeRoute.getStop(stopIndex).busstopID).readableNameLoca
            };

            if (Registry.Session.activeRoute.getNumberOfStopsLeft() == 1)
            {
                announcements.Add(BUSLocaKeys.bus_announcement_04);
            }

            // Spoken on the player's bus, not the stop object, after afterLeftBusstopDelay
            // seconds.
            StartCoroutine(enqueueDelayedAnnouncement(_currentPlayerVehicle.gameObject, announcements));
        }
    }

    private IEnumerator enqueueDelayedAnnouncement(GameObject busObj, List<GARRETRALocaKey> announcements)
    {
        yield return new WaitForSeconds(afterLeftBusstopDelay);

        GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(busObj, locaKeys: announcements);
    }

    private void slowUpdate()
    {
        if (!GARRETRASingleton<GameSessionManager>.inst.isIngame())
        {
            return;
        }

        var playa = Registry.player;

        // Acts only on a change of vehicle. A change to no vehicle just cancels the pending
        // general announcement.
        if (_currentPlayerVehicle != playa.getDrivenVehicle())
        {
            CancelInvoke(playGeneralAnnouncement);

            if (playa.getDrivenVehicle() != null)
            {
                if (_currentPlayerVehicle != null)
                {
                    Messenger<GameObject>.RemoveListener<MsgEvent>(MsgEvent.onBusOpenedDoorAtNewStop, _currentPlayerVehicle.gameObject, onBusArrivedAtStop);
                }

                _currentPlayerVehicle = playa.getDrivenVehicle();

                Messenger<GameObject>.AddListener<MsgEvent>(MsgEvent.onBusOpenedDoorAtNewStop, _currentPlayerVehicle.gameObject, onBusArrivedAtStop);
                // Each switch of bus draws a fresh random delay, restarting the general
                // announcement countdown.
                Invoke(playGeneralAnnouncement, Random.Range(generalAnnouncementsRandomDelay.x, generalAnnouncementsRandomDelay.y));
            }
        }
    }

    private void playGeneralAnnouncement()
    {
        if (_currentPlayerVehicle != null)
        {
            // The integer Random.Range excludes its upper bound, so the index stays inside the
            // list.
            GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(_currentPlayerVehicle.gameObject, generalAnnouncements[Random.Range(0, generalAnnouncements.Count)]);
        }

        // Reschedules itself, forming an endless chain spaced by a new random delay each time.
        Invoke(playGeneralAnnouncement, Random.Range(generalAnnouncementsRandomDelay.x, generalAnnouncementsRandomDelay.y));
    }

    private void onBusArrivedAtStop(GameObject busstopObj)
    {
        if (busstopObj == null)
        {
            return;
        }

        var busstop = busstopObj.GetComponent<BusStopID>();
        if (busstop == null)
        {
            return;
        }

        if (Registry.Session.activeRoute.containsStop(busstop.getID()))
        {
            var name = BusStopID.getBusstopItemData(busstop.getID()).readableNameLoca;

            // Arrival at a route stop enqueues its readable name, with -10 as the third argument.
            GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(_currentPlayerVehicle.gameObject, name, -10);
        }
    }
}
