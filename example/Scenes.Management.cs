// The start's scene builder, company management (example/): the tablet's management pages (company, routes, drivers, buses
// and their customization, statistics, online, settings/session, help), its buttons and status bar, the dialogues these pages
// open on the persistent DialogueManager, and in the city part the bus stops, the streets between them and the company garage.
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
			AudioSource voiceSource = add<AudioSource>(voice);
			voiceSource.outputAudioMixerGroup = blank<UnityEngine.Audio.AudioMixerGroup>();
			voiceSource.outputAudioMixerGroup.audioMixer = blank<UnityEngine.Audio.AudioMixer>();
			add<VirtualParenting>(voice);
			fill(add<VoiceOverSystem>(obj("VoiceOverSystem", s_session))).audioPrefab = voice;
			add<UISoundController>(obj("UISoundController", s_session));
			managementDialogues();
			GameObject beacon = prefab<HintBeacon>("HintBeacon");
			set(add<HintBeaconSystem>(obj("HintBeaconSystem", tabletGo.transform.parent.gameObject)), "beaconPrefab", beacon);
			TabletMenuBusCustomizationState custom = fill(tabletGo.GetComponentsInChildren<TabletMenuBusCustomizationState>(true)[0]);
			CustomizationGarage garage = field<CustomizationGarage>(custom, "customizationGaragePrefab");
			add<Camera>(obj("Camera", garage.gameObject));
			fill(garage);
			group(custom, "btnPaintJob", "btnDecals", "btnAds");
			customizationPage(custom);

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
			foreach (string label in new[] { "_outsideLabelTop", "_outsideLabelBottom" })
				add<Text>(obj("Text", field<GameObject>(route.busstopElementPrefab.GetComponent<BusstopButton>(), label)));
			route.listElementPrefab = prefab<RouteListElement>("RouteListElement");
			route.busstopListElementPrefab = prefab<BusstopListElement>("BusstopListElement");
			route.driverListElementPrefab = prefab<RouteDriverListElement>("RouteDriverListElement");
			route.garageIconPrefab = template("GarageIcon");
			route.busstopListContainer = add<GridLayoutGroup>(obj("busstopListContainer", route.gameObject)).transform as RectTransform;
			route.assignedDriverCount = add<Text>(obj("assignedDriverCount", route.gameObject));
			add<UILocalization>(route.assignedDriverCount.gameObject);
			fill(route);
			group(route, "plannerToggle", "offersToggle");

			TabletMenuDriverState drivers = state<TabletMenuDriverState>(tabletGo, "Driver");
			set(child<DriverEntriesController>(drivers, "entriesController"), "_entryPrefab", prefab<DriverUIEntry>("DriverEntry"));
			fill(drivers);
			group(drivers, "myDriversButton", "driverApplicationButton");

			TabletMenuBusState busses = state<TabletMenuBusState>(tabletGo, "Bus");
			set(child<BusEntriesController>(busses, "entriesController"), "_entryPrefab", prefab<BusUIEntry>("BusEntry"));
			fill(busses);
			group(busses, "myBussesButton", "busShopButton");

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
				set(leaderboard, "leaderboardNamePrefix", type.Name.Replace("Statistics", "").Replace("State", "") + (type != typeof(StatisticsRichestPlayersState) ? "_" : ""));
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
			add<UILocalization>(obj("title", chapterButton)).gameObject.AddComponent<Text>();
			set(help, "topBarButtonPrefab", chapterButton);
			add<ToggleGroup>(help.gameObject);
			GameObject chapter = prefab<HelpChapterVisualizer>("HelpChapter");
			chapter.GetComponent<ScrollRect>().content = obj("Sections", chapter).transform as RectTransform;
			add<Text>(field<UILocalization>(chapter.GetComponent<HelpChapterVisualizer>(), "chapterTitle").gameObject);
			set(help, "chapterPrefab", chapter);
			GameObject section = prefab<HelpSectionVisualizer>("HelpSection");
			add<Text>(field<UILocalization>(section.GetComponent<HelpSectionVisualizer>(), "sectionTitle").gameObject);
			add<UIButton>(obj("Toggle", section));
			set(help, "sectionPrefab", section);
			GameObject content = prefab<HelpContentVisualizer>("HelpContent");
			add<UILocalization>(obj("Text", content)).gameObject.AddComponent<Text>();
			add<Image>(obj("Image", content));
			set(help, "contentPrefab", content);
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

		// The city part: a square of two-lane streets (300 m a side) with an intersection at each corner, the bus stops
		// of BusStopIDData along them and the company garage beside the first street.
		static partial void buildCityManagement(string name)
		{
			if (name != "RoadNetwork") return;
			GameObject city = root("RoadNetwork");
			add<StreetSystem>(obj("StreetSystem", city));
			add<NavigationGPS>(obj("NavigationGPS", city));
			Vector3[] corners = { new Vector3(0, 0, 0), new Vector3(300, 0, 0), new Vector3(300, 0, 300), new Vector3(0, 0, 300) };
			// The streets' ends: the corners and a crossing on the second side 90 m before its end (no stop on the stretch after it).
			var ends = new System.Collections.Generic.List<Vector3>(corners);
			ends.Insert(2, new Vector3(300, 0, 210));
			int n = ends.Count;
			var streets = new Street[n];
			for (int i = 0; i < n; i++) streets[i] = street(city, "Street" + i, ends[i], ends[(i + 1) % n]);
			for (int i = 0; i < n; i++)
			{
				// Corner i: the street leaving it (forward) and the one arriving at it.
				Intersection corner = add<Intersection>(obj("Intersection" + i, city));
				corner.transform.position = ends[i];
				corner.connectedStreets.Add(streetInfo(streets[i], 1f, ends[i], ends[(i + 1) % n]));
				corner.connectedStreets.Add(streetInfo(streets[(i + n - 1) % n], -1f, ends[i], ends[(i + n - 1) % n]));
			}
			// A stop per BusStopIDData entry, spread along the streets, facing the driving direction; after them each one's
			// counterpart across the street, facing the other way (a route takes the one facing the way it runs).
			var stops = BusStopID.data.busstops;
			for (int j = 0; j < 2 * stops.Count; j++)
			{
				int i = j % stops.Count, side = i % 4;
				float facing = j < stops.Count ? 1f : -1f;
				Vector3 from = corners[side], to = corners[(side + 1) % 4], dir = (to - from).normalized;
				GameObject stop = obj("Busstop " + stops[i].name, city);
				stop.transform.position = from + dir * (100f + 100f * (i / 4 % 2) - 30f * (i / 8)) + Vector3.Cross(Vector3.up, dir) * 5f * facing;
				stop.transform.forward = dir * facing;
				GameObject trigger = obj("BusFinder", stop);
				add<BoxCollider>(trigger).isTrigger = true;
				add<BusFinder>(trigger).registerObjectOnTrigger = add<TriggerDelegate>(trigger);
				// Where passers-by may be recruited: on the pavement, out of the bay (where the riders of a passing bus would be).
				GameObject finder = obj("PassengerFinder", stop);
				finder.transform.localPosition = new Vector3(3.5f, 0f, 0f);
				add<PassengerFinder>(finder);
				add<SmartBusstop>(stop);
				add<BusStopID>(stop).busstopName = stops[i].name;
			}
			GameObject garage = obj("CompanyGarage Suburbs1", city);
			garage.transform.position = new Vector3(50, 0, -20);
			add<BusSpawnPoint>(obj("BusSpawnPoint", garage)).transform.forward = Vector3.right;
			add<SpawnPoint>(obj("DriverSpawnPoint", garage));
			set(add<CompanyGarage>(garage), "_identifier", CompanyGarage.ID.Suburbs1);
		}

		static Street street(GameObject city, string name, Vector3 from, Vector3 to)
		{
			// The spline ends 10 m from the corners (where the intersections' links start), so no node of two streets lies
			// on one spot and a car put on the nearest node stays on its own street.
			Vector3 inset = (to - from).normalized * 10f;
			from += inset;
			to -= inset;
			GameObject go = obj(name, city);
			add<GSDRoad>(go);
			GSDSplineC spline = add<GSDSplineC>(obj("Spline", go));
			spline.distance = Vector3.Distance(from, to);
			for (int n = 0; n <= 3; n++)
			{
				GSDSplineN node = add<GSDSplineN>(obj("Node" + n, spline.gameObject));
				node.pos = Vector3.Lerp(from, to, n / 3f);
				node.tangent = to - from;
				node.tDist = spline.distance * n / 3f;
				spline.mNodes.Add(node);
			}
			return add<Street>(go);
		}

		/// <summary>A street at an intersection: its end 10 m from the corner, its stop line 5 m from it (a car held on red waits
		/// on the connection between the two).</summary>
		static Intersection.StreetInfo streetInfo(Street street, float outgoing, Vector3 at, Vector3 other)
		{
			Vector3 dir = (other - at).normalized;
			return new Intersection.StreetInfo { street = street, outgoingForwardFactor = outgoing, priorityStreet = true, streetStartPos = at + dir * 10f,
				streetStartDir = dir, connectionStartPos = at + dir * 5f, connectionStartDir = dir, connectionTangentScale = 1f };
		}

		/// <summary>The customization page: each grid in its own panel (the page shows and hides a grid's parent), one entry chosen
		/// at a time, entries of the grid's kind; the bus image measured from its lower left corner, as the page reads its pixels
		/// into the garage camera's render texture. The decals and ads: blank textures, a projector prefab and a material.</summary>
		static void customizationPage(TabletMenuBusCustomizationState custom)
		{
			foreach (string name in new[] { "slotsContainer", "decalsContainer", "colorsContainer" })
			{
				CustomizationUIContainer grid = field<CustomizationUIContainer>(custom, name);
				grid.transform.SetParent(obj(name + "Panel", custom.gameObject).transform, false);
				ToggleGroup items = add<ToggleGroup>(grid.gameObject);
				foreach (string item in new[] { "noneItem", "firstItem" })
				{
					set(field<CustomizationUIItem>(grid, item), "itemType", name == "slotsContainer" ? CustomizationUIItem.ItemType.Slot
						: name == "decalsContainer" ? CustomizationUIItem.ItemType.Decal : CustomizationUIItem.ItemType.Color);
					field<CustomizationUIItem>(grid, item).Element.group = items;
				}
			}
			RectTransform image = field<RawImage>(custom, "busImage").rectTransform;
			image.pivot = Vector2.zero;
			image.sizeDelta = new Vector2(800f, 450f);
			foreach (ConfigData.DecalInfo decal in Config.data.getDecalTextures(false, true).Values)
				if (decal.texture == null) decal.texture = new Texture2D(1, 1) { name = "(blank decal)" };
			if (Config.data.decalPrefab != null) return;
			Config.data.decalPrefab = template("Decal");
			add<GARRETRADecalProjector>(Config.data.decalPrefab);
			add<DecalVisualizer>(Config.data.decalPrefab);
			Config.data.customizationDecalMaterials = new System.Collections.Generic.List<Material> { new Material((Shader)null) { name = "(blank decal material)" } };
		}

		/// <summary>A bus body's exterior mesh (its box), painted through its colorable material; the bus holds it as its prefab does.</summary>
		static void busExterior(GameObject bus, float length)
		{
			GameObject exterior = obj("Exterior_Main", bus.transform.Find("geo").gameObject);
			add<MeshFilter>(exterior).sharedMesh = new Mesh { name = "(blank body)", bounds = new Bounds(new Vector3(0f, 1.5f, 0f), new Vector3(2.5f, 3f, length)) };
			add<MeshRenderer>(exterior).sharedMaterial = new Material((Shader)null) { name = "Body_Colorable" };
			bus.GetComponent<Vehicle>().mainExteriorMesh = exterior.GetComponent<MeshRenderer>();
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

		/// <summary>The page's toggles in one group, so one of them is always on.</summary>
		static void group(Component page, params string[] toggles)
		{
			ToggleGroup group = add<ToggleGroup>(page.gameObject);
			foreach (string toggle in toggles) field<UIToggle>(page, toggle).GetComponent<Toggle>().group = group;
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
