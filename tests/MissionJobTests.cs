using System;
using System.IO;
using System.Linq;
using CyriTec;
using Steamworks;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Missions, challenges and achievements from the start. Where a goal or a challenge needs a finished drive, the
// route is driven from the route page and finished with F2 (tests/Drive.cs); management's entry ticks it.
[Collection("Host")]
public class MissionJobTests
{
	static Company company { get { return Object.FindObjectOfType<Company>(); } }
	static Company.CompanyData data { get { return company.getCompanyData(); } }
	static Company.CompanyData saved { get { return BUSSaveGamesManager.loadSaveGame(data.name).companyData; } }
	static CompanyManagementController management { get { return Object.FindObjectOfType<GameSessionManager>().getCompanyManagementController(); } }

	static void inManagement(string name, Action body)
	{
		string folder = Play.newData();
		try
		{
			Play.start(folder, name);
			Play.answer("dlg_tutorial", "buttonNo");
			Play.until(() => Play.state<CompanyManagementController>() != null && TabletMenuStateMachine.inst.getCurrentState() is TabletMenuRouteState, "management");
			body();
			Assert.Equal("", Play.errors());
		}
		finally
		{
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}

	/// <summary>Mission 02's route driven from the route page and finished with F2 (one of ten possible reputation); before the
	/// end a stop served perfectly books rep of ten more, as the stop books it. Back on the route page.</summary>
	static void drive(int rep = 0)
	{
		Drive.route();
		if (rep > 0) company.addTickReputation(rep, 10, Company.TickData.Event.PerfectBusStop);
		Drive.finish();
		Play.click(TabletMenuStateMachine.inst.routeButton);
	}

	static string[] goalLines()
	{
		return Object.FindObjectsOfType<UIMissionGoal>().Select(g => g.text.text + (g.toggle.isOn ? " done" : "")).OrderBy(s => s).ToArray();
	}

	[Fact]
	public void missionGoalsAreMetTheRewardGivenOnceAndTheNextMissionSaved()
	{
		inManagement("Mission Busses", () =>
		{
			// The first poll starts mission 02 with its predefined route; no goal is met yet.
			Play.until(() => saved.savedMission != null && saved.busRoutes.Count == 1, "mission 02 saved");
			Assert.Equal(BUSLocaKeys.mission_02_Title, saved.savedMission.mission);
			Assert.Empty(saved.savedMission.state.doneGoals);
			Assert.Equal(new[] { "mission_02_GoalA", "mission_02_GoalB", "mission_02_GoalC", "mission_02_GoalD" }, goalLines());

			drive();
			Play.until(() => saved.savedMission.state.doneGoals.Count == 1, "goal A saved");
			Assert.Equal(BUSLocaKeys.mission_02_GoalA, saved.savedMission.state.doneGoals[0]);
			Assert.Equal("mission_02_GoalA done", goalLines()[0]);
			Assert.Single(saved.ownedBusses);

			// The cheat overlay (F8) completes the rest; after the closing briefing the reward bus, then mission 03.
			Play.press(KeyCode.F8);
			UnityEngine.Host.pressGUI("Complete Mission");
			Play.until(() => saved.savedMission.mission.equals(BUSLocaKeys.mission_03_Title), "mission 03 saved", 10000);
			Assert.True(saved.mission02RewardReceived);
			Assert.Equal(2, saved.ownedBusses.Count);

			// The next start goes on with mission 03; the reward is not given again.
			Play.start(Play.data, "Mission Busses");
			Play.until(() => Play.state<CompanyManagementController>() != null, "management on the second start");
			Play.wait(2);
			Assert.Equal(BUSLocaKeys.mission_03_Title, data.savedMission.mission);
			Assert.Equal(2, data.ownedBusses.Count);
		});
	}

	/// <summary>A route over these stops, as the route page saves it, with a newly hired driver assigned and a bus bought for him; its id.</summary>
	static int route(params int[] stops)
	{
		Play.press(KeyCode.F6);
		company.buyBus("GARRETRADefaultBus_0");
		int id = company.createNewBusRoute();
		Company.CompanyData.RouteInfo r = company.getBusRoute(id);
		r.route = stops.ToList();
		r.updateLenghtAndDuration();
		int driver = data.availableDrivers[0];
		Assert.True(company.hireDriver(driver));
		r.assignedDrivers.Add(driver);
		return id;
	}

	/// <summary>The route picked on the route page and driven with this bus, clicked in the drive dialogue's list, finished with F2.</summary>
	static void driveRoute(int id, int bus = 0)
	{
		Play.click(TabletMenuStateMachine.inst.companyButton);
		Play.click(TabletMenuStateMachine.inst.routeButton);
		RouteListElement row = null;
		Play.until(() => (row = Object.FindObjectsOfType<RouteListElement>().FirstOrDefault(r => r.getRouteID() == id)) != null, "route " + id + " listed");
		Play.click(row);
		Play.click(Object.FindObjectOfType<TabletMenuRouteState>().driveRouteButton);
		DriveDialogue dialogue = Drive.dialogue();
		BusListEntry entry = null;
		Play.until(() => (entry = dialogue.GetComponentsInChildren<BusListEntry>().FirstOrDefault(e => e.getBusID() == bus)) != null, "bus " + bus + " listed");
		Play.click(entry);
		Drive.start(dialogue);
		Assert.Equal(bus, Registry.spawnedBusses[0].ID);
		Drive.finish();
	}

	static void missionSaved(GARRETRALocaKey mission)
	{
		Play.until(() => saved.savedMission.mission.equals(mission), mission + " saved", 10000);
	}

	[Fact]
	public void missions04To07AreMetByPlayWithTheShippedStopsAndBusses()
	{
		inManagement("Campaign Busses", () =>
		{
			// Missions 02 and 03 completed through the cheat overlay (F8); mission 04 unlocks Residential: its stops join the map.
			Play.until(() => saved.savedMission != null, "mission 02 saved");
			Play.press(KeyCode.F8);
			UnityEngine.Host.pressGUI("Complete Mission");
			missionSaved(BUSLocaKeys.mission_03_Title);
			UnityEngine.Host.pressGUI("Complete Mission");
			missionSaved(BUSLocaKeys.mission_04_Title);
			Play.press(KeyCode.F8);
			Play.until(() => data.unlockedDistricts == 2, "Residential unlocked");
			Play.click(TabletMenuStateMachine.inst.companyButton);
			Play.click(TabletMenuStateMachine.inst.routeButton);
			Play.until(() => Object.FindObjectsOfType<BusstopButton>().Length == 11, "Suburban's and Residential's stops on the map");
			while (data.reputationLevel < Config.data.mission04BminReputationLevel)
			{
				Play.press(KeyCode.F7);
				Play.wait(0.1f);
			}

			// 04: three routes running, one through two stops of each district and all their stops.
			Company.CompanyData.RouteInfo first = data.busRoutes[0];
			first.assignedDrivers.Add(data.availableDrivers[0]);
			company.hireDriver(first.assignedDrivers[0]);
			company.buyBus("GARRETRADefaultBus_0");
			int all = route(0, 1, 2, 3, 4, 24, 27, 28, 44, 5, 6), third = route(3, 4, 5);
			foreach (int id in new[] { first.ID, all, third }) driveRoute(id);
			missionSaved(BUSLocaKeys.mission_05_Title);

			// 05: Modern unlocked; a fast route through the three districts driven with the bendy bus, five routes running.
			Assert.Equal(3, data.unlockedDistricts);
			Play.press(KeyCode.F6);
			company.buyBus("GARRETRADefaultBus_2");
			int bendy = data.ownedBusses.Last().ID;
			int fast = route(4, 5, 6, 7), modern = route(0, 1, 5, 6, 7, 8);
			driveRoute(fast, bendy);
			driveRoute(modern);
			missionSaved(BUSLocaKeys.mission_06_Title);

			// 06: Industry unlocked; two of its stops on a route, a fast route through four districts, three modern busses.
			Assert.Equal(4, data.unlockedDistricts);
			Play.press(KeyCode.F6);
			company.buyBus("GARRETRADefaultBus_1");
			company.buyBus("GARRETRADefaultBus_1");
			int industry = route(0, 1, 5, 9, 6, 10), four = route(4, 5, 9, 7);
			driveRoute(industry);
			driveRoute(four);
			missionSaved(BUSLocaKeys.mission_07_Title);

			// 07: InnerCity unlocked; the tourist route past both sights through all five districts, and with it every stop connected.
			Assert.Equal(5, data.unlockedDistricts);
			driveRoute(route(11, 4, 8, 5, 9));
			Play.until(() => saved.allMissionsDone, "all missions done", 20000);
		});
	}

	[Fact]
	public void mission06GoalRules()
	{
		inManagement("Rule Busses 06", () =>
		{
			Play.until(() => saved.savedMission != null, "mission 02 saved");
			Play.press(KeyCode.F8);
			foreach (GARRETRALocaKey next in new[] { BUSLocaKeys.mission_03_Title, BUSLocaKeys.mission_04_Title, BUSLocaKeys.mission_05_Title, BUSLocaKeys.mission_06_Title })
			{
				UnityEngine.Host.pressGUI("Complete Mission");
				missionSaved(next);
			}
			Play.press(KeyCode.F8);
			// One Industry stop is not two; a route through the four districts without a driver has no interval; the
			// company's busses (City 12, 2008) are not modern.
			int one = route(0, 1, 5, 9, 6, 27), four = route(4, 5, 9, 7);
			int driver = company.getBusRoute(four).assignedDrivers[0];
			company.getBusRoute(four).assignedDrivers.Clear();
			driveRoute(one);
			driveRoute(four);
			Play.wait(2);
			Assert.Empty(saved.savedMission.state.doneGoals);
			// The second Industry stop and a driver: goals A and B.
			company.getBusRoute(one).route[5] = 10;
			company.getBusRoute(four).assignedDrivers.Add(driver);
			Play.until(() => saved.savedMission.state.doneGoals.Count == 2, "goals A and B");
			// Two modern busses (2012 and 2015) are too few; the third ends the mission.
			for (int i = 0; i < 4; i++) Play.press(KeyCode.F6);
			company.buyBus("GARRETRADefaultBus_2");
			company.buyBus("GARRETRADefaultBus_1");
			Play.wait(2);
			Assert.Equal(2, saved.savedMission.state.doneGoals.Count);
			company.buyBus("GARRETRADefaultBus_1");
			missionSaved(BUSLocaKeys.mission_07_Title);
		});
	}

	[Fact]
	public void fromLevel12AChallengeIsGeneratedSavedAndItsRewardPaid()
	{
		inManagement("Challenge Busses", () =>
		{
			// A seeded run: the first challenge drawn is the route rating (index 0).
			UnityEngine.Random.seed = 14;
			Play.until(() => data.busRoutes.Count == 1, "mission 02's route");
			Company.CompanyData.RouteInfo route = data.busRoutes[0];
			drive();
			while (Mathf.FloorToInt(data.reputationLevel) < 11)
			{
				Play.press(KeyCode.F7);
				Play.wait(0.1f);
			}
			// Below level 12 the route page gets no challenge.
			Play.wait(2);
			Assert.Equal(-1, saved.activeChallengeID);
			Play.press(KeyCode.F7);
			Play.until(() => saved.activeChallengeID == 0, "route rating challenge saved");
			Assert.Equal(new Vector2(0.2f, route.ID), saved.activeChallengeData);
			Assert.Equal(1, saved.lastChallengeReceived);

			// A better drive of the route meets the rating: the reward is paid and the challenge closed.
			drive(10);
			long money = data.money;
			Play.until(() => saved.prevChallengeID == 0, "challenge done");
			Assert.Equal(-1, saved.activeChallengeID);
			Assert.Equal(2, saved.lastChallengeDone);
			Assert.Equal(money + 25000, saved.money);
		});
	}

	[Fact]
	public void anAchievementIsGrantedStoredAndAnnounced()
	{
		SteamTestControl.reset();
		inManagement("Achievement Busses", () =>
		{
			var received = new System.Collections.Generic.List<string>();
			Messenger<string>.AddAnonymousListener("onAchievementReceive", received.Add);
			try
			{
				while (data.reputationLevel < 10)
				{
					Play.press(KeyCode.F7);
					Play.wait(0.1f);
				}
				Play.until(() => SteamTestControl.isStored("level10"), "level10 stored");
				Assert.Equal(new[] { "level10" }, received.FindAll(a => a.StartsWith("level")));
				Assert.False(SteamStatistics.hasAchievement("level20"));
			}
			finally
			{
				Messenger<string>.RemoveAnonymousListener("onAchievementReceive", received.Add);
			}
		});
	}

	[Fact]
	public void missionGoalRules()
	{
		inManagement("Goal Busses", () =>
		{
			Play.until(() => saved.savedMission != null, "mission 02 saved");
			Company.CompanyData.BusInfo bus = data.ownedBusses[0];
			// A later goal can be met first: the bus painted, as the customization page's confirm leaves it.
			bus.customization.mainColor = Color.red;
			Play.until(() => saved.savedMission.state.doneGoals.Count == 1, "goal B");
			Assert.Equal(BUSLocaKeys.mission_02_GoalB, saved.savedMission.state.doneGoals[0]);
			// A decal whose texture does not resolve is no decal; an extended route counts once it is driven.
			bus.customization.decalSlots[0].pos = Vector3.zero;
			data.busRoutes[0].route.Add(3);
			Play.wait(2);
			Assert.Single(saved.savedMission.state.doneGoals);
			drive();
			Play.until(() => saved.savedMission.state.doneGoals.Count == 3, "goals A and C");
			// The developer's next-goal cheat completes one goal: here the last one, and with it the mission.
			Play.press(KeyCode.F8);
			UnityEngine.Host.pressGUI("Complete Next Goal");
			Play.until(() => saved.savedMission.state.doneGoals.Count == 4, "goal D by the cheat");
			Assert.True(management.getMissionSystem().updateCurrentMission().isDone());
		});
	}

	[Fact]
	public void challengeRules()
	{
		inManagement("Rule Busses", () =>
		{
			UnityEngine.Random.seed = 14;
			Play.until(() => data.busRoutes.Count == 1, "mission 02's route");
			Company.CompanyData.RouteInfo route = data.busRoutes[0];
			drive();
			// Off the route page nothing is checked; back on it, the driven route gets its challenge.
			TabletMenuStateMachine.inst.switchTo<TabletMenuMoneyState>();
			while (data.reputationLevel < 12)
			{
				Play.press(KeyCode.F7);
				Play.wait(0.1f);
			}
			Play.wait(3);
			Assert.Equal(-1, data.activeChallengeID);
			TabletMenuStateMachine.inst.switchTo<TabletMenuRouteState>();
			Play.until(() => data.activeChallengeID == 0 && data.activeChallengeData.y == route.ID, "challenge on the driven route");
			// Ten ticks without meeting it, and it is dropped unpaid.
			for (int i = 0; i < 10; i++) drive();
			long money = data.money;
			Play.until(() => saved.activeChallengeID == -1, "challenge expired");
			Assert.Equal(money, saved.money);
			Assert.Equal(-1, saved.lastChallengeDone);
		});
	}

	[Fact]
	public void aRouteRatingChallengeWithNoRouteToRateIsShownAndDropped()
	{
		inManagement("Unrated Busses", () =>
		{
			UnityEngine.Random.seed = 14;
			Play.until(() => data.busRoutes.Count == 1, "mission 02's route");
			TabletMenuStateMachine.inst.switchTo<TabletMenuMoneyState>();
			while (data.reputationLevel < 12)
			{
				Play.press(KeyCode.F7);
				Play.wait(0.1f);
			}
			// No route was driven in the last tick, so the rating has no route: the overlay shows it all the same, and the
			// next check drops it.
			TabletMenuStateMachine.inst.switchTo<TabletMenuRouteState>();
			Play.until(() => data.activeChallengeID == 0, "route rating challenge");
			Assert.Equal(new Vector2(-1, -1), data.activeChallengeData);
			Assert.Equal(0f, management.getChallengeSystem().getCurrChallengeProgress());
			Play.until(() => saved.activeChallengeID == -1 && saved.lastChallengeReceived == 0, "challenge dropped");
		});
	}

	[Fact]
	public void achievementRules()
	{
		SteamTestControl.reset();
		inManagement("Fired Busses", () =>
		{
			var received = new System.Collections.Generic.List<string>();
			Messenger<string>.AddAnonymousListener("onAchievementReceive", received.Add);
			try
			{
				// With achievements off in the config a check that holds sets nothing: here a fired driver, as the driver page reports it.
				Config.data.enableAchievements = false;
				Messenger<GameObject>.InvokeAnonymously(MsgEvent.onDriverFired, null);
				Play.wait(4);
				Assert.False(SteamStatistics.hasAchievement("fireDriver"));
				Config.data.enableAchievements = true;
				Play.until(() => SteamTestControl.isStored("fireDriver"), "fireDriver stored");
				// A song skipped on the bus radio; each achievement is announced once, though its check keeps holding.
				Messenger<GameObject>.InvokeAnonymously(MsgEvent.onBusRadioSongSkipped, null);
				Play.until(() => SteamTestControl.isStored("skipSong"), "skipSong stored");
				Play.wait(4);
				Assert.Equal(new[] { "fireDriver", "skipSong" }, received.FindAll(a => a == "fireDriver" || a == "skipSong"));
			}
			finally
			{
				Config.data.enableAchievements = true;
				Messenger<string>.RemoveAnonymousListener("onAchievementReceive", received.Add);
			}
		});
	}
}
