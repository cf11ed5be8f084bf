// The start's scene builder, company management (example/): the tablet's management pages (company, routes, drivers, buses,
// statistics, online, settings/session, help), its buttons and status bar, the dialogues these pages open on the persistent
// DialogueManager, and in the city part the bus stops, the streets between them and the company garage.
using System;
using System.Reflection;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
	public static partial class Scenes
	{
		static partial void buildGameManagement()
		{
			GameObject tabletGo = s_tabletGo;
			TabletMenuStateMachine tablet = s_tablet;
			GameObject voice = template("VoiceOverSystemAudio");
			add<AudioSource>(voice);
			add<VirtualParenting>(voice);
			add<VoiceOverSystem>(obj("VoiceOverSystem", s_session)).audioPrefab = voice;
			add<UISoundController>(obj("UISoundController", s_session));
			managementDialogues();
			GameObject beacon = prefab<HintBeacon>("HintBeacon");
			set(add<HintBeaconSystem>(obj("HintBeaconSystem", tabletGo.transform.parent.gameObject)), "beaconPrefab", beacon);
			TabletMenuBusCustomizationState custom = fill(tabletGo.GetComponentsInChildren<TabletMenuBusCustomizationState>(true)[0]);
			CustomizationGarage garage = field<CustomizationGarage>(custom, "customizationGaragePrefab");
			add<Camera>(obj("Camera", garage.gameObject));
			fill(garage);

			// The pages: each a state of the tablet's machine, its prefabs as templates.
			TabletMenuMoneyState money = state<TabletMenuMoneyState>(tabletGo, "Company");
			TickCompOverviewEntriesController overview = child<TickCompOverviewEntriesController>(money, "entriesController");
			set(overview, "expenseLinePrefab", prefab<IncomeExpenseEntry>("ExpenseLine"));
			set(overview, "incomeLinePrefab", prefab<IncomeExpenseEntry>("IncomeLine"));
			set(overview, "unlockPrefab", prefab<UnlockEntry>("UnlockEntry"));
			fill(overview);
			fill(money);

			TabletMenuRouteState route = state<TabletMenuRouteState>(tabletGo, "Route");
			route.busstopElementPrefab = prefab<BusstopButton>("BusstopButton");
			route.listElementPrefab = prefab<RouteListElement>("RouteListElement");
			route.busstopListElementPrefab = prefab<BusstopListElement>("BusstopListElement");
			route.driverListElementPrefab = prefab<RouteDriverListElement>("RouteDriverListElement");
			route.garageIconPrefab = template("GarageIcon");
			route.busstopListContainer = add<GridLayoutGroup>(obj("busstopListContainer", route.gameObject)).transform as RectTransform;
			route.assignedDriverCount = add<Text>(obj("assignedDriverCount", route.gameObject));
			add<UILocalization>(route.assignedDriverCount.gameObject);
			fill(route);

			TabletMenuDriverState drivers = state<TabletMenuDriverState>(tabletGo, "Driver");
			set(child<DriverEntriesController>(drivers, "entriesController"), "_entryPrefab", prefab<DriverUIEntry>("DriverEntry"));
			fill(drivers);

			TabletMenuBusState busses = state<TabletMenuBusState>(tabletGo, "Bus");
			set(child<BusEntriesController>(busses, "entriesController"), "_entryPrefab", prefab<BusUIEntry>("BusEntry"));
			fill(busses);

			TabletMenuStatisticsState statistics = state<TabletMenuStatisticsState>(tabletGo, "Statistics");
			StatisticsMenuStateMachine statisticsMachine = machine<StatisticsMenuStateMachine>(statistics.gameObject, typeof(StatisticsCompanyStatsState));
			fill(state<StatisticsCompanyStatsState>(statisticsMachine.gameObject, "CompanyStats"));
			GameObject board = prefab<UIStatisticsLeaderboard>("StatisticsLeaderboard");
			set(board.GetComponent<UIStatisticsLeaderboard>(), "leaderboardEntryPrefab", prefab<UIStatisticsLeaderboardEntry>("LeaderboardEntry"));
			fill(board.GetComponent<UIStatisticsLeaderboard>());
			foreach (Type type in new[] { typeof(StatisticsRichestPlayersState), typeof(StatisticsStartupsState), typeof(StatisticsTopEarnersState) })
			{
				StatisticsLeaderboardState leaderboard = (StatisticsLeaderboardState)add(stateGo(statisticsMachine.gameObject, type.Name), type);
				set(leaderboard, "statsLeaderboardPrefab", board);
				fill(leaderboard);
			}
			foreach (Type type in new[] { typeof(StatisticsCompanyStatsState), typeof(StatisticsRichestPlayersState), typeof(StatisticsStartupsState), typeof(StatisticsTopEarnersState) })
				stateButton<StateButton>(statisticsMachine.gameObject, type.Name + "Button", type);

			TabletMenuOnlineState online = state<TabletMenuOnlineState>(tabletGo, "Online");
			OnlineMenuStateMachine onlineMachine = machine<OnlineMenuStateMachine>(online.gameObject, typeof(OnlineMenuShareholderState));

			TabletMenuSettingsState settings = state<TabletMenuSettingsState>(tabletGo, "Settings");
			SettingsMenuStateMachine settingsMachine = machine<SettingsMenuStateMachine>(settings.gameObject, typeof(SettingsMenuSessionState));
			set(settings, "settingsMenuStateMachine", settingsMachine);
			set(settings, "sessionStateButton", stateButton<StateButton>(settingsMachine.gameObject, "SessionButton", typeof(SettingsMenuSessionState)));
			fill(state<SettingsMenuSessionState>(settingsMachine.gameObject, "Session"));

			TabletMenuHelpState help = state<TabletMenuHelpState>(tabletGo, "Help");
			GameObject chapterButton = prefab<UIBusToggle>("HelpChapterButton");
			add<UILocalization>(obj("title", chapterButton));
			set(help, "topBarButtonPrefab", chapterButton);
			add<ToggleGroup>(help.gameObject);
			set(help, "chapterPrefab", prefab<HelpChapterVisualizer>("HelpChapter"));
			set(help, "sectionPrefab", prefab<HelpSectionVisualizer>("HelpSection"));
			set(help, "contentPrefab", prefab<HelpContentVisualizer>("HelpContent"));
			fill(help);

			// The tablet's buttons: planning buttons for management, in-game buttons for driving, shared settings and help.
			set(field<BasicMenuState.Type>(tablet.companyButton, "switchToState"), "_name", typeof(TabletMenuMoneyState).FullName);
			tablet.mapButton = stateButton<StateButton>(tabletGo, "mapButton", typeof(TabletMenuMapState));
			tablet.balanceButton = stateButton<StateButton>(tabletGo, "balanceButton", typeof(TabletMenuBalanceState));
			tablet.routeButton = stateButton<StateButton>(tabletGo, "routeButton", typeof(TabletMenuRouteState));
			tablet.driverButton = stateButton<StateButton>(tabletGo, "driverButton", typeof(TabletMenuDriverState));
			tablet.busButton = stateButton<StateButton>(tabletGo, "busButton", typeof(TabletMenuBusState));
			tablet.statisticsButton = stateButton<StateButton>(tabletGo, "statisticsButton", typeof(TabletMenuStatisticsState));
			BusSimOnlineStateButton onlineButton = stateButton<BusSimOnlineStateButton>(tabletGo, "onlineButton", typeof(TabletMenuOnlineState));
			set(onlineButton, "_onlineStateMachine", onlineMachine);
			tablet.onlineButton = onlineButton;
			tablet.settingsButton = stateButton<StateButton>(tabletGo, "settingsButton", typeof(TabletMenuSettingsState));
			tablet.infoButton = stateButton<StateButton>(tabletGo, "infoButton", typeof(TabletMenuHelpState));
			// The status bar and the mission overlay sit in the tablet's UI container, hidden with it until the tablet is turned on.
			set(tablet, "statusBar", fill(add<CompanyStatusBar>(obj("statusBar", tablet.uiContainer))));
			fill(tablet);
			GameObject overlay = obj("MissionOverlay", tablet.uiContainer);
			set(add<MissionOverlay>(overlay), "goalPrefab", prefab<UIMissionGoal>("MissionGoal"));
			add<Image>(field<UIToggle>(fill(overlay.GetComponent<MissionOverlay>()), "toggle").gameObject);
		}

		static partial void buildCityManagement(string name)
		{
		}

		/// <summary>The dialogues management opens, on the persistent DialogueManager (wired once: it outlives the game scene).</summary>
		static void managementDialogues()
		{
			foreach (string name in new[] { "_acquireLockOverlay", "_generalInputDialogue", "_driverSelectionDialogue" })
			{
				Component dialogue = field<Component>(s_dialogues, name);
				if (name == "_driverSelectionDialogue" && field<GameObject>(dialogue, "_listElementPrefab") == null)
				{
					GameObject element = obj("DriverSelectionListElement", obj("(prefabs)", s_dialogues.gameObject, false));
					fill(add<RouteDriverListElement>(element));
					set(dialogue, "_listElementPrefab", element);
				}
				fill(dialogue);
			}
		}

		/// <summary>A prefab with the component T, its references filled.</summary>
		static GameObject prefab<T>(string name) where T : Component
		{
			GameObject go = template(name);
			fill(add<T>(go));
			return go;
		}

		/// <summary>A state's object in its container below the machine, inactive until the machine enters it.</summary>
		static GameObject stateGo(GameObject machine, string name)
		{
			GameObject container = obj(name + "Container", machine);
			add<StateContainer>(container);
			return obj(name, container, false);
		}

		static T machine<T>(GameObject parent, Type start) where T : BasicMenuStateMachine
		{
			T m = add<T>(obj(typeof(T).Name, parent));
			set(field<BasicMenuState.Type>(m, "startState"), "_name", start.FullName);
			return m;
		}

		static T stateButton<T>(GameObject parent, string name, Type target) where T : StateButton
		{
			T button = add<T>(obj(name, parent));
			set(field<BasicMenuState.Type>(button, "switchToState"), "_name", target.FullName);
			fill(button);
			return button;
		}

		/// <summary>Gives each still-empty serialized reference of c a new object below it, as the scene holds one: a GameObject,
		/// a component on its own GameObject (the game's own components filled in turn) or a blank asset.</summary>
		static T fill<T>(T c, int depth = 3) where T : Component
		{
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(fields))
				{
					Type ft = f.FieldType;
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
					if (!typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract || ft == typeof(Object) || singleton(ft)) continue;
					if ((Object)f.GetValue(c) != null) continue;
					object made = make(ft, f.Name, c.gameObject, true);
					f.SetValue(c, made);
					if (depth > 0 && made is Component part && part.GetType().Assembly == typeof(Company).Assembly) fill(part, depth - 1);
				}
			return c;
		}

		static bool singleton(Type t)
		{
			for (; t != null; t = t.BaseType)
				if (t.Name.Contains("Singleton") || t == typeof(BasicMenuStateMachine) || t == typeof(BasicMenuState)) return true;
			return false;
		}
	}
}
