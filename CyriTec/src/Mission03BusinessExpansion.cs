/*
 * Mission 03 defines four goals in order. Each goal pairs a processor that reports whether the
 * goal is met with a hint drawer that points at the next tablet control. The first goal needs the
 * bus tab to be open: the first time, it shows a free-bus dialog once, then counts down. The later
 * goals need two routes driven once, then a hired driver assigned to a driven route, then two
 * active routes at the same time. Each hint method first calls switchToTabletState for the tablet
 * tab it needs and stops when that call returns true. Ending the mission unlocks districts up to
 * Residential.
 */
using System.Linq;

/** 1. New bus
 *  2. Create new route and drive with both busses
 *  3. Get driver for second bus and onto new route
 *  4. Both busses running at the same time
 */
public class Mission03BusinessExpansion : Mission
{
    /// <summary>
    /// Countdown for the first goal, lowered by 0.5 on each goalCheckOutBus call made while the bus
    /// tab is open, so 7.0 reaches zero on the 14th such call. How long that takes in real time
    /// depends on how often the processor is called.
    /// </summary>
    float timeToReachGoalA = 7.0f;	//shown time before autosuccess
    /// <summary>
    /// Latched when the free-bus dialog is opened so later calls do not open it again; nothing
    /// shown resets it.
    /// </summary>
    bool _newBusDialogShown;


    public Mission03BusinessExpansion()
    {
        // The goals run in list order. Only the first goal has onGoalAchieved, which starts the
        // briefing voice-overs once the bus tab has been seen.
        _goals = new System.Collections.Generic.List<Goal>
        {
            new Goal()
            {
                loca = BUSLocaKeys.mission_03_GoalA,
                processor = goalCheckOutBus,
                hintDrawer = hintCheckOutBus,
                onGoalAchieved = onBusBuyDone,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_03_GoalB,
                processor = goalCreateNewRouteAndDrive,
                hintDrawer = hintCreateNewRouteAndDrive,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_03_GoalC,
                processor = goalHireAndAssignDriver,
                hintDrawer = hintHireAndAssignDriver,
            },
            new Goal()
            {
                loca = BUSLocaKeys.mission_03_GoalD,
                processor = goalDriveRouteInParallel,
                hintDrawer = hintDriveRouteInParallel,
            }
        };
    }


    public override GARRETRALocaKey getTitleLoca()
    {
        return BUSLocaKeys.mission_03_Title;
    }


    public override GARRETRALocaKey getDescriptionLoca()
    {
        return BUSLocaKeys.mission_03_Description;
    }


    public override GARRETRALocaKey getRewardLoca()
    {
        return BUSLocaKeys.mission_03_Reward;
    }


    protected override void onMissionEnd()
    {
        getCompany().unlockDistrictUpTo(District.Residential);
        base.onMissionEnd();
    }


    /// <summary>
    /// Returns true only while the current tablet state is the bus state and the countdown has run
    /// out. Calls made while another tab is open leave the countdown unchanged, so it pauses until
    /// the player returns to the bus tab.
    /// </summary>
    bool goalCheckOutBus()
    {
        if (TabletMenu.getCurrentStateContainer().getStateType() == typeof(TabletMenuBusState))
        {
            if (!_newBusDialogShown)
            {
                _newBusDialogShown = true;
                GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(
                    res => {
                        // The dialogue result is ignored. Closing the Ok dialog switches the bus
                        // list to owned entries, so the free bus is shown.
                        TabletMenu.getStateInstance<TabletMenuBusState>().setEntriesState(BusEntriesController.EntriesState.Owned);
                    },
                    GeneralDialogue.DialogueMode.Ok,
                    BUSLocaKeys.dlg_gotFreeBus_title,
                    BUSLocaKeys.dlg_gotFreeBus_content,
                    null,
                    600);
            }
            // The decrement also runs on the call that opens the dialog, so that call already
            // counts as one of the 14 steps.
            timeToReachGoalA -= 0.5f;
            if (timeToReachGoalA <= 0)
                return true;
        }

        return false;
    }


