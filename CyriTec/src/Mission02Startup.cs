/*
 * Runs the second mission, which has four goals. Each goal pairs a completion check that polls the
 * company data with a hint drawer that guides the player through the tablet menu. Starting the
 * mission plays five briefing lines after a delay. Ending it plays two closing lines, and only
 * once the last one has fully played does it start the reward-bus grant and call the base end
 * logic. The route goals start default-route creation when the company has no routes, unless
 * `_isCreatingRoute` shows it is already running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Mission02Startup : Mission
{
	/// <summary>
	/// Keeps repeated onMissionEnd calls from queueing the closing dialogs twice. It is reset to
	/// false when the last dialog is aborted or comes back null, so a later call can try again.
	/// </summary>
	private bool _missionEndTriggered = false;

	public Mission02Startup()
	{
		// Each entry pairs a localisation key, a completion check and a hint drawer, and the list
		// is handed to the base class as `_goals`.
		List<Goal> goals = new List<Goal>();
		goals.Add(new Goal() { loca = BUSLocaKeys.mission_02_GoalA, processor = goalDriveFirstRoute, hintDrawer = hintDriveFirstRoute } );
		goals.Add(new Goal() { loca = BUSLocaKeys.mission_02_GoalB, processor = goalPaintJob, hintDrawer = hintPaintJob } );
		goals.Add(new Goal() { loca = BUSLocaKeys.mission_02_GoalC, processor = goalExtendAndDriveRoute, hintDrawer = hintExtendAndDriveRoute } );
		goals.Add(new Goal() { loca = BUSLocaKeys.mission_02_GoalD, processor = goalAddDecal, hintDrawer = hintAddDecal } );
		
		_goals = goals;
	}
	
	public override GARRETRALocaKey getTitleLoca()
	{
		return BUSLocaKeys.mission_02_Title;
	}

	public override GARRETRALocaKey getDescriptionLoca()
	{
		return BUSLocaKeys.mission_02_Description;
	}

	public override GARRETRALocaKey getRewardLoca()
	{
		return BUSLocaKeys.mission_02_Reward;
	}

	public override void onMissionStart()
	{
		MissionSystem.StartCoroutine(delayedTriggerDialogs());
	}
	
	private IEnumerator delayedTriggerDialogs()
	{
		// Holds the briefing back for five seconds after the mission starts.
		yield return MissionSystem.WaitForSecondsRT(5.0f);

		triggerDialogs(new GARRETRALocaKey[] { BUSLocaKeys.vo_mission_02_BriefStart0, BUSLocaKeys.vo_mission_02_BriefStart1, BUSLocaKeys.vo_mission_02_BriefStart2, BUSLocaKeys.vo_mission_02_BriefStart3, BUSLocaKeys.vo_mission_02_BriefStart4 });
	}
	
	protected override void onMissionEnd()
	{
		if (!_missionEndTriggered)
		{
			// Only the last returned dialog gets the end callback, so the whole sequence is judged
			// by whether its final line finished.
			List<VoiceOverSystem.DialogInfo> dlgs = triggerDialogs(new GARRETRALocaKey[] { BUSLocaKeys.vo_mission_02_BriefEnd0, BUSLocaKeys.vo_mission_02_BriefEnd1 });
			if (dlgs != null && dlgs.Count > 0 && dlgs.last() != null)
				dlgs.last().registerOnEnd(onEndDialogsDone);
			// Marks the sequence as started, so further calls do nothing until onEndDialogsDone
			// resets the flag.
			_missionEndTriggered = true;
		}
	}
	
	private void onEndDialogsDone(VoiceOverSystem.DialogInfo dlg)
	{
		if (dlg != null)
		{
			// Unregisters first, so the handler runs once for each registration.
			dlg.unregisterOnEnd(onEndDialogsDone);
			
			// Only a dialog that fully played counts; an aborted one leaves the mission open.
			if (dlg.getState() == VoiceOverSystem.DialogInfo.State.HasPlayed)
			{
				MissionSystem.StartCoroutine(grantFreeBus());
				// The base end logic runs only here, after the closing dialogs have played and the
				// reward coroutine has started.
				base.onMissionEnd();
			}
			else
			{
				Debug.LogWarning("Mission end dialogs were aborted!");
				_missionEndTriggered = false;
			}

		}
		else
		{
			Debug.LogError("DialogInfo in Mission.onEndDialogsDone was null!");
			_missionEndTriggered = false;
		}
	}
	
	private IEnumerator grantFreeBus()
	{
		// The coroutine yields until the synced operation finishes. The mission02RewardReceived
		// flag lets the bus be bought at most once, even if the end sequence runs again.
		yield return MissionSystem.StartCoroutine(getCompany().performSyncedOperation(() => 
		{
			if (!getCompanyData().mission02RewardReceived)
			{
				getCompany().buyBus(Config.data.mission02rewardBusID, true);
				getCompanyData().mission02RewardReceived = true;
			}
		}));
	}

	//DRIVE ROUTE
	private bool goalDriveFirstRoute()
	{
		if (getCompany() == null || getCompanyData() == null)
			return false;

		// With no routes the goal cannot complete. It starts default-route creation unless that is
		// already running and reports false for this poll.
		if (getCompanyData().busRoutes.Count == 0)
		{
			if (!_isCreatingRoute)
				MissionSystem.StartCoroutine(createDefaultRouteIfNoRoutes());
				
			return false;
		}

		// The goal is met once any non-null route reports that it was driven at least once.
		if (getCompanyData().busRoutes.Contains(x => x != null && x.wasDrivenOnce()))
			return true;
		
		return false;
	}
	
	private void hintDriveFirstRoute()
	{
		if (getCompanyData() == null)
			return;

		// Draws nothing until a route exists, for example while the default route is still being
		// created.
		if (getCompanyData().busRoutes.Count == 0)
			return;
			
		// When this returns true, its hint toward the route tab is the only one drawn this time.
		// The steps below assume the route state is shown.
		if (switchToTabletState(typeof(TabletMenuRouteState), TabletMenu.routeButton.transform))
			return;
		
		TabletMenuRouteState routeState = TabletMenu.getCurrentState() as TabletMenuRouteState;
		
		// No hint is drawn while a route is being edited or job offers are shown.
		if (routeState == null || routeState.inEditMode() || routeState.inJobOfferMode()) 
			return;
			
		// If no route matches the selected ID, the first route's list entry is hinted for
		// selection. Otherwise the drive button is hinted.
		Company.CompanyData.RouteInfo selectedRoute = getCompanyData().busRoutes.Find(x => x != null && x.ID == routeState.getSelectedRouteID());
		if (selectedRoute == null)
		{
			selectedRoute = getCompanyData().busRoutes.first(false);
			
			if (selectedRoute == null)
				return;

			RouteListElement el = routeState.getRouteListElement(selectedRoute.ID);
			
			if (el != null)
				drawHint(el.transform, BUSLocaKeys.ui_tut_clickToSelect);
		}
		else
		{
			drawHint(routeState.driveRouteButton.transform);
		}
	}

	//PAINT JOB
	private bool goalPaintJob()
	{
		if (getCompany() == null || getCompanyData() == null)
			return false;

		// The goal is met when any owned bus has a customization whose main colour alpha is zero
		// or more.
		return getCompanyData().ownedBusses.Contains(x => x != null && x.customization != null && x.customization.mainColor.a >= 0);
	}
	
	private void hintPaintJob()
	{
		if (hintEnterCustomization())
			return;

		TabletMenuBusCustomizationState customizationState = TabletMenu.getCurrentState() as TabletMenuBusCustomizationState;
		if (customizationState == null)
			return;

		// The paint tab button is hinted first; once on that tab, the confirm button is hinted
		// with a prompt to choose a colour.
		if (customizationState.getCurrTab() != TabletMenuBusCustomizationState.CustomizationTab.Paint)
		{
			drawHint(customizationState.getPaintJobButton());
			return;
		}
		
		drawHint(customizationState.getConfirmButton(), BUSLocaKeys.ui_tut_chooseColorAndConfirm);
	}
	
	//EXTEND & DRIVE ROUTE
	private bool routeWasExtended(Company.CompanyData.RouteInfo route, IList<int> referenceRoute)
	{
		// A route counts as extended only if it has more stops than the reference. For example, 6
		// stops against a 5-stop reference is true, while 5 against 5 is false. Any null argument
		// or null stop list gives false.
		return referenceRoute != null && route != null && route.route != null && route.route.Count > referenceRoute.Count;
	}
	
	private bool routeWasExtendedAndDriven(Company.CompanyData.RouteInfo route, IList<int> referenceRoute)
	{
		return routeWasExtended(route, referenceRoute) && route.wasDrivenOnce();
	}
	
	private bool goalExtendAndDriveRoute()
	{
		if (getCompany() == null || getCompanyData() == null)
			return false;
			
		if (getCompanyData().busRoutes.Count == 0)
		{
			if (!_isCreatingRoute)
				MissionSystem.StartCoroutine(createDefaultRouteIfNoRoutes());
				
			return false;
		}

		// The goal is met when some route is both longer than the predefined route and has been
		// driven once.
		return getCompanyData().busRoutes.Contains(x => routeWasExtendedAndDriven(x, Config.data.getmission02ApredefinedRoute()));
	}
	
	private void hintExtendAndDriveRoute()
	{
		if (!getCompany() || getCompanyData() == null)
			return;
			
		if (getCompanyData().busRoutes.Count == 0)
			return;
			
		if (switchToTabletState(typeof(TabletMenuRouteState), TabletMenu.routeButton.transform))
			return;
		
		TabletMenuRouteState routeState = TabletMenu.getCurrentState() as TabletMenuRouteState;
		
		if (routeState == null || routeState.inJobOfferMode()) 
			return;
		
		// These are the routes already longer than the predefined one; they decide whether to hint
		// editing or driving.
		var extendedRoutes = getCompanyData().busRoutes.FindAll(x => routeWasExtended(x, Config.data.getmission02ApredefinedRoute()));
		if (extendedRoutes.Count == 0)
		{
			if (!routeState.inEditMode())
			{
				// The loop breaks after the first non-null route, so only that route's edit button
				// is hinted.
				foreach (Company.CompanyData.RouteInfo info in getCompanyData().busRoutes)
				{
					if (info == null)
						continue;

					RouteListElement el = routeState.getRouteListElement(info.ID);
					
					if (el != null)
						drawHint(el.getEditButton(), BUSLocaKeys.ui_tut_clickToEdit, offset: new Vector3(-25, -30, 0));
						
					break;
				}
			}
			else
			{
				Company.CompanyData.RouteInfo curRoute = routeState.getEditingRoute();
				
				if (!routeWasExtended(curRoute, Config.data.getmission02ApredefinedRoute()))
				{
					// Finds the first Suburban bus stop not yet on the edited route. If there is
					// no such stop or no transform for it, the hint has no target and is moved by
					// (250, 50) instead.
					BusStopIDData.Item stopData = BusStopID.data.busstops.Find(x => !curRoute.route.Contains(x.id) && (District)x.district.enumValue == District.Suburban);
					Transform stop = stopData == null ? null : routeState.getBusStop(stopData.id);
					
					drawHint(stop, BUSLocaKeys.ui_tut_clickToAddRemoveStation, offset: (stop != null ? Vector.Zero : new Vector3(250f, 50f, 0f)));
				}
				else
				{
					// Once the edited route is longer than the reference, the save button is
					// hinted to finish editing.
					drawHint(routeState.saveRouteButton.transform, BUSLocaKeys.ui_tut_clickToEndEditing);
				}				
				
			}
		}
		else if (!routeState.inEditMode() && !routeState.inJobOfferMode())
		{
			// If the selected route is not one of the extended routes, the first extended route's
			// list entry is hinted; otherwise the drive button is.
			if (!extendedRoutes.Contains(x => x.ID == routeState.getSelectedRouteID()))
			{
				drawHint(routeState.getRouteListElement(extendedRoutes.first(false).ID).transform, BUSLocaKeys.ui_tut_clickToSelect);
			}
			else
			{
				drawHint(routeState.driveRouteButton.transform);
			}
		}
	}
	
	//ADD DECAL
	private bool goalAddDecal()
	{
		if (getCompany() == null || getCompanyData() == null)
			return false;

		// The goal is met when any owned bus has a non-null decal slot whose hasInformation
		// returns true.
		return getCompanyData().ownedBusses.Contains(bus => bus != null		&&
															bus.customization != null	&&
															bus.customization.decalSlots != null && bus.customization.decalSlots.Contains(d => d != null && d.hasInformation()));
	}
	
	private void hintAddDecal()
	{
		if (hintEnterCustomization())
			return;

		TabletMenuBusCustomizationState customizationState = TabletMenu.getCurrentState() as TabletMenuBusCustomizationState;
		if (customizationState == null)
			return;
		
		// Steps through the decal flow in order: Decals tab, then slot choice, then placement,
		// then confirm.
		if (customizationState.getCurrTab() != TabletMenuBusCustomizationState.CustomizationTab.Decals)
		{
			drawHint(customizationState.getDecalsButton());
		}
		else if (customizationState.getSelectedSlotID() == string.Empty)
		{
			drawHint(customizationState.getFirstDecalSlot(), BUSLocaKeys.ui_tut_chooseASlot);	//first slot
		}
		else if (!customizationState.wasDecalPlaced())
		{
			Transform hintTarget = null;
			bool shouldHintOnClick = true;
			bool pointerFollowsMouse = false;
			
			Vector3? moveByAmount = null;
			
			GARRETRALocaKey loca;
			
			// Hints the first step not yet done: pick a decal, then pick a colour. Once both are
			// chosen, the hint has no target and is moved by 30% of screen width and 85% of screen
			// height, which is (576, 918) on a 1920x1080 screen.
			if (customizationState.getSelectedDecalID() == string.Empty)
			{
				hintTarget = customizationState.getFirstDecal();
				loca = BUSLocaKeys.ui_tut_chooseADecal;
			}
			else if (customizationState.getSelectedColorID() == string.Empty)
			{
				hintTarget = customizationState.getFirstColor();
				loca = BUSLocaKeys.ui_tut_chooseAColor;
			}
			else
			{
				hintTarget = null;	//screen pos
				shouldHintOnClick = false;
	
				pointerFollowsMouse = true;
				moveByAmount = new Vector3(Screen.width * 0.3f, Screen.height * 0.85f, 0.0f);
				
				loca = BUSLocaKeys.ui_tut_clickOnBusToPosition;
			}

			drawHint(hintTarget, loca, offset: moveByAmount);
		}
		else
		{
			drawHint(customizationState.getConfirmButton(), BUSLocaKeys.ui_tut_clickToEndEditing);
		}
	}
	
	//HELPER
	protected Company.CompanyData.RouteInfo getDefaultRoute()
	{
		// Returns the route whose stop list areRoutesSame matches to the predefined mission route,
		// or null if none does.
		return getCompanyData().busRoutes.Find(x => BUSHelper.areRoutesSame(x.route, Config.data.getmission02ApredefinedRoute()));
	}

	/// <summary>
	/// Returns false only when the customization state is already open, so the caller can hint
	/// inside it. True tells the caller to stop. In the bus state with the my-busses toggle on, the
	/// customize button of entry 0 is hinted.
	/// </summary>
	private bool hintEnterCustomization()
	{
		if (TabletMenu.getCurrentStateContainer().getStateType() == typeof(TabletMenuBusCustomizationState))
			return false;
			
		if (switchToTabletState(typeof(TabletMenuBusState), TabletMenu.busButton.transform))
			return true;
		
		TabletMenuBusState busState = TabletMenu.getCurrentState() as TabletMenuBusState;
		if (busState != null && busState.getMyBussesButton().Element.isOn)
		{
			BusUIEntry entry = busState.getEntriesController().getUiEntry(0);
			if (entry != null)
				drawHint(entry.getCustomizeButton(), BUSLocaKeys.ui_tut_clickToCustomize);
		}
		
		return true;
	}
}
