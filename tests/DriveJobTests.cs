using System;
using System.IO;
using System.Linq;
using CyriTec;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// A drive from the start: start it from the route page, the cockpit, the tablet, the end and the tick, weather, radio,
// the session menu, the demo, the developer shortcuts and the tutorial's drive.
[Collection("Host")]
public class DriveJobTests
{
	static Company company { get { return Object.FindObjectOfType<Company>(); } }
	static Company.CompanyData data { get { return company.getCompanyData(); } }
	static TabletMenuStateMachine tablet { get { return TabletMenuStateMachine.inst; } }

	/// <summary>A new company in management (the tutorial declined), with an active mod of these types; the test's body, then the folder is deleted.</summary>
	static void inManagement(string name, Action body, params string[] mods)
	{
		string folder = Play.newData();
		try
		{
			foreach (string type in mods) mod(folder, type);
			Play.start(folder, name);
			Play.answer("dlg_tutorial", "buttonNo");
			Play.until(() => Play.state<CompanyManagementController>() != null && tablet.getCurrentState() != null, "management");
			body();
			Assert.Equal("", Play.errors());
		}
		finally
		{
			// The run's objects go as at the end of a process, before the next start makes the statics fresh.
			UnityEngine.Host.reset();
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}

	/// <summary>A mod pack's mod of this type, active (its .ini as tests/MenuJobTests.cs writes one), its files two songs of one second.</summary>
	static void mod(string folder, string type)
	{
		string files = Path.Combine(folder, "Modding", "Pack", "Mod", "Data", "Files");
		Directory.CreateDirectory(files);
		File.WriteAllText(Path.Combine(files, "..", type + ".ini"), "[General]\nName=Mod\nActive=1\nBaseFolder=Files\n");
		// A .wav header: 44100 bytes a second (at 28), 44100 bytes of data (at 40).
		byte[] wav = System.Text.Encoding.ASCII.GetBytes("RIFF    WAVEfmt                     data    ");
		BitConverter.GetBytes(16).CopyTo(wav, 16);
		BitConverter.GetBytes(44100).CopyTo(wav, 28);
		BitConverter.GetBytes(44100).CopyTo(wav, 40);
		File.WriteAllBytes(Path.Combine(files, "one.wav"), wav);
		File.WriteAllBytes(Path.Combine(files, "two.wav"), wav);
	}

	/// <summary>The company as the next start loads it from its save.</summary>
	static Company.CompanyData restart(string name)
	{
		UnityEngine.Host.reset();
		Play.start(Play.data, name);
		return data;
	}

	/// <summary>A new company driving its first route (the one management's first mission lays out), quick start ticked.</summary>
	static void driving(string name, Action body)
	{
		inManagement(name, () =>
		{
			Drive.route();
			body();
		});
	}

	/// <summary>While driving: Menu opens the tablet's options on the session page; the page.</summary>
	static SettingsMenuSessionState sessionMenu()
	{
		Play.press(KeyCode.Escape);
		SettingsMenuSessionState page = null;
		Play.until(() => (page = Object.FindObjectOfType<SettingsMenuSessionState>()) != null && Object.FindObjectOfType<GameSessionManager>().isInNotepad(), "the session page");
		return page;
	}

	[Fact]
	public void aRouteIsDrivenWithTheCompanysBus()
	{
		// The game's dice are seeded: this seed rolls no special event (a reroute would change the route's stops).
		UnityEngine.Random.seed = 1;
		inManagement("Drive Busses", () =>
		{
			Play.click(Scenes.field<UIButton>(Drive.openDialogue(), "driveButton"));
			Play.until(() => Play.state<PlayerController>() != null, "driving");
			Company.CompanyData.RouteInfo route = data.busRoutes.Single();
			Assert.Equal(route.ID, Registry.Session.activeRouteID);
			Assert.False(Registry.Session.quickStart || Registry.Session.reverseDrive);
			Assert.True(route.isBeingDriven(true));
			Assert.Equal(route.route, Enumerable.Range(0, Registry.Session.activeRoute.getStopCount()).Select(i => Registry.Session.activeRoute.getStop(i).busstopID));
			Assert.Equal(route.ID, company.getTickData().routeID);
			Assert.False(Registry.inManagementMode);
			// Without quick start the company's bus and its driver wait at the garage.
			Bus bus = Registry.spawnedBusses.Single();
			Assert.Equal(data.ownedBusses.Single().ID, bus.ID);
			CompanyGarage garage = Registry.Session.activeRoute.getStartingGarage();
			Assert.Equal(garage.getBusSpawnPointPosition(0, false), bus.getPosition());
			Assert.Equal(garage.getPlayerSpawnPoint().position, Registry.player.getPosition());
			Assert.Null(Registry.player.getDrivenVehicle());
		});
	}

	[Fact]
	public void aDriveCancelledInItsDialogueLeavesTheRouteFree()
	{
		inManagement("Cancel Busses", () =>
		{
			Play.click(Scenes.field<UIButton>(Drive.openDialogue(), "cancelButton"));
			Play.wait(1);
			Assert.False(data.busRoutes.Single().isBeingDriven(true));
			Assert.NotNull(Play.state<CompanyManagementController>());
		});
	}

	/// <summary>The company's data changed as the game's own methods change it, in a synced operation.</summary>
	static void change(Action action)
	{
		company.StartCoroutine(company.performSyncedOperation(action));
		Play.wait(0.5f);
	}

	/// <summary>On the route page: the first route's Drive pressed, the refusal with this title confirmed.</summary>
	static void refused(string title)
	{
		Play.click(tablet.routeButton);
		Play.click(Object.FindObjectOfType<RouteListElement>());
		Play.click(Object.FindObjectOfType<TabletMenuRouteState>().driveRouteButton);
		Play.answer(title, "buttonOkYes");
		Assert.Null(Object.FindObjectOfType<DriveDialogue>());
	}

	[Fact]
	public void theDriveChecksRefuseALockedRouteMoreDriversThanBussesTooFewStopsNoBusAndBankruptcy()
	{
		inManagement("Refused Busses", () =>
		{
			Company.CompanyData.RouteInfo route = data.busRoutes.Single();
			change(() => company.lockBusRoute(route.ID));
			refused("dlg_routeStillLocked_title");
			// The refusal opens the locked route for editing; cancel frees it.
			Play.click(Object.FindObjectOfType<TabletMenuRouteState>().cancelRouteButton);
			Play.wait(0.5f);
			change(() =>
			{
				foreach (int driver in data.availableDrivers.Take(2).ToList())
				{
					company.hireDriver(driver);
					route.assignedDrivers.Add(driver);
				}
			});
			refused("dlg_moreDriverThanBusses_title");
			change(() => { route.assignedDrivers.Clear(); route.route.RemoveAt(2); });
			refused("dlg_routeActionImpossible_title");
			change(() => route.route.Add(2));
			company.StartCoroutine(company.sellBus(data.ownedBusses.Single().ID));
			Play.wait(0.5f);
			refused("dlg_noBusses_title");
			// Realistic bankruptcy past the debt limit with two buses or fewer: the game is over.
			change(() => { data.realisticBankruptcy = true; company.addCompanyMoney(-500000); });
			refused("dlg_gameOver_title");
			Play.until(() => UnityEngine.Application.loadedLevelName == Scenes.mainMenu, "the main menu");
		});
	}

	[Fact]
	public void theCockpitsKeysWorkTheBus()
	{
		driving("Cockpit Busses", () =>
		{
			Bus bus = (Bus)Registry.player.getDrivenVehicle();
			// The key springs back from the starter to the run position, the engine running.
			Play.wait(1);
			int light = bus.getVehicleLightState();
			Assert.True(bus.getIgnitionState() == bus.getIgnitionMaxState() - 1 && bus.isEngineRunning());
			// The ignition turned back to 1 stops the engine; the engine button cannot start it there.
			foreach (KeyCode key in new[] { KeyCode.Alpha1, KeyCode.Alpha3, KeyCode.B, KeyCode.P, KeyCode.G, KeyCode.L, KeyCode.J, KeyCode.Z, KeyCode.H, KeyCode.H, KeyCode.PageDown, KeyCode.I })
				Play.hold(key);
			Assert.True(bus.areDoorsOpen(Bus.DoorType.Front) && bus.areDoorsOpen(Bus.DoorType.Rear) && !bus.areDoorsOpen(Bus.DoorType.Mid));
			Assert.True(bus.isKneeling());
			Assert.False(bus.getBusstopBrake());
			Assert.Equal(1f, bus.getPermaHandbrakeInput());
			Assert.NotEqual(light, bus.getVehicleLightState());
			Assert.True(bus.areWarningLightsOn() && bus.cruiseControlEnabled());
			Assert.Equal(2, company.getTickData().hornUseCount);
			Assert.Equal(1, bus.getIgnitionState());
			Assert.False(bus.isEngineRunning());
		});
	}

	[Fact]
	public void aReversedRouteIsPlayedToItsEndAndConfirmTicksIt()
	{
		Steamworks.SteamTestControl.reset();
		// The game's dice (passengers, their stops, the in-bus events, traffic) are seeded, so a run repeats (this seed jams no
		// door and puts a car in a stop's bay).
		UnityEngine.Random.seed = 11;
		inManagement("Tick Busses", () =>
		{
			long money = data.money;
			float reputation = data.reputation;
			// Reverse ticked in the drive dialogue: the route runs from its last stop to its first, each stop on the other side of the street.
			DriveDialogue dialogue = Drive.openDialogue();
			Play.click(Scenes.field<UIToggle>(dialogue, "reverseButton"));
			Drive.start(dialogue);
			BusRouteRuntime route = Registry.Session.activeRoute;
			Assert.True(Registry.Session.reverseDrive);
			Assert.Equal(Enumerable.Reverse(data.busRoutes.Single().route), Enumerable.Range(0, route.getStopCount()).Select(i => route.getStop(i).busstopID));
			Assert.All(Enumerable.Range(0, route.getStopCount()), i => Assert.Equal(-1f, route.getStop(i).busstop.getOnStreetForwardFactor()));
			Bus bus = (Bus)Registry.player.getDrivenVehicle();
			Play.hold(KeyCode.H);
			// Confirm ends nothing while the route is not completed.
			Play.press(KeyCode.Return);
			Play.wait(1);
			Assert.NotNull(Play.state<PlayerController>());
			// Every stop served in turn (a car in one's bay honked away first); at the last one every rider gets off, which
			// completes the route.
			for (int i = 0; i < route.getStopCount(); i++)
			{
				if (Object.FindObjectsOfType<VehicleNPC>().Any(v => v.hasBehavior<VehicleBlockingStopAI>())) honkAway(bus, route.getNextStop().busstop);
				serveNextStop(bus);
				leaveStop();
			}
			Play.until(() => Registry.Session.routeCompleted, "the route completed");
			Assert.Equal(0, bus.GetComponent<SmartBus>().getPassengerCount());
			Assert.Equal(route.getStopCount(), company.getTickData().busStopStops);
			Play.press(KeyCode.Return);
			Play.until(() => Play.state<CompanyManagementController>() != null, "management");
			Play.until(() => Object.FindObjectOfType<TickCompletedDialogue>() != null, "the tick completed dialogue");
			Assert.Equal(1, data.ticksPassed);
			Assert.NotEqual(money, data.money);
			Assert.True(data.reputation > reputation);
			Assert.Equal(2, data.lastTickData.hornUseCount);
			Assert.Equal(2, data.totalHornUseCount);
			Assert.Equal(data.ticksPassed - 1, data.busRoutes.Single().lastTimeDriven);
			Assert.Equal((int)data.money, Drive.myScore("RichestPlayers_sp"));
			DateTime now = SteamManager.getCurrentSteamTime();
			Assert.Equal((int)data.reputation, Drive.myScore("Startups_" + now.Year + "_" + now.Month + "_sp"));
			// The dialogue lists the player on its friends' and global boards.
			Play.until(() => Object.FindObjectsOfType<UILeaderboardEntry>().Length == 2, "the dialogue's leaderboards");
			Assert.Equal(1, restart("Tick Busses").ticksPassed);
		});
	}

	[Fact]
	public void noScoreIsPostedWhileATrafficModIsActive()
	{
		Steamworks.SteamTestControl.reset();
		inManagement("Traffic Busses", () =>
		{
			Drive.route();
			// A ticket sold, as the cashier books it: the drive earns something for the earnings board.
			company.earnTickMoney(12f, Company.TickData.Event.Ticket);
			Drive.finish();
			TickCompletedDialogue dialogue = null;
			Play.until(() => (dialogue = Object.FindObjectOfType<TickCompletedDialogue>()) != null, "the tick completed dialogue");
			Assert.True(Scenes.field<GameObject>(dialogue, "modNotice").activeSelf);
			DateTime now = SteamManager.getCurrentSteamTime();
			int week = SteamManager.inst.getBiWeeklyWeekNumber();
			Assert.NotEqual(0, SteamManager.inst.BiWeeklyEarningsScore);
			foreach (string board in new[] { "RichestPlayers_sp", "Startups_" + now.Year + "_" + now.Month + "_sp", "TopEarners_" + now.Year + "_" + week + "_" + (week + 1) })
				Assert.Equal(0, Drive.myScore(board));
		}, "Traffic");
	}

	[Fact]
	public void theTickPaysAdsAndRouteIncomeAndChargesSalariesMaintenanceAndDebtInterest()
	{
		driving("Rules Busses", () =>
		{
			Company.CompanyData.BusInfo bus = data.ownedBusses.Single();
			Company.CompanyData.RouteInfo route = data.busRoutes.Single();
			int driverID = data.availableDrivers[0];
			Company.CompanyData.DriverInfo driver = data.driverPool.Find(d => d.ID == driverID);
			long salary = driver.costPerTick, income = Mathf.RoundToInt(driver.efficiency * 10000);
			// An ad on the bus, a driver hired onto the route with its best result, the company 50 000 in debt.
			company.StartCoroutine(company.performSyncedOperation(() =>
			{
				bus.customization.adSlots[0].pos = Vector3.zero;
				bus.customization.adSlots[0].textureID = Config.data.getAdTextures(true).Keys.First();
				company.hireDriver(driverID);
				route.assignedDrivers.Add(driverID);
				route.bestMoney = 10000;
				route.bestReputation = 40;
				company.addCompanyMoney(-300000);
			}));
			Play.wait(1);
			Assert.Equal(-50000, data.money);
			Play.press(KeyCode.F2);
			Play.until(() => Object.FindObjectOfType<TickCompletedDialogue>() != null, "the tick completed dialogue");
			Assert.Equal(new long[] { 500, -salary, -bus.costPerTick, income, -50000 / 15 }, data.lastCompanyMoneyEvents.Select(e => e.amount));
			Assert.Equal(-50000 + 500 - salary - bus.costPerTick + income - 50000 / 15 + data.lastTickData.moneyEarn - data.lastTickData.moneyLoss, data.money);
		});
	}

	[Fact]
	public void theTabletOpensOnTheMapShowsTheBalanceAndClosesBackToTheDrive()
	{
		driving("Tablet Busses", () =>
		{
			// A ticket sold, as the cashier books it.
			company.earnTickMoney(12f, Company.TickData.Event.Ticket);
			Play.hold(KeyCode.M);
			// The press that opened the tablet does not close it again.
			Play.until(() => Object.FindObjectOfType<GameSessionManager>().isInNotepad() && tablet.getCurrentState() is TabletMenuMapState, "the tablet's map");
			Assert.Equal(0.001f, Time.timeScale);
			// The map marks the next stop.
			Play.until(() => Scenes.field<RectTransform>(tablet.getCurrentState(), "_routeStopsContainer").GetComponentsInChildren<BusstopButton>(true).Length == 1, "the next stop on the map");
			Assert.Equal(Registry.Session.activeRoute.getNextStop().busstopID, Scenes.field<RectTransform>(tablet.getCurrentState(), "_routeStopsContainer").GetComponentsInChildren<BusstopButton>(true)[0].getBusstopID().getID());
			Assert.True(tablet.balanceButton.Element.interactable && !tablet.routeButton.Element.interactable);
			Play.click(tablet.balanceButton);
			TabletMenuBalanceState balance = (TabletMenuBalanceState)tablet.getCurrentState();
			float duration = BusRouteRuntime.calcRouteDuration(Registry.Session.activeRoute.getRawRoute());
			Assert.Equal(Company.extrapolatMoneyPerTick(12f, duration).toCurrency(), Scenes.field<Text>(Scenes.field<MoneyEntriesController>(balance, "moneyEntries"), "_sum").text);
			Assert.Equal(1, Scenes.field<Component>(balance, "moneyEntries").GetComponentsInChildren<MoneyRepEntry>().Length);
			Assert.Equal(company.getTickData().getReputationPercentage(true), Scenes.field<Slider>(balance, "reputation").value);
			Play.hold(KeyCode.M);
			Play.until(() => Play.state<PlayerController>() != null, "driving again");
			Assert.Equal(1f, Time.timeScale);
			Assert.False(tablet.uiContainer.activeSelf);
		});
	}

	[Fact]
	public void theSessionMenuResumesResetsTheBusLeavesForManagementAndTheMainMenu()
	{
		driving("Session Busses", () =>
		{
			Bus bus = (Bus)Registry.player.getDrivenVehicle();
			Play.click(Scenes.field<UIButton>(sessionMenu(), "resumeGameButton"));
			Play.until(() => Play.state<PlayerController>() != null, "driving again");
			// The bus off the road (as physics leaves it): reset puts it back on a lane.
			Vector3 onLane = bus.getPosition();
			bus.setPosition(onLane + bus.getStrafeDirection() * 30f);
			Play.click(Scenes.field<UIButton>(sessionMenu(), "resetBusButton"));
			Play.until(() => Vector3.Distance(bus.getPosition(), onLane) < 5f && Play.state<PlayerController>() != null, "the bus back on the street");
			long money = data.money;
			// No to leaving keeps the drive; Yes goes back to management without a payout.
			Play.click(Scenes.field<UIButton>(sessionMenu(), "backToManagement"));
			Play.answer("dlg_returnToManagement_title", "buttonNo");
			Assert.True(Object.FindObjectOfType<GameSessionManager>().isInNotepad());
			Play.click(Scenes.field<UIButton>(Object.FindObjectOfType<SettingsMenuSessionState>(), "backToManagement"));
			Play.answer("dlg_returnToManagement_title", "buttonOkYes");
			Play.until(() => Play.state<CompanyManagementController>() != null, "management");
			Play.wait(1);
			Assert.Equal(0, data.ticksPassed);
			Assert.Equal(money, data.money);
			Assert.Null(Object.FindObjectOfType<TickCompletedDialogue>());
			Drive.route();
			Play.click(Scenes.field<UIButton>(sessionMenu(), "toMainMenuButton"));
			Play.answer("dlg_returnToManagement_title", "buttonOkYes");
			Play.until(() => UnityEngine.Application.loadedLevelName == Scenes.mainMenu, "the main menu");
		});
	}

	[Fact]
	public void eachDriveSetsAWeightedWeatherAndItsTireFriction()
	{
		// The game's dice are seeded: this seed rolls rain.
		UnityEngine.Random.seed = 19;
		driving("Weather Busses", () =>
		{
			WeatherSystem weather = Object.FindObjectOfType<WeatherSystem>();
			// The rain drops show in the rain, though management's weather had hidden them.
			Assert.Equal(WeatherSystem.Weather.Rain, weather.getCurrentWeather());
			Assert.True(weather.transform.Find("RainDrops").gameObject.activeSelf);
			WeatherSystem.WeatherEntry entry = weather.getWeatherEntries().Find(e => e.weather == weather.getCurrentWeather());
			Assert.True(entry.weight > 0);
			Assert.Equal(entry.tireFriction, Registry.spawnedBusses.Single().getCarControl().tireFriction);
			// The weather's own camera renders; the others stay off.
			Assert.Same(entry.camera, GARRETRACamera.main);
			Assert.Equal(1, weather.getWeatherEntries().Count(e => e.camera.gameObject.activeSelf));
		});
	}

	/// <summary>Toggle QuickMenu, the row of the control in reach with this action clicked, the menu closed again.</summary>
	static void quickMenu(string action)
	{
		if (!QuickMenuController.inst.isMenuShowing()) Play.press(KeyCode.Tab);
		QuickMenuItem row = null;
		Play.until(() => (row = Object.FindObjectsOfType<QuickMenuItem>().FirstOrDefault(r => Scenes.field<Text>(r, "itemLabel").text == action)) != null, "the quick menu's " + action);
		Play.click(row.getButton());
		Play.wait(0.5f);
		if (QuickMenuController.inst.isMenuShowing()) Play.press(KeyCode.Tab);
	}

	[Fact]
	public void theRadioPlaysAndSkipsSongsAndTheMusicFollowsTheGame()
	{
		Steamworks.SteamTestControl.setOwned(443430, true);
		int skipped = 0;
		Action<GameObject> onSkip = go => skipped++;
		Messenger<GameObject>.AddAnonymousListener(MsgEvent.onBusRadioSongSkipped, onSkip);
		try
		{
			inManagement("Radio Busses", () =>
			{
				MusicManager music = Object.FindObjectOfType<MusicManager>();
				Assert.Equal(MusicManager.MusicState.CompanyManagement, Scenes.field<MusicManager.MusicState>(music, "_scheduledChange"));
				Drive.route();
				Assert.Equal(MusicManager.MusicState.TurnedOff, Scenes.field<MusicManager.MusicState>(music, "_scheduledChange"));
				BusRadio radio = Registry.spawnedBusses[0].GetComponentInChildren<BusRadio>();
				// The default songs and the owned DLC's.
				Assert.Equal(3, Scenes.field<System.Collections.Generic.List<AudioClip>>(radio, "_radioTracks").Count);
				// Next while the radio is off skips nothing.
				quickMenu("action_radioNextTrack");
				Assert.Equal(0, skipped);
				quickMenu("action_radioOnOff");
				Assert.True(Scenes.field<bool>(radio, "_active"));
				quickMenu("action_radioNextTrack");
				Assert.Equal(1, skipped);
				Assert.Equal("", Play.errors());
				UnityEngine.Host.reset();
				Play.start(Play.data);
				Assert.Equal(MusicManager.MusicState.MainMenu, Scenes.field<MusicManager.MusicState>(Object.FindObjectOfType<MusicManager>(), "_scheduledChange"));
			});
		}
		finally
		{
			Messenger<GameObject>.RemoveAnonymousListener(MsgEvent.onBusRadioSongSkipped, onSkip);
			Steamworks.SteamTestControl.setOwned(443430, false);
		}
	}

	[Fact]
	public void withAMusicModTheRadioPlaysTheModPlaylist()
	{
		inManagement("Playlist Busses", () =>
		{
			Drive.route();
			BusRadio radio = Registry.spawnedBusses[0].GetComponentInChildren<BusRadio>();
			Assert.Equal(new[] { "one", "two" }, Scenes.field<System.Collections.Generic.List<AudioClip>>(radio, "_radioTracks").Select(c => c.name).OrderBy(n => n));
			// The first song plays out its second, then the second song plays.
			quickMenu("action_radioOnOff");
			Play.wait(1);
			Assert.Equal(1, Scenes.field<int>(radio, "_currentPlayingIndex"));
		}, "Music");
	}

	[Fact]
	public void theDeveloperShortcutsDoWhatTheCodeSays()
	{
		inManagement("Dev Busses", () =>
		{
			long money = data.money;
			int level = Mathf.FloorToInt(data.reputationLevel), districts = data.unlockedDistricts;
			Play.press(KeyCode.F6);
			Play.press(KeyCode.F7);
			Play.until(() => data.money == money + 200000 && Mathf.FloorToInt(data.reputationLevel) == level + 1, "F6's money and F7's level");
			// F8's overlay: management's cheats.
			Play.press(KeyCode.F8);
			Assert.Contains("Complete Next Goal", UnityEngine.Host.guiText);
			UnityEngine.Host.pressGUI("Unlock District");
			Play.until(() => data.unlockedDistricts == districts + 1, "a district unlocked");
			Drive.route();
			// While driving the overlay offers the drive's cheats, not management's.
			Assert.DoesNotContain("Unlock District", UnityEngine.Host.guiText);
			Assert.Contains("Spawn Wheelchair @ Next Stop", UnityEngine.Host.guiText);
			Bus bus = (Bus)Registry.player.getDrivenVehicle();
			Play.press(KeyCode.F6);
			Vector3 stop = Registry.Session.activeRoute.getNextStop().busstop.getPosition();
			Assert.InRange(Vector3.Distance(bus.getPosition(), stop), 25f, 45f);
			Play.hold(KeyCode.P);
			Assert.False(bus.getBusstopBrake());
			Play.press(KeyCode.F3);
			Play.wait(0.1f);
			Assert.True(bus.getBusstopBrake());
			PlayerController player = Play.state<PlayerController>();
			Play.press(KeyCode.F12);
			Assert.True(player.isGhostCamActive());
			Play.press(KeyCode.F12);
			Assert.False(player.isGhostCamActive());
			Play.press(KeyCode.F11);
			Assert.Single(Directory.GetFiles(Play.data, "BUS16_*.png"));
		});
	}

	[Fact]
	public void theDemoDrivesItsRouteFromItsMenuAndReturnsThere()
	{
		string folder = Play.newData();
		try
		{
			Play.start(folder);
			Config.data.isDemoVersion = true;
			var player = new MenuPlayer("Demo Busses");
			Play.until(() => { player.act(); return Object.FindObjectOfType<GameSessionManager>() != null && Play.state<DemoMenuController>() != null; }, "the demo menu");
			Play.until(() => Registry.sceneLoaderDone, "the city");
			// Menu does nothing in the demo's menu.
			Play.press(KeyCode.Escape);
			Assert.NotNull(Play.state<DemoMenuController>());
			Play.press(KeyCode.Space);
			Play.press(KeyCode.Space);
			Play.until(() => Play.state<PlayerController>() != null && Registry.player.getDrivenVehicle() != null, "the demo drive");
			Assert.Equal(new[] { 27, 28, 24, 44, 0 }, Enumerable.Range(0, Registry.Session.activeRoute.getStopCount()).Select(i => Registry.Session.activeRoute.getStop(i).busstopID));
			Assert.StartsWith("Bus " + CustomSettings.data.demoVersionBusmodel, Registry.spawnedBusses.Single().name);
			Assert.Equal(WeatherSystem.Weather.Normal, Object.FindObjectOfType<WeatherSystem>().getCurrentWeather());
			SettingsMenuSessionState session = sessionMenu();
			Assert.False(Scenes.field<UIButton>(session, "toMainMenuButton").Element.interactable || Scenes.field<UIButton>(session, "exitGameButton").Element.interactable);
			Play.click(Scenes.field<UIButton>(session, "resumeGameButton"));
			Play.until(() => Play.state<PlayerController>() != null, "driving again");
			// The route driven stop by stop: its last stop completes it, and 7 s later the notepad shows the run.
			while (Registry.Session.activeRoute.isNextStopAvailable()) toStop(Registry.Session.activeRoute.getNextStop().busstop);
			Play.until(() => Object.FindObjectOfType<GameSessionManager>().isInNotepad() && tablet.getCurrentState() is TabletMenuBalanceState, "the current run", 30000);
			Play.hold(KeyCode.M);
			Play.until(() => Play.state<DemoMenuController>() != null, "back in the demo menu");
			Assert.Equal("", Play.errors());
		}
		finally
		{
			Config.data.isDemoVersion = false;
			UnityEngine.Host.reset();
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}

	/// <summary>The driven bus moved to the stop in its direction (as physics moves it, 10 m/s), and the stop's trigger reporting it.</summary>
	static void toStop(SmartBusstop stop)
	{
		Bus bus = (Bus)Registry.player.getDrivenVehicle();
		Rigidbody body = bus.GetComponent<Rigidbody>();
		body.MoveRotation(Quaternion.LookRotation(stop.busFinder.transform.forward));
		float seconds = Vector3.Distance(body.position, stop.busFinder.transform.position) / 10f;
		UnityEngine.Host.move(body, stop.busFinder.transform.position, seconds);
		Play.wait(seconds + 0.5f);
		UnityEngine.Host.trigger(stop.busFinder.GetComponent<Collider>(), bus.GetComponentInChildren<Collider>());
		Play.wait(0.5f);
	}

	/// <summary>A car the traffic director put in the stop's bay as the doors opened at the stop before (5 % a stop): the bus
	/// driven up to 20 m before it, the horn sends it away (25 reputation) and it drives off.</summary>
	static void honkAway(Bus bus, SmartBusstop stop)
	{
		VehicleNPC car = Object.FindObjectsOfType<VehicleNPC>().Single(v => v.hasBehavior<VehicleBlockingStopAI>());
		Assert.InRange(Vector3.Distance(car.getPosition(), stop.busBayCenter.position), 0f, 1f);
		UnityEngine.Host.move(bus.GetComponent<Rigidbody>(), stop.busBayCenter.position - stop.busBayCenter.forward * 20f, 5f, stop.busBayCenter.forward);
		Play.wait(5.5f);
		Play.hold(KeyCode.H);
		Assert.False(car.hasBehavior<VehicleBlockingStopAI>());
		Assert.Contains(company.getTickData().repEvents, e => e.third == Company.TickData.Event.ClearBusstop && e.first == 25);
		// Released, the car drives off the bay (its wheels on the bay's ground).
		Play.until(() => Vector3.Distance(car.getPosition(), stop.busBayCenter.position) > 10f, "the car gone from the bay", 500);
	}

	/// <summary>The bus driven to the route's next stop; stop brake, kneeling, all doors open; the stop served until the route
	/// has moved on, those who got off are out and all who boarded are inside; all doors closed.</summary>
	static void serveNextStop(Bus bus)
	{
		SmartBus smart = bus.GetComponent<SmartBus>();
		int next = Registry.Session.activeRoute.getNextStopIndex();
		SmartBusstop stop = Registry.Session.activeRoute.getNextStop().busstop;
		toStop(stop);
		foreach (KeyCode key in new[] { KeyCode.P, KeyCode.B, KeyCode.Alpha4 })
			Play.hold(key);
		Drive.serve(stop, bus, () => Registry.Session.activeRoute.getNextStopIndex() > next && !smart.isUnboarding() && stop.getWaitingPassengerCount() == 0
			&& !smart.isCashierBusy() && Drive.allInside(bus), "the stop served");
		Play.hold(KeyCode.Alpha4);
	}

	/// <summary>Ready to drive off a stop: kneeling and stop brake off, the left indicator set.</summary>
	static void leaveStop()
	{
		foreach (KeyCode key in new[] { KeyCode.B, KeyCode.P, KeyCode.Comma })
			Play.hold(key);
	}

	/// <summary>The driver walks into the bus's cockpit (the physics step reports him inside its volume) and takes the seat.</summary>
	static void enterCockpit(Bus bus)
	{
		FirstPersonCamVolume cockpit = bus.GetComponentInChildren<FirstPersonCamVolume>();
		walkTo(cockpit.transform.position, 1.5f);
		UnityEngine.Host.trigger(cockpit.GetComponent<Collider>(), Registry.player.GetComponent<CharacterController>());
		quickMenu("action_enterCockpit");
		Play.until(() => bus.hasDriver(), "the driver in his seat");
	}

	/// <summary>Walks the driver as a player does: the mouse turns the view towards the target, W walks on until it is near.</summary>
	static void walkTo(Vector3 target, float within)
	{
		Play.until(() =>
		{
			Vector3 view = GARRETRACamera.main.transform.forward, way = target - Registry.player.getPosition();
			view.y = way.y = 0f;
			float angle = Vector3.Angle(view, way);
			UnityEngine.Host.setAxis("Mouse X", angle > 5f ? Mathf.Sign(Vector3.Cross(view, way).y) * Mathf.Min(1f, angle / 20f) : 0f);
			UnityEngine.Host.setKey(KeyCode.W, angle <= 5f && way.magnitude > within);
			return way.magnitude <= within;
		}, "the driver at " + target);
		UnityEngine.Host.setKey(KeyCode.W, false);
	}

	/// <summary>Steps until the tutorial shows the message with this key.</summary>
	static void message(string key)
	{
		// The guide walks where he is sent, as navigation moves him.
		NavMeshAgent guide = Object.FindObjectOfType<CharacterNPC>().GetComponent<NavMeshAgent>();
		Play.until(() => { UnityEngine.Host.arrive(guide); return GARRETRASingleton<NotificationSystem>.inst.getAllNotifications(NotificationType.Message).Exists(n => n.text == key); }, "the message " + key, 20000);
	}

	[Fact]
	public void theTutorialsDriveRunsItsStagesOnItsBus()
	{
		string folder = Play.newData();
		try
		{
			// The game's dice (passengers, their stops) are seeded, so a run repeats.
			UnityEngine.Random.seed = 3;
			Play.start(folder, "Tutorial Busses");
			Play.answer("dlg_tutorial", "buttonOkYes");
			Play.until(() => Play.state<PlayerController>() != null, "the tutorial");
			Assert.True(Registry.Tutorial.doingTutorial);
			Assert.False(data.tutorialDone);
			Bus bus = Registry.spawnedBusses.Single();
			Assert.Equal(WeatherSystem.Weather.Normal, Object.FindObjectOfType<WeatherSystem>().getCurrentWeather());
			Assert.Equal(6, Registry.Session.activeRoute.getStopCount());
			// The doors stay locked until the guide has brought the player to the bus.
			Assert.False(bus.GetComponentsInChildren<BusDoorInteractor>()[0].isValidFor(Registry.player));
			// Walk, look around, walk up to the guide.
			message("message_tutCharMoveControls");
			Play.hold(KeyCode.W);
			message("message_tutCharCamContros");
			UnityEngine.Host.setAxis("Mouse X", 1f);
			UnityEngine.Host.step();
			UnityEngine.Host.setAxis("Mouse X", 0f);
			message("message_tutGoToGuide");
			walkTo(Object.FindObjectOfType<CharacterNPC>().getPosition(), 6f);
			// The guide leads to the bus: open its front door from outside, get in.
			message("message_tutOpenDoorsFromOutside");
			walkTo(bus.GetComponentsInChildren<BusDoorInteractor>().Single(d => d.affectedDoors == Bus.DoorType.Front).getPosition(), 2f);
			quickMenu("action_door_Front");
			message("message_tutEnterCockpit");
			enterCockpit(bus);
			// Ignition to start, headlights, the lights inside, doors closed, parking brake off.
			message("message_tutTurnOnIgnition");
			foreach (KeyCode key in new[] { KeyCode.PageUp, KeyCode.PageUp, KeyCode.PageUp })
				Play.hold(key);
			message("message_tutTurnOnHeadlights");
			Play.hold(KeyCode.L);
			Play.hold(KeyCode.L);
			message("message_tutTurnOnInBusLights");
			foreach (string group in new[] { "Cockpit", "Cashier", "Passenger" })
				quickMenu("action_lightToggle_" + group);
			message("message_tutCloseAllDoors");
			Play.hold(KeyCode.Alpha1);
			message("message_tutReleaseParkingBrake");
			Play.hold(KeyCode.G);
			message("message_tutChangeToThirdPerson");
			Play.press(KeyCode.C);
			// Driving off to each stop in turn, halting there as it asks, the route moves on.
			message("message_tutBusControls");
			serveNextStop(bus);
			leaveStop();
			// Cruise control on as asked, then off.
			message("action_cruiseControlOn [Z]");
			Play.hold(KeyCode.Z);
			Assert.True(bus.cruiseControlEnabled());
			Play.hold(KeyCode.Z);
			serveNextStop(bus);
			leaveStop();
			// At the third stop the front doors jam as they close: the parking brake on, out of the seat, the emergency lever on,
			// the door pushed shut, the lever off, back into the seat, the parking brake off.
			serveNextStop(bus);
			Assert.True(bus.areAnyDoorsJammed());
			message("message_tutExitCockpit");
			Play.hold(KeyCode.G);
			Play.hold(KeyCode.X);
			message("message_tutUnjamDoor_leverOn");
			quickMenu("action_doorUnlock");
			message("message_tutUnjamDoor_closeDoor");
			quickMenu("action_unjam_door");
			message("message_tutUnjamDoor_leverOff");
			quickMenu("action_doorRelock");
			message("message_tutEnterCockpit");
			enterCockpit(bus);
			Play.hold(KeyCode.G);
			leaveStop();
			// The two cashier stops (a ticket sold to each who asks) and the last one.
			for (int i = 0; i < 3; i++)
			{
				serveNextStop(bus);
				leaveStop();
			}
			// Home to the garage: parking brake, ignition off, headlights off, the lights inside off, out by the front door.
			CompanyGarage garage = Registry.Session.activeRoute.getEndGarage();
			UnityEngine.Host.move(bus.GetComponent<Rigidbody>(), garage.getPosition(), Vector3.Distance(bus.getPosition(), garage.getPosition()) / 10f);
			message("message_tutEngageParkingBrake");
			Play.hold(KeyCode.G);
			message("message_tutTurnOffIgnition");
			Play.hold(KeyCode.PageDown);
			message("message_tutTurnOffHeadlights");
			Play.hold(KeyCode.L);
			message("message_tutTurnOffInBusLights");
			foreach (string group in new[] { "Cockpit", "Cashier", "Passenger" })
				quickMenu("action_lightToggle_" + group);
			message("message_tutOpenFrontDoors");
			Play.hold(KeyCode.Alpha1);
			message("message_tutExitCockpit");
			Play.hold(KeyCode.X);
			Play.until(() => Play.state<CompanyManagementController>() != null, "back in management", 20000);
			Assert.False(Registry.Tutorial.doingTutorial);
			Assert.Equal("", Play.errors());
			// Saved: the company loaded again has done its tutorial.
			Play.start(folder, "Tutorial Busses");
			Assert.True(company.getCompanyData().tutorialDone);
		}
		finally
		{
			UnityEngine.Host.reset();
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}
}