    void hintCheckOutBus()
    {
        if (switchToTabletState(typeof(TabletMenuBusState), TabletMenu.busButton.transform))
            return;

        // The cast can yield null if another state is current, and in that case nothing is drawn.
        var state = TabletMenu.getCurrentState() as TabletMenuBusState;
        if (state == null)
            return;

        //my busses
        drawHint(state.getMyBussesButton().transform, BUSLocaKeys.ui_tut_seeOwnedBusses);

        //shop
        drawHint(state.getBusShopButton().transform, BUSLocaKeys.ui_tut_seeBusShop);
    }


    void onBusBuyDone()
    {
        triggerDialogs(BUSLocaKeys.vo_mission_03_BriefStart0, BUSLocaKeys.vo_mission_03_BriefStart1, BUSLocaKeys.vo_mission_03_BriefStart2);
    }


    /// <summary>
    /// Counts every route driven at least once, not only new routes. Any two such routes meet the
    /// goal, whichever mission created them.
    /// </summary>
    bool goalCreateNewRouteAndDrive()
    {
        if (getCompanyData().busRoutes.FindAll(x => x.wasDrivenOnce()).Count >= 2)
            return true;

        return false;
    }


    /// <summary>
    /// Picks one hint per call. With no routes yet, it starts a coroutine that creates a default
    /// route. With no route being edited, it points to the create button while there are fewer than
    /// two routes, and otherwise to an undriven route. While an undriven route being edited has
    /// fewer than four stops, it points to a free Suburban stop. Otherwise it points to the save
    /// button.
    /// </summary>
    void hintCreateNewRouteAndDrive()
    {
        if (switchToTabletState(typeof(TabletMenuRouteState), TabletMenu.routeButton.transform))
            return;
        
        var routeState = TabletMenu.getCurrentState() as TabletMenuRouteState;
        if (routeState == null)
            return;

        // No hint is drawn while the route tab is in job-offer mode.
        if (routeState.inJobOfferMode())
            return;

        //no route yet: add default route
        if (getCompanyData().busRoutes.Count < 1)
        {
            // The _isCreatingRoute flag keeps a second coroutine from starting while one is still
            // running.
            if (!_isCreatingRoute)
                MissionSystem.StartCoroutine(createDefaultRouteIfNoRoutes());
            return;
        }

        var route = routeState.getEditingRoute();

        if (route == null)
        {
            //button to make new route
            if (getCompanyData().busRoutes.Count < 2)
            {
                drawHint(routeState.createRouteButton.transform, BUSLocaKeys.ui_tut_clickToCreateRoute);
            }
            else
            {
                var routesNotDrivenYet = getCompanyData().busRoutes.FindAll(x => !x.wasDrivenOnce());

                if (routesNotDrivenYet.Count > 0)
                {
                    // If an undriven route is already selected, the drive button is highlighted.
                    // Otherwise the hint points at the last undriven route in the list.
                    if (routesNotDrivenYet.Contains(x => x.ID == routeState.getSelectedRouteID()))
                    {
                        drawHint(routeState.driveRouteButton.transform);
                    }
                    else
                    {
                        drawHint(routeState.getRouteListElement(routesNotDrivenYet.last().ID).transform);
                    }
                }
            }
        }
        else if (!route.wasDrivenOnce() && route.route.Count < 4)
        {
            //add and remove busstops
            var notOnRouteYet = BusStopID.data.busstops.Find(x => (District)x.district.enumValue == District.Suburban && !route.route.Contains(x.id) && !getCompanyData().busRoutes.Contains(r => r.route.Contains(x.id)));
            // The preceding search finds the first Suburban stop that is neither on this route nor
            // on any company route. If none exists, station is null and the hint uses a fixed
            // offset of (250, 50, 0) instead of zero.
            var station = notOnRouteYet == null ? null : routeState.getBusStop(notOnRouteYet.id);
            drawHint(station, BUSLocaKeys.ui_tut_clickToAddRemoveStation, (station != null ? Vector.Zero : new UnityEngine.Vector3(250, 50, 0)));
        }
        else
        {
            //done with editing
            drawHint(routeState.saveRouteButton.transform, BUSLocaKeys.ui_tut_clickToEndEditing);
        }
    }


