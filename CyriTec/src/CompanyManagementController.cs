/*
 * Runs the company-management state of the game's state machine and prepares the drive that
 * follows it. onEntry closes the previous drive: it releases route locks, sends OnDriveSessionEnd,
 * removes spawned buses and turns off AI and LOD. It then settles the finished drive's tick, at
 * once for a single-player company or through a coroutine that waits for the Photon room for a
 * shared one, and starts the job-offer and connection polling loops. onExit stops those loops and,
 * when the next state is a PlayerController, calls setupDriveSession. That method builds the
 * route, spawns the bus and sends OnDriveSessionStart. Registry.Session route and job IDs and the
 * _driveIsOngoing flag carry state from one drive to the next entry.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each singleton reached through
/// GARRETRAFriendSingleton&lt;T&gt;.instance&lt;CompanyManagementController&gt;(this) appears here
/// as a Friend interface.
/// </summary>
public class CompanyManagementController : GameMainState, INetworkListener, GARRETRAFriendSingleton<WeatherSystem>.Friend, GARRETRAFriendSingleton<ModManager>.Friend, GARRETRAFriendSingleton<VoiceOverSystem>.Friend, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend, GARRETRAFriendSingleton<CoroutineExecutor>.Friend
{
	/// <summary>
	/// Turned off in onEntry, and given the new route and turned back on in setupDriveSession; it
	/// is used there without a null check.
	/// </summary>
	[SerializeField]
	private AIDirector aiDirector;

	/// <summary>
	/// Optional. Paused while in management and given a full update before it is unpaused for a
	/// drive.
	/// </summary>
	[SerializeField]
	private GARRETRALodSystemBase lodSystem;

	/// <summary>
	/// Optional. Off during management and on again when a drive is set up.
	/// </summary>
	[SerializeField]
	private PlayerObserver playerObserver;

	/// <summary>
	/// Found among the children in onAwake and enabled only between onEntry and onExit.
	/// </summary>
	private MissionSystem _missionSystem;

	private ChallengeSystem _challengeSystem;

	/// <summary>
	/// Holds the running checkConnection enumerator so StopCoroutine can end it; null when it is
	/// not running.
	/// </summary>
	private System.Collections.IEnumerator _connectionCheckRoutine;

	/// <summary>
	/// Holds the checkForJobOffers enumerator; it is replaced on every entry and cleared on exit.
	/// </summary>
	private System.Collections.IEnumerator _jobOfferCheckRoutine;

	/// <summary>
	/// One-shot request, cleared by whichever path first fades in after the tablet menu is shown on
	/// entry.
	/// </summary>
	private bool _scheduleFade;

	/// <summary>
	/// Set at the end of setupDriveSession, so only the entry after a drive sends
	/// OnDriveSessionEnd.
	/// </summary>
	private bool _driveIsOngoing;

	/// <summary>
	/// Reused buffer of candidate streets for the quick-start spawn; it is cleared before each use.
	/// </summary>
	private List<WeightedSet.IBaseType> _tmpWeightedSet = new List<WeightedSet.IBaseType>(8);

	/// <summary>
	/// A static buffer shared by every instance, refilled with the stop IDs for each new drive.
	/// </summary>
	private static List<int> _tmpRoute = new List<int>(16);

	public MissionSystem getMissionSystem()
	{
		return this._missionSystem;
	}

	public ChallengeSystem getChallengeSystem()
	{
		return this._challengeSystem;
	}

	/// <summary>
	/// Only sets the flag; the fade-in runs on the next onEntry, once the tablet has opened or the
	/// shared tick has finished.
	/// </summary>
	public void scheduleFade()
	{
		this._scheduleFade = true;
	}

	/// <summary>
	/// Both systems start disabled, so they run only while this state is active. A missing child
	/// component is skipped.
	/// </summary>
	protected override void onAwake()
	{
		this._missionSystem = base.GetComponentInChildren<MissionSystem>();
		if (this._missionSystem != null)
		{
			this._missionSystem.enabled = false;
		}
		this._challengeSystem = base.GetComponentInChildren<ChallengeSystem>();
		if (this._challengeSystem != null)
		{
			this._challengeSystem.enabled = false;
		}
		this._driveIsOngoing = false;
	}

	public override void onEntry(IGarretraFSMState from)
	{
		// Paired with the unregister call in onExit, so onMoneyChange fires only while in
		// management mode.
		GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).registerOnMoneyChangeCallback(new Action<long, long>(this.onMoneyChange));
		// The loop stops at the first route that is still marked as driven or still holds a lock.
		// For routes [idle, no lock], [driven], the second one sets the flag. One such route is
		// enough for unlockAllBusRoutes to run once, inside a synced operation.
		bool staleRouteFound = false;
		foreach (Company.CompanyData.RouteInfo routeInfo in GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getAllBusRoutes())
		{
			if (routeInfo == null || !routeInfo.isBeingDriven(true))
			{
				if (routeInfo != null && routeInfo.haveLock())
				{
					staleRouteFound = true;
					break;
				}
			}
			else
			{
				staleRouteFound = true;
				break;
			}
		}
		if (staleRouteFound)
		{
			// Runs as a coroutine, so the rest of onEntry continues before the unlock has
			// finished.
			base.StartCoroutine(GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).performSyncedOperation(new Action(GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).unlockAllBusRoutes)));
		}
		if (this._driveIsOngoing)
		{
			this._driveIsOngoing = false;
			// Only root objects broadcast, because BroadcastMessage already reaches every child.
			// Each object in a hierarchy therefore gets the message once.
			foreach (UnityEngine.Object uObj in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			{
				GameObject rootObject = (GameObject)uObj;
				if (!(rootObject == null) && !(rootObject.transform.parent != null))
				{
					rootObject.BroadcastMessage("OnDriveSessionEnd", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		GARRETRAFriendSingleton<VoiceOverSystem>.instance<CompanyManagementController>(this).abortAllDialogs(2147483647);
		// Lets OnEvent receive network events while in this state; onExit removes the listener.
		GARRETRAFriendSingleton<NetworkManager>.instance<CompanyManagementController>(this).addListener(this);
		if (this._missionSystem != null)
		{
			this._missionSystem.enabled = true;
		}
		if (this._challengeSystem != null)
		{
			this._challengeSystem.enabled = true;
		}
		// Pulls the server's company data before any tick below runs.
		this.updateCompany();
		// The connection watchdog runs only for a shared company.
		if (GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getCompanyData().isShared)
		{
			this.startConnectionCheckRoutine();
		}
		Registry.player.unboardVehicle(Registry.player.getPosition(), Registry.player.getForwardDirection(), true);
		// Destroys the buses spawned for the last drive, skipping destroyed entries, then empties
		// the list.
		foreach (Bus spawnedBus in Registry.spawnedBusses)
		{
			if (!(spawnedBus == null))
			{
				UnityEngine.Object.Destroy(spawnedBus.gameObject);
			}
		}
		Registry.spawnedBusses.Clear();
		this.aiDirector.enableDirectors(false);
		Registry.inManagementMode = true;
		if (this.lodSystem != null)
		{
			this.lodSystem.pause = true;
		}
		if (this.playerObserver != null)
		{
			this.playerObserver.enabled = false;
		}
		// A tick runs only when tick data exists and no tutorial is in progress; otherwise the
		// route tablet opens. A single-player tick runs at once. A shared one goes through
		// checkOnlineStateForTickExecution, which also does the fade there.
		if (GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).isTickDataAvailable() && !Registry.Tutorial.doingTutorial)
		{
			if (!GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getCompanyData().isShared)
			{
				this.executeCompanyTick();
				CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuMoneyState>().setDisplayState(TabletMenuMoneyState.DisplayState.Animated);
				CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.turnOn<TabletMenuMoneyState>();
				if (this._scheduleFade)
				{
					this._scheduleFade = false;
					GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 1f);
				}
			}
			else
			{
				base.StartCoroutine(this.checkOnlineStateForTickExecution());
			}
		}
		else
		{
			CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.turnOn<TabletMenuRouteState>();
			if (this._scheduleFade)
			{
				this._scheduleFade = false;
				GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 1f);
			}
		}
		// Cleared only after the check above, so a tutorial blocks just the one tick.
		Registry.Tutorial.doingTutorial = false;
		// Stops any earlier polling loop first, so only one checkForJobOffers runs at a time.
		if (this._jobOfferCheckRoutine != null)
		{
			base.StopCoroutine(this._jobOfferCheckRoutine);
		}
		this._jobOfferCheckRoutine = this.checkForJobOffers();
		base.StartCoroutine(this._jobOfferCheckRoutine);
	}

	/// <summary>
	/// Settles the drive that has just ended. Finish data is computed first, from
	/// Registry.Session.activeRoute. An own route (activeRouteID &gt;= 0) then calls tick(). A job
	/// offer (activeJobID &gt;= 0) books the offer and reports money, reputation, duration and
	/// reputation percentage through finishJob. If both IDs are negative, neither happens, and the
	/// leaderboards and changelog still run.
	/// </summary>
	private void executeCompanyTick()
	{
		int routeMoney;
		int routeRep;
		float routeDuration;
		// routeMoney is reused further down as the changelog's drive income.
		GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).calculateFinishData(Registry.Session.activeRoute, out routeMoney, out routeRep, out routeDuration);
		if (Registry.Session.activeRouteID >= 0)
		{
			GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).tick();
		}
		else if (Registry.Session.activeJobID >= 0)
		{
			if (Registry.Session.activeRoute == null)
			{
				UnityEngine.Debug.LogError("The active route is null, this should NEVER happen, after finishing a driver session!");
			}
			GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).tickOtherJobOfferFinishedFromTickData(Registry.Session.activeRoute);
			GARRETRAFriendSingleton<NetworkManager>.instance<CompanyManagementController>(this).finishJob(Registry.Session.activeJobID, routeMoney, routeRep, routeDuration, GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getTickData().getReputationPercentage(true));
		}
		Company.CompanyData companyData = GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getCompanyData();
		DateTime creationDate = companyData.creationDate;
		DateTime currentSteamTime = SteamManager.getCurrentSteamTime();
		bool trafficModActive = GARRETRAFriendSingleton<ModManager>.instance<CompanyManagementController>(this).isModTypeActive(ModManager.ModType.Traffic);
		// Posts to the monthly startup board only when the company was created in the current
		// Steam year and month and no traffic mod is active. The board name ends in _sp or _mp.
		// The month is appended as a plain integer, so single-digit months get no leading zero.
		if (creationDate.Year == currentSteamTime.Year && creationDate.Month == currentSteamTime.Month && !trafficModActive)
		{
			GARRETRASingleton<SteamManager>.inst.postScoreToLeaderboard(string.Concat(new object[]
			{
				"Startups_",
				currentSteamTime.Year,
				"_",
				currentSteamTime.Month,
				(!companyData.isShared) ? "_sp" : "_mp"
			}), (int)companyData.reputation);
		}
		if (!trafficModActive)
		{
			// Company money is cast to int for the richest-players board.
			GARRETRASingleton<SteamManager>.inst.postScoreToLeaderboard("RichestPlayers" + ((!companyData.isShared) ? "_sp" : "_mp"), (int)companyData.money);
		}
		// Only a shared, online company logs the drive and tells the other players. An own route
		// logs a CompletedOwnRoute entry and a job offer logs a CompletedOffer entry.
		if (GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).isSharedAndOnline())
		{
			CompanyChangelog.CompletedDrive completedDrive;
			if (Registry.Session.activeRouteID >= 0)
			{
				completedDrive = new CompanyChangelog.CompletedOwnRoute();
			}
			else
			{
				completedDrive = new CompanyChangelog.CompletedOffer();
			}
			completedDrive.driveIncome = routeMoney;
			completedDrive.companyIncome = GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getLastTickIncomeMoney();
			GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).addChangelogLine(completedDrive);
			GARRETRAFriendSingleton<NetworkManager>.instance<CompanyManagementController>(this).sendEventToPhoton(NetworkManager.EventCode.TickCompleted, null);
		}
		// Reset so the finished route does not count again on a later entry.
		Registry.Session.routeCompleted = false;
	}

	/// <summary>
	/// Retries until the Photon room is reachable. Each failed check opens the connection-issue
	/// dialog, polls every 0.2 s until it closes, then waits 3 s and checks again. Once connected,
	/// it runs the tick inside a synced operation and waits for it to finish. It then shows the
	/// money tablet and leaves the loop.
	/// </summary>
	private System.Collections.IEnumerator checkOnlineStateForTickExecution()
	{
		for (;;)
		{
			bool connectedToPhoton = GARRETRAFriendSingleton<NetworkManager>.instance<CompanyManagementController>(this).isConnectedToPhotonRoom();
			if (!connectedToPhoton)
			{
				GARRETRASingleton<DialogueManager>.inst.openConnectionIssueDialogue(new Action<ConnectionIssueDialogue.DialogueResult>(this.onCloseConnectionIssueDialogue), BUSLocaKeys.dlg_connectionIssue_title, BUSLocaKeys.dlg_connectionIssue_content__, false);
				while (GARRETRASingleton<DialogueManager>.inst.isConnectionIssueDialogueShowing())
				{
					yield return new WaitForSeconds(0.2f);
				}
			}
			else
			{
				// Yielding the started coroutine makes this coroutine wait until the synced tick
				// has completed.
				yield return base.StartCoroutine(GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).performSyncedOperation(delegate
				{
					this.executeCompanyTick();
				}));
				CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuMoneyState>().setDisplayState(TabletMenuMoneyState.DisplayState.Animated);
				CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.turnOn<TabletMenuMoneyState>();
				break;
			}
			yield return new WaitForSeconds(3f);
		}
		// Waits one frame before the scheduled fade-in starts.
		yield return null;
		if (this._scheduleFade)
		{
			this._scheduleFade = false;
			GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 1f);
		}
		yield break;
	}

	/// <summary>
	/// Starts after 5 s and then checks every 2 s. isShared is read again on every pass. It opens
	/// the dialog only when none is showing and no company join is in progress, and closes it on
	/// its own once connected. The loop never ends by itself; stopConnectionCheckRoutine or onExit
	/// stops it.
	/// </summary>
	private System.Collections.IEnumerator checkConnection()
	{
		yield return new WaitForSeconds(5f);
		for (;;)
		{
			if (GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getCompanyData().isShared)
			{
				if (!GARRETRAFriendSingleton<NetworkManager>.instance<CompanyManagementController>(this).isConnectedToPhotonRoom())
				{
					if (!GARRETRASingleton<DialogueManager>.inst.isConnectionIssueDialogueShowing() && !GARRETRASingleton<SteamManager>.inst.isJoiningCompany())
					{
						GARRETRASingleton<DialogueManager>.inst.openConnectionIssueDialogue(delegate(ConnectionIssueDialogue.DialogueResult res)
						{
							if (res == ConnectionIssueDialogue.DialogueResult.CloseCompany)
							{
								// Choosing to close the company leaves for the main menu; any
								// other result lets the loop keep checking.
								GARRETRASingleton<LevelSwitcher>.inst.loadMainMenu();
							}
						}, BUSLocaKeys.dlg_connectionIssue_title, BUSLocaKeys.dlg_connectionIssue_content__, true);
					}
				}
				else
				{
					GARRETRASingleton<DialogueManager>.inst.autocloseConnectionIssueDialogue();
				}
			}
			yield return new WaitForSeconds(2f);
		}
	}

	/// <summary>
	/// Polls every 5 s, so the first request goes out 5 s after entry. A request is sent only for a
	/// shared, online company with no retrieval already in progress.
	/// </summary>
	private System.Collections.IEnumerator checkForJobOffers()
	{
		for (;;)
		{
			yield return new WaitForSeconds(5f);
			if (GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).isSharedAndOnline() && !GARRETRAFriendSingleton<NetworkManager>.instance<CompanyManagementController>(this).isRetrievingJobOffers())
			{
				// The callback removes itself in handleCompanyJobOffersReceived, so it is
				// registered again for every request.
				GARRETRAFriendSingleton<NetworkManager>.instance<CompanyManagementController>(this).registerJobOfferReceivedCallback(new Action<List<NetworkManager.OnlineJobOffer>>(this.handleCompanyJobOffersReceived));
				GARRETRAFriendSingleton<NetworkManager>.instance<CompanyManagementController>(this).viewJobs(false, true);
			}
		}
	}

	/// <summary>
	/// Callback for the dialog opened by checkOnlineStateForTickExecution. CloseCompany leaves for
	/// the main menu. Cancel while connected refreshes the tick-complete leaderboard entries, and
	/// any other result does nothing. In every case the coroutine's loop checks the connection
	/// again afterwards.
	/// </summary>
	private void onCloseConnectionIssueDialogue(ConnectionIssueDialogue.DialogueResult res)
	{
		if (res == ConnectionIssueDialogue.DialogueResult.CloseCompany)
		{
			GARRETRASingleton<LevelSwitcher>.inst.loadMainMenu();
		}
		else if (res == ConnectionIssueDialogue.DialogueResult.ResultCancel && GARRETRAFriendSingleton<NetworkManager>.instance<CompanyManagementController>(this).isConnectedToPhotonRoom())
		{
			GARRETRASingleton<DialogueManager>.inst.refreshTickCompleteDialogueLeaderboardEntries();
		}
	}

	private void handleCompanyJobOffersReceived(List<NetworkManager.OnlineJobOffer> companyOffers)
	{
		// A new delegate for the same method and target counts as equal, so this removes the one
		// registered in checkForJobOffers.
		GARRETRAFriendSingleton<NetworkManager>.instance<CompanyManagementController>(this).unregisterJobOfferReceivedCallback(new Action<List<NetworkManager.OnlineJobOffer>>(this.handleCompanyJobOffersReceived));
		List<int> completedJobIds = GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getCompletedJobIds();
		// Keeps finished offers whose IDs are not yet among the company's completed jobs. Offers
		// {4 finished, 7 finished, 9 open} with completed [4] leave only 7.
		List<NetworkManager.OnlineJobOffer> onlineOffers = companyOffers.FindAll((NetworkManager.OnlineJobOffer x) => x.isFinished && !completedJobIds.Contains(x.jobId));
		// Dialogs open only if some offers remain and none of these dialogs is already showing.
		if (onlineOffers.Count > 0 && !GARRETRASingleton<DialogueManager>.inst.areJobOfferCompletedDialoguesShowing())
		{
			GARRETRASingleton<DialogueManager>.inst.openJobCompleteDialogues(onlineOffers);
		}
	}

	/// <summary>
	/// Frees and shows the cursor every frame. F6 and F7 act only when dev shortcuts are on in the
	/// config.
	/// </summary>
	public override void onUpdate()
	{
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
		if (Config.data.enableDevShortcuts)
		{
			if (Input.GetKeyDown(KeyCode.F6))
			{
				base.StartCoroutine(this.addCompanyMoneyCo());
			}
			if (Input.GetKeyDown(KeyCode.F7))
			{
				base.StartCoroutine(this.addCompanyRepCo());
			}
		}
	}

	/// <summary>
	/// Adds 200000 to company money inside a synced operation.
	/// </summary>
	private System.Collections.IEnumerator addCompanyMoneyCo()
	{
		yield return base.StartCoroutine(GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).performSyncedOperation(delegate
		{
			GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).addCompanyMoney(200000L);
		}));
		yield break;
	}

	private System.Collections.IEnumerator addCompanyRepCo()
	{
		yield return base.StartCoroutine(GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).performSyncedOperation(delegate
		{
			// Adds exactly the reputation that getNeededReputationToNextLevel returns for the
			// current value.
			GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).addCompanyReputation(Company.getNeededReputationToNextLevel(GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getCompanyData().reputation));
		}));
		yield break;
	}

	/// <summary>
	/// Reverses onEntry's setup. setupDriveSession runs only when the state being switched to is a
	/// PlayerController. It runs before the coroutines are stopped and the network listener is
	/// removed.
	/// </summary>
	public override void onExit()
	{
		// The null check covers the Company singleton being gone when this state is left.
		if (GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this) != null)
		{
			GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).unregisterOnMoneyChangeCallback(new Action<long, long>(this.onMoneyChange));
		}
		if (this._missionSystem != null)
		{
			this._missionSystem.enabled = false;
		}
		if (this._challengeSystem != null)
		{
			this._challengeSystem.enabled = false;
		}
		if (GARRETRASingleton<GameSessionManager>.inst.getSwitchToState() is PlayerController)
		{
			this.setupDriveSession();
		}
		if (this._connectionCheckRoutine != null)
		{
			base.StopCoroutine(this._connectionCheckRoutine);
		}
		this._connectionCheckRoutine = null;
		GARRETRAFriendSingleton<VoiceOverSystem>.instance<CompanyManagementController>(this).abortAllDialogs(2147483647);
		if (this._jobOfferCheckRoutine != null)
		{
			base.StopCoroutine(this._jobOfferCheckRoutine);
		}
		GARRETRAFriendSingleton<NetworkManager>.instance<CompanyManagementController>(this).removeListener(this);
		this._jobOfferCheckRoutine = null;
	}

	/// <summary>
	/// Builds everything the coming drive needs from Registry.Session. A route ID and a job ID are
	/// made exclusive, with a route winning over a job. The new tick is started under the player's
	/// Steam name. Stops come from the company route, the job offer or a dev fallback, and are
	/// reversed for a reverse drive. The method then picks the end station and weather, spawns the
	/// bus at the starting garage, optionally moves it for a quick start, and finally turns on LOD,
	/// observer and AI.
	/// </summary>
	private void setupDriveSession()
	{
		// Collects garbage and unloads unused assets before the drive's objects are created.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		if (Registry.Session.activeRouteID >= 0)
		{
			Registry.Session.activeJobID = -1;
		}
		else
		{
			Registry.Session.activeRouteID = -1;
		}
		if (Registry.Session.activeRouteID < 0 && Registry.Session.activeJobID < 0)
		{
			UnityEngine.Debug.LogWarning("Both activeRouteID and jobOfferID are -1. This is not valid! Go with default route!");
		}
		GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).startNewTick(Registry.Session.activeRouteID, GARRETRASingleton<SteamManager>.inst.getSteamNameForSteamID(GARRETRASingleton<SteamManager>.inst.getSteamID(), null));
		GARRETRASingleton<NotificationSystem>.inst.clearAllNotifications();
		CompanyGarage.setGaragesLocked(GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getCompanyData().unlockedGarages);
		Registry.Session.quickEnd = false;
		Registry.Session.activeRoute = null;
		List<int> routeStopIDs = null;
		// Stays -1 for a job offer, so the BusRouteRuntime gets a negative route ID in that case.
		int routeID = -1;
		if (Registry.Session.activeRouteID >= 0)
		{
			Company.CompanyData.RouteInfo busRoute = GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getBusRoute(Registry.Session.activeRouteID);
			if (busRoute != null)
			{
				routeStopIDs = busRoute.route;
				routeID = Registry.Session.activeRouteID;
				if (!busRoute.isBeingDriven(true))
				{
					UnityEngine.Debug.LogWarning("Route was not being driven before starting the drive! Doing it now.");
					// Started on the CoroutineExecutor singleton instead of this component.
					// routeID is captured by the lambda for the synced call.
					GARRETRAFriendSingleton<CoroutineExecutor>.instance<CompanyManagementController>(this).StartCoroutine(GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).performSyncedOperation(delegate
					{
						GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).setBusRouteDriven(routeID, true);
					}));
				}
			}
		}
		else if (Registry.Session.activeJobID >= 0)
		{
			routeStopIDs = new List<int>(JobOfferEntriesController.getBusStopsForID(Registry.Session.activeJobID));
		}
		// Without stops, a fixed dev route is used when dev shortcuts are on; otherwise only an
		// error is logged.
		if (routeStopIDs == null)
		{
			if (Config.data.enableDevShortcuts)
			{
				routeStopIDs = new List<int>
				{
					45,
					12,
					48
				};
			}
			else
			{
				UnityEngine.Debug.LogError("Something happened that there is no route data! Like you pressed F2 in Dev-Mode!");
			}
		}
		Registry.Session.routeCompleted = false;
		// _tmpRoute is static and reused for every drive, so it is cleared first. The reversal
		// acts on this list, not on routeStopIDs itself, so the company's stored route keeps its order.
		CompanyManagementController._tmpRoute.Clear();
		CompanyManagementController._tmpRoute.AddRange(routeStopIDs);
		if (Registry.Session.reverseDrive)
		{
			CompanyManagementController._tmpRoute.Reverse();
		}
		Registry.Session.activeRoute = new BusRouteRuntime(routeID, CompanyManagementController._tmpRoute, Registry.Session.quickStart);
		this.aiDirector.initNewRoute(Registry.Session.activeRoute);
		// The last stop of the runtime route, after any reversal, becomes the end station. Every
		// bus stop gets its flag set, so an end station from an earlier drive is cleared.
		int busstopID = Registry.Session.activeRoute.getStop(Registry.Session.activeRoute.getStopCount() - 1).busstopID;
		foreach (SmartBusstop smartBusstop in SmartBusstop.getAllBusstops())
		{
			if (!(smartBusstop == null))
			{
				smartBusstop.setEndStation(smartBusstop.getBusstopID().getID() == busstopID);
			}
		}
		// Weather is chosen before the bus exists, and tire friction is applied after each bus is
		// instantiated.
		GARRETRAFriendSingleton<WeatherSystem>.instance<CompanyManagementController>(this).setRandomWeather();
		CompanyGarage garage = Registry.Session.activeRoute.getStartingGarage();
		if (garage != null)
		{
			Transform playerSpawnPoint = garage.getPlayerSpawnPoint();
			Registry.player.setPosition(playerSpawnPoint.position);
			Registry.player.setForwardDirection(playerSpawnPoint.forward);
			if (GARRETRACamera.main != null)
			{
				GARRETRACamera.main.transform.position = Registry.player.getCameraPivotPosition();
				GARRETRACamera.main.transform.forward = playerSpawnPoint.forward;
			}
			// Candidates in order of preference: the bus picked for this drive, the company's
			// newest bus, then -1, which means a random bus. Only the first busSpawnCount entries
			// are used.
			List<int> busIDsToSpawn = new List<int>
			{
				Registry.Session.driveBusID,
				GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getNewestBusID(),
				-1
			};
			int busSpawnCount = 1;
			for (int i = 0; i < busSpawnCount; i++)
			{
				Company.CompanyData.BusInfo busInfo = null;
				int attempts = 0;
				// Up to 100 tries. A negative ID is replaced by a random bus ID. An ID the company
				// does not know, or one already used by an earlier slot, is reset to -1 and drawn
				// again. A valid, unused bus ends the loop with break.
				while (attempts++ < 100)
				{
					if (busIDsToSpawn[i] < 0)
					{
						busIDsToSpawn[i] = GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getRandomBusID();
					}
					busInfo = GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getBusInfo(busIDsToSpawn[i]);
					if (busInfo == null)
					{
						UnityEngine.Debug.LogWarning("Should only happen when starting the drive with F2: Bus with ID " + busIDsToSpawn[i] + " was not found in company, selecting a random one.");
						busIDsToSpawn[i] = -1;
					}
					else
					{
						bool busIdAlreadyUsed = false;
						for (int j = 0; j < i; j++)
						{
							if (busIDsToSpawn[j] == busIDsToSpawn[i])
							{
								busIdAlreadyUsed = true;
							}
						}
						if (busIdAlreadyUsed)
						{
							busIDsToSpawn[i] = -1;
						}
						else
						{
							break;
						}
					}
				}
				// If the loop ran out without a break, attempts is 101 here.
				if (attempts >= 100)
				{
					UnityEngine.Debug.LogWarning("Was not able to spawn a bus, because no model was found that was not the same as an already spawned one!", base.gameObject);
				}
				else if (busInfo == null)
				{
					UnityEngine.Debug.LogError(string.Format("The search for a suitable busmodel to spawn was unsuccessful! i = {0}, busTryingToSpawn = {1}", i, busIDsToSpawn[i]));
				}
				else
				{
					ConfigData.BusModel busModel = Config.data.getBusModel(busInfo.busModel);
					// Spawn slot i sets the position, which also depends on whether the model is a
					// bendy bus. The rotation faces the slot's forward direction.
					GameObject busObject = UnityEngine.Object.Instantiate(busModel.prefab, garage.getBusSpawnPointPosition(i, busModel.isBendyBus), Quaternion.LookRotation(garage.getBusSpawnPointForward(i))) as GameObject;
					Bus spawnedBus = busObject.GetComponent<Bus>();
					// Only objects with a Bus component join Registry.spawnedBusses and get the
					// company bus ID.
					if (spawnedBus)
					{
						Registry.spawnedBusses.Add(spawnedBus);
						spawnedBus.ID = busInfo.ID;
					}
					GARRETRAFriendSingleton<WeatherSystem>.instance<CompanyManagementController>(this).applyTireFrictionValues();
					BusCustomization busCustomization = busObject.GetComponent<BusCustomization>();
					// Saved customization is applied only when both the component and the data
					// exist.
					if (busCustomization != null && busInfo.customization != null)
					{
						busCustomization.apply(busInfo.customization);
					}
				}
			}
		}
		else
		{
			UnityEngine.Debug.LogError("Fatal Error! No garage has been found for the active route!");
		}
		// Quick start moves the first spawned bus onto a street that joins the intersection on the
		// far side of the first stop's street. One-way streets not running into that intersection
		// are left out, and so is the stop's own street. So are streets with no intersection at
		// their outgoing end. One of the rest is picked by weighted random choice.
		if (Registry.Session.quickStart)
		{
			BusRouteRuntime.RouteStop stop = Registry.Session.activeRoute.getStop(0);
			Street onStreet = stop.busstop.getOnStreet();
			// The intersection is looked up on the side opposite the stop's on-street forward
			// factor.
			Intersection attachedIntersection = Intersection.getAttachedIntersection(onStreet, -stop.busstop.getOnStreetForwardFactor());
			Intersection.StreetInfo stopStreetInfo = attachedIntersection.connectedStreets.Find((Intersection.StreetInfo x) => x.street == onStreet);
			this._tmpWeightedSet.Clear();
			Intersection.StreetInfo spawnStreetInfo;
			foreach (Intersection.StreetInfo candidateStreet in attachedIntersection.connectedStreets)
			{
				if (candidateStreet.street.isOneWay() && !candidateStreet.isIncomingOneWay())
				{
					continue;
				}
				if (candidateStreet == stopStreetInfo)
				{
					continue;
				}
				if (Intersection.getAttachedIntersection(candidateStreet.street, candidateStreet.outgoingForwardFactor) == null)
				{
					continue;
				}
				this._tmpWeightedSet.Add((WeightedSet.IBaseType)candidateStreet);
			}
			// If no candidate remains, selectRandom's result is treated as null, and the error
			// below leaves the bus at the garage.
			spawnStreetInfo = (WeightedSet.selectRandom(this._tmpWeightedSet) as Intersection.StreetInfo);
			if (spawnStreetInfo == null)
			{
				UnityEngine.Debug.LogError("No attached street leading to the first busstop street could be found on intersection " + attachedIntersection, attachedIntersection.gameObject);
			}
			else
			{
				Vector3 laneDirection;
				// Samples the middle of the street on the rightmost lane for traffic heading into
				// the intersection. laneDirection receives the lane direction at that point.
				Vector3 lanePosition = spawnStreetInfo.street.sampleLanePosition(spawnStreetInfo.street.getLength() * 0.5f, spawnStreetInfo.street.getRightMostLane(-spawnStreetInfo.outgoingForwardFactor), out laneDirection);
				// Flipping by the outgoing factor turns the sampled lane direction toward the
				// intersection, matching the lane picked for -outgoingForwardFactor.
				laneDirection *= -spawnStreetInfo.outgoingForwardFactor;
				Registry.spawnedBusses[0].setPosition(lanePosition, laneDirection.normalized);
				if (GARRETRACamera.main != null)
				{
					// Places the camera 12 units above the bus, looking along the bus's forward
					// direction.
					GARRETRACamera.main.transform.position = Registry.spawnedBusses[0].getPosition() + Vector.Up * 12f;
					GARRETRACamera.main.transform.forward = Registry.spawnedBusses[0].getForwardDirection();
				}
			}
		}
		if (this.lodSystem != null)
		{
			// A full LOD update before unpausing brings the new area up to date before the drive
			// begins.
			this.lodSystem.forceCompleteUpdate();
			this.lodSystem.pause = false;
		}
		if (this.playerObserver != null)
		{
			this.playerObserver.enabled = true;
		}
		foreach (UnityEngine.Object uObj in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			GameObject rootObject = (GameObject)uObj;
			if (!(rootObject == null) && !(rootObject.transform.parent != null))
			{
				rootObject.BroadcastMessage("OnDriveSessionStart", SendMessageOptions.DontRequireReceiver);
			}
		}
		// Tells the next onEntry to send OnDriveSessionEnd.
		this._driveIsOngoing = true;
		CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.turnOff();
		this.aiDirector.enableDirectors(true);
		Registry.inManagementMode = false;
		Registry.Session.isActionCamActive = false;
		Registry.Session.wasActionCamActiveOnce = false;
	}

	private void updateCompany()
	{
		GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).updateCompanyWithServerData();
	}

	/// <summary>
	/// Only event code 3 is handled. Its content dictionary is read from key 245, and entry 1 holds
	/// a Steam ID as a string. ulong.Parse throws if that string is not a number. The resolved
	/// Steam name fills the shareholder-joined dialog.
	/// </summary>
	public void OnEvent(byte eventCode, Dictionary<byte, object> eventData)
	{
		if (eventCode == 3)
		{
			Dictionary<byte, object> eventContent = (Dictionary<byte, object>)eventData[245];
			GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, Language.Get(BUSLocaKeys.dlg_shareholderJoined_title, new object[0]), Language.Get(BUSLocaKeys.dlg_shareholderJoined_content_, new object[]
			{
				GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getSteamNameFromID(ulong.Parse((string)eventContent[1]))
			}), GARRETRASingleton<DialogueManager>.inst.shareholderJoinedBanner, 600);
		}
	}

	/// <summary>
	/// Calling it again restarts the loop, and its 5 s delay, instead of running a second copy.
	/// </summary>
	public void startConnectionCheckRoutine()
	{
		if (this._connectionCheckRoutine != null)
		{
			base.StopCoroutine(this._connectionCheckRoutine);
		}
		this._connectionCheckRoutine = this.checkConnection();
		base.StartCoroutine(this._connectionCheckRoutine);
	}

	public void stopConnectionCheckRoutine()
	{
		if (this._connectionCheckRoutine != null)
		{
			base.StopCoroutine(this._connectionCheckRoutine);
		}
		this._connectionCheckRoutine = null;
	}

	/// <summary>
	/// Warns only with realistic bankruptcy on, and only when a loss takes the balance from zero or
	/// more to below zero. Total -500 after a change of -1000 means the balance was 500, so the
	/// warning shows. Total -1500 after -1000 was already -500 before, so nothing shows.
	/// </summary>
	private void onMoneyChange(long totalCurrMoney, long moneyChange)
	{
		if (!GARRETRAFriendSingleton<Company>.instance<CompanyManagementController>(this).getCompanyData().realisticBankruptcy)
		{
			return;
		}
		if (moneyChange >= 0L)
		{
			return;
		}
		if (totalCurrMoney >= 0L)
		{
			return;
		}
		if (totalCurrMoney < 0L && totalCurrMoney - moneyChange >= 0L)
		{
			// The dialog shows the configured maximum company debt as currency.
			GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_belowZeroMoneyWarning_title.localized, BUSLocaKeys.dlg_belowZeroMoneyWarning_content_.localize(new object[]
			{
				Config.data.maxCompanyDept.toCurrency()
			}), (Sprite)null, 600);
		}
	}
}
