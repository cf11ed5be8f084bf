/*
 * Draws a debug cheat panel in the bottom-right corner while the debug overlay is shown, with
 * different controls during a drive and in company management. During a drive it toggles in-bus
 * events and can spawn a wheelchair passenger at the next stop. In company management it completes
 * goals or missions, unlocks districts and picks a special event for the next drive. Directors and
 * systems are found lazily and cached, since OnGUI runs several times per frame.
 */
using UnityEngine;

public class CheatingGUI : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend
{
    private const float width = 550;
    private const float height = 250;

    [SerializeField]
    private Character cheatWheelChairPrefab;

    private MissionSystem _missionSystem;
    private AIDirector _aiDirector;
    private InBusEventDirector _inBusEventDirector;

    protected void OnGUI()
    {
        if (!Registry.showDebugOverlay)
        {
            return;
        }

        // Subtracting width and height places the fixed 550 by 250 area flush in the bottom-right
        // corner.
        GUILayout.BeginArea(new Rect(Screen.width - width, Screen.height - height, width, height));

        if (_aiDirector == null)
        {
            _aiDirector = FindObjectOfType<AIDirector>();
        }

        // Cheats in drive scene
        if (!GARRETRASingleton<GameSessionManager>.inst.isInCompanyManagement())
        {
            if (_inBusEventDirector == null && _aiDirector != null)
            {
                _inBusEventDirector = _aiDirector.getInBusEventDirector();
            }

            if (_inBusEventDirector != null)
            {
                GUI.color = Color.black;
                GUILayout.Label("Schedule In-Bus-Event:");
                GUI.color = Color.white;
                GUILayout.BeginHorizontal();
                // One button per InBusEvent value, drawn blue when scheduled; a click flips its
                // scheduled state.
                foreach (InBusEventDirector.InBusEvent evt in System.Enum.GetValues(typeof (InBusEventDirector.InBusEvent)))
                {
                    GUI.color = _inBusEventDirector.cheatIsEventScheduled(evt) ? Color.blue : Color.white;
                    if (GUILayout.Button(evt.ToString()))
                    {
                        _inBusEventDirector.cheatScheduleEvent(evt, !_inBusEventDirector.cheatIsEventScheduled(evt));
                    }
                }
                GUI.color = Color.white;
                GUILayout.EndHorizontal();

                GUILayout.BeginVertical();
                // The button call comes first, so it is laid out on every GUI event; the route
                // checks run only after a click because && short-circuits.
                if (GUILayout.Button("Spawn Wheelchair @ Next Stop")
                    && Registry.Session.activeRoute != null && Registry.Session.activeRoute.isNextStopAvailable())
                {
                    Vector3 position;
                    Vector3 forwardDir;
                    // Takes a free point and facing from the next stop's waiting area, spawns the
                    // wheelchair there, then registers it at that stop as a waiting passenger.
                    Registry.Session.activeRoute.getNextStop().busstop.getWaitingArea()
                        .getFreePoint(out position, out forwardDir);
                    var wChair = _aiDirector.getPassengerDirector()
                        .spawnPassenger(cheatWheelChairPrefab, position, forwardDir);
                    Registry.Session.activeRoute.getNextStop().busstop.addWaitingPassenger(wChair, false);
                }
                GUILayout.EndVertical();
            }
        }

        // Cheats in Company Management
        else
        {
            if (_missionSystem == null)
            {
                _missionSystem = FindObjectOfType<MissionSystem>();
            }
            if (_missionSystem != null)
            {
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("Complete Next Goal"))
                {
                    _missionSystem.cheatNextGoalDone();
                }
                if (GUILayout.Button("Complete Mission"))
                {
                    _missionSystem.cheatMissionDone();
                }
                GUILayout.EndHorizontal();
            }

            if (GUILayout.Button("Unlock District"))
            {
                // Passes the current unlocked count cast to District, so with 2 unlocked it passes
                // (District)2.
                GARRETRAFriendSingleton<Company>.instance(this).unlockDistrictUpTo((District)GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().unlockedDistricts);
            }
            string districtsUnlocked = "Districts:";
            // Lists the first unlockedDistricts names of the District enum, in declaration order.
            for (int i = 0; i < GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().unlockedDistricts; ++i)
            {
                districtsUnlocked += " " + System.Enum.GetNames(typeof(District)).GetValue(i);
            }

            GUI.color = Color.black;
            GUILayout.Label(districtsUnlocked);
            GUI.color = Color.white;

            if (_aiDirector != null)
            {
                GUI.color = Color.black;
                GUILayout.Label("Trigger Special Event in next drive:");
                GUI.color = Color.white;
                GUILayout.BeginHorizontal();
                foreach (var spEvt in _aiDirector.getAllSpecialEvents())
                {
                    // The scheduled special event is drawn blue; each label is the type name with
                    // "SpecialEvent" removed.
                    GUI.color = _aiDirector.cheatGetScheduledEvent() == spEvt ? Color.blue : Color.white;
                    if (GUILayout.Button(spEvt.GetType().ToString().Replace("SpecialEvent", string.Empty)))
                    {
                        _aiDirector.cheatScheduleEvent(spEvt);
                    }
                }
                GUI.color = Color.white;

                if (GUILayout.Button("None"))
                {
                    // Passing null clears the scheduled special event.
                    _aiDirector.cheatScheduleEvent(null);
                }
                GUILayout.EndHorizontal();
            }
        }


        GUILayout.EndArea();
    }
}