    /// <summary>
    /// Needs at least one hired driver and at least one route that has been driven once and has a
    /// driver assigned. It does not check which driver is assigned.
    /// </summary>
    bool goalHireAndAssignDriver()
    {
        if (getCompanyData().hiredDrivers.Count >= 1)
        {
            if (getCompanyData().busRoutes.Contains(x => x.wasDrivenOnce() && x.assignedDrivers.Count >= 1))
                return true;
        }

        return false;
    }


    /// <summary>
    /// With no drivers hired, it only switches to the driver tab. Otherwise, on the route tab it
    /// draws nothing while there are fewer than two routes. With no driven route, it reuses the
    /// route-creation hint. Otherwise it points to the last driven route, or to the add-driver
    /// button once a driven route is selected.
    /// </summary>
    void hintHireAndAssignDriver()
    {
        if (getCompanyData().hiredDrivers.Count < 1)
        {
            if (switchToTabletState(typeof(TabletMenuDriverState), TabletMenu.driverButton.transform))
            {
                return;
            }
        }
        else
        {
            if (switchToTabletState(typeof(TabletMenuRouteState), TabletMenu.routeButton.transform))
            {
                return;
            }
            else
            {
                if (getCompanyData().busRoutes.Count < 2)
                    return;

                var routeState = TabletMenu.getCurrentState() as TabletMenuRouteState;
                if (routeState == null)
                    return;

                var driveRoutes = getCompanyData().busRoutes.FindAll(x => x.wasDrivenOnce());
                if (driveRoutes.Count == 0)
                {
                    hintCreateNewRouteAndDrive();
                }
                else
                {
                    if (!driveRoutes.Contains(x => x.ID == routeState.getSelectedRouteID()))
                    {
                        drawHint(routeState.getRouteListElement(driveRoutes.last().ID).transform);
                    }
                    else
                    {
                        drawHint(routeState.addDriverButton.transform);
                    }
                }
            }
        }
    }


    bool goalDriveRouteInParallel()
    {
        // Met when at least two routes report isActiveRoute at the same moment.
        if (getCompanyData().busRoutes.FindAll(x => x.isActiveRoute()).Count >= 2)
            return true;

        return false;
    }


    void hintDriveRouteInParallel()
    {
        if (switchToTabletState(typeof(TabletMenuRouteState), TabletMenu.routeButton.transform))
            return;

        if (getCompanyData().busRoutes.Count < 2)
            return;

        var routeState = TabletMenu.getCurrentState() as TabletMenuRouteState;
        if (routeState == null)
            return;

        var assignedRoutes = getCompanyData().busRoutes.FindAll(x => x.assignedDrivers.Count > 0);

        if (assignedRoutes.Count < 1)
            return;

        // With exactly one route that has drivers, and the selected ID either -1 or that route's
        // ID, the hint points to the first route without drivers. Every other case highlights the
        // drive button.
        if (assignedRoutes.Count == 1 && (routeState.getSelectedRouteID() == -1 || routeState.getSelectedRouteID() == assignedRoutes[0].ID))
        {
            var freeRoute = getCompanyData().busRoutes.Find(x => x.assignedDrivers.Count == 0);
            if (freeRoute != null)
            {
                drawHint(routeState.getRouteListElement(freeRoute.ID).transform);
            }
        }
        else
        {
            drawHint(routeState.driveRouteButton.transform);
        }
    }
}
