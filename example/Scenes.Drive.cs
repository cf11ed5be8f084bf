// The start's scene builder, a drive (example/): the drive and tick dialogues on the persistent DialogueManager, the weather
// system with its entries, the vehicle setup with the cockpit's interactor prefabs, a bus prefab template per bus of ConfigData,
// the session objects a drive looks up, and the tablet's in-game pages; in the city part what a drive needs beyond management's.
using System.Linq;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		static partial void buildGameDrive()
		{
			GameObject session = s_session;
			driveDialogues();
			// The notices a drive shows: several in the sidebar, one message, one hint at a time (on the persistent object).
			NotificationSystem notices = s_persistent.GetComponentsInChildren<NotificationSystem>(true)[0];
			if (notices.notificationConfiguration.Count == 0)
				foreach (NotificationType type in new[] { NotificationType.Sidebar, NotificationType.Message, NotificationType.Hint })
					notices.notificationConfiguration.Add(new NotificationSystem.NotificationConfig { notificationType = type, maxDisplayableCount = type == NotificationType.Sidebar ? 4 : 1 });
			add<CoroutineExecutor>(obj("CoroutineExecutor", session));
			add<QuadaTixListener>(obj("QuadaTixListener", session));
			// The scene's event system: the quick menu selects its rows through it.
			if (!s_roots.Exists(r => r.GetComponentsInChildren<UnityEngine.EventSystems.EventSystem>(true).Length > 0))
				add<UnityEngine.EventSystems.EventSystem>(obj("EventSystem", session));
			// The quick menu lists the controls in reach, a row (a button with its label) each.
			QuickMenuController quickMenu = add<QuickMenuController>(obj("QuickMenuController", session));
			GameObject row = template("QuickMenuItem");
			QuickMenuItem item = add<QuickMenuItem>(row);
			set(item, "itemLabel", add<Text>(obj("Label", row)));
			set(item, "uiButton", add<UIButton>(obj("Button", row)));
			set(quickMenu, "itemPrefab", row);
			fill(quickMenu);
			add<ForceFeedbackManager>(obj("ForceFeedbackManager", session));
			// The developers' debug overlay (F8), drawn in the IMGUI pass (unless the missions' part put it in).
			if (session.GetComponentsInChildren<CheatingGUI>(true).Length == 0) add<CheatingGUI>(obj("CheatingGUI", session));
			// The observer of the player's driving, on while a drive runs.
			PlayerObserver observer = add<PlayerObserver>(obj("PlayerObserver", session));
			observer.enabled = false;
			set(s_management, "playerObserver", observer);
			set(s_gsm.GetComponentsInChildren<DemoMenuController>(true)[0], "playerObserver", observer);
			// What the route page and the voice-overs a drive plays still need: a filled subtitle, the stop buttons' name labels.
			fill(session.GetComponentsInChildren<VoiceOverSystem>(true)[0]);
			GameObject stopButton = s_tabletGo.GetComponentsInChildren<TabletMenuRouteState>(true)[0].busstopElementPrefab;
			foreach (string label in new[] { "_outsideLabelTop", "_outsideLabelBottom" })
				if (field<GameObject>(stopButton.GetComponent<BusstopButton>(), label).GetComponentsInChildren<Text>(true).Length == 0)
					add<Text>(obj("Text", field<GameObject>(stopButton.GetComponent<BusstopButton>(), label)));

			// The tablet's map page while driving: the route's stops, the garages, traffic markers.
			TabletMenuMapState map = s_tabletGo.GetComponentsInChildren<TabletMenuMapState>(true)[0];
			GameObject stop = prefab<BusstopButton>("RouteStop");
			foreach (string label in new[] { "_outsideLabelTop", "_outsideLabelBottom" })
				add<Text>(obj("Text", field<GameObject>(stop.GetComponent<BusstopButton>(), label)));
			set(map, "_routeStopPrefab", stop);
			map.garageIconPrefab = template("GarageIcon");
			set(map, "trafficIndicationPrefab", template("TrafficIndication").transform);
			fill(map);

			// The tablet's balance page while driving: the drive's money and reputation so far, row by row.
			TabletMenuBalanceState balance = state<TabletMenuBalanceState>(s_tabletGo, "Balance");
			foreach (string list in new[] { "moneyEntries", "reputationEntries" })
				fill(set(child<Component>(balance, list), "_entryPrefab", prefab<MoneyRepEntry>("MoneyRepEntry")));
			fill(balance);

			// The weather system: its particles as a prefab, an entry per weather with its tire friction and weight.
			WeatherSystem weather = add<WeatherSystem>(obj("WeatherSystem", session));
			GameObject particles = template("WeatherParticles");
			add<ParticleSystem>(particles);
			set(weather, "weatherParticleSystem", fill(add<WeatherParticleBehaviour>(particles)).gameObject);
			float[] friction = { 1f, 0.95f, 0.8f };
			int[] weights = { 6, 3, 2 };
			foreach (WeatherSystem.Weather w in new[] { WeatherSystem.Weather.Normal, WeatherSystem.Weather.Overcast, WeatherSystem.Weather.Rain })
			{
				// Each weather renders through its own camera, off until its weather is set.
				GameObject cam = obj("Camera " + w, weather.gameObject, false);
				cam.tag = "MainCamera";
				add<Camera>(cam);
				add<GARRETRACamera>(cam);
				add<RainEffect>(cam).enabled = false;
				weather.getWeatherEntries().Add(new WeatherSystem.WeatherEntry { weather = w, tireFriction = friction[(int)w], weight = weights[(int)w], camera = cam.GetComponent<Camera>() });
			}
			// Rain drops on the screen, shown in the rain alone.
			set(add<UIWeatherEffectActivator>(obj("RainDrops", weather.gameObject)), "weather", WeatherSystem.Weather.Rain);

			// The special events a route may bring: a holiday (more passengers and cashier requests), heavy traffic (jams at the
			// corners), construction sites (a jam on a street without a stop) and a reroute (stops swapped for nearby ones).
			add<SpecialEventHoliday>(obj("SpecialEventHoliday", s_director.gameObject));
			GameObject jam = template("SmartTrafficJam");
			add<BoxCollider>(jam).isTrigger = true;
			jam.GetComponent<BoxCollider>().size = new Vector3(6f, 3f, 60f);
			RigidbodyFinder cars = add<RigidbodyFinder>(jam);
			cars.registerObjectOnTrigger = add<TriggerDelegate>(jam);
			SmartTrafficJam blocked = set(add<SmartTrafficJam>(jam), "_vehFinder", cars);
			refs(blocked, "speedReductionStartPoint", "firstObstaclePoint", "npcPositionsParent");
			// Cars slow down from 40 m before it and stop 5 m before its first obstacle.
			blocked.speedReductionStartPoint.localPosition = new Vector3(0f, 0f, -40f);
			blocked.firstObstaclePoint.localPosition = new Vector3(0f, 0f, -5f);
			set(add<SpecialEventHeavyTraffic>(obj("SpecialEventHeavyTraffic", s_director.gameObject)), "jamPrefab", jam);
			// The same jam stands for the accidents the traffic director spawns (more of them in heavy traffic).
			field<System.Collections.Generic.List<SmartTrafficJam>>(s_director.GetComponentsInChildren<TrafficDirector>(true)[0], "spawnedAccidentPrefabs").Add(blocked);
			field<System.Collections.Generic.List<GameObject>>(add<SpecialEventConstructions>(obj("SpecialEventConstructions", s_director.gameObject)), "prefabs").Add(jam);
			add<SpecialEventReroute>(obj("SpecialEventReroute", s_director.gameObject));

			// The demo's menu: its screens (the third starts the drive), the weather, where the driver and the demo's bus start:
			// on the street before the demo route's first stop.
			DemoMenuController demo = s_gsm.GetComponentsInChildren<DemoMenuController>(true)[0];
			demo.weatherSystem = weather;
			for (int i = 0; i < 4; i++) demo.screens.Add(obj("DemoScreen" + i, field<Canvas>(demo, "canvas").gameObject));
			demo.busspawnPosition = obj("DemoBusSpawn", demo.gameObject).transform;
			demo.busspawnPosition.position = new Vector3(280f, 0f, 303f);
			demo.busspawnPosition.forward = Vector3.left;
			demo.playerSpawnPos = obj("DemoPlayerSpawn", demo.gameObject).transform;
			demo.playerSpawnPos.position = new Vector3(280f, 0f, 308f);

			// The cockpit's controls VehicleSetup puts at the bus model's locators: each an interactor (its hotkey, its trigger
			// on the Interactible layer) with the observer that shows its state.
			VehicleSetup setup = add<VehicleSetup>(obj("VehicleSetup", session));
			setup.doorOpenerPrefabs.Add(cockpit<BusDoorInteractor, BusDoorObserver>("DoorButton"));
			setup.kneelingTogglePrefabs.Add(cockpit<KneelingInteractor, KneelingObserver>("KneelingButton"));
			setup.busstopBrakeTogglePrefab.Add(cockpit<BusstopBrakeInteractor, BusstopBrakeObserver>("BusstopBrakeButton"));
			setup.handbrakePrefabs.Add(cockpit<HandbrakeInteractor, HandbrakeObserver>("Handbrake"));
			setup.engineTogglePrefabs.Add(cockpit<TurnEngineOnInteractor, EngineStateObserver>("EngineButton"));
			setup.lightSwitchPrefabs.Add(cockpit<VehLightSwitchInteractor, VehLightSwitchObserver>("LightSwitch"));
			setup.warningLightButtonPrefabs.Add(cockpit<WarningLightInteractor, WarningLightButtonObserver>("WarningLightButton"));
			setup.cruiseControlPrefabs.Add(cockpit<CruiseControlInteractor, CruiseControlObserver>("CruiseControlButton"));
			setup.hornSoundTogglePrefab.Add(cockpit<SoundHornInteractor, Observer>("Horn"));
			setup.vehicleEnterPrefabs.Add(cockpit<EnterVehicleInteractor, Observer>("VehicleEnter"));
			setup.tabletPrefabs.Add(cockpit<OpenTabletInteractor, Observer>("Tablet"));
			setup.lightTogglePrefabs.Add(cockpit<LightToggleInteractor, LightToggleObserver>("LightToggle"));
			// The AC's buttons (the first warmer, the second cooler) and the wipers' lever.
			foreach (bool warmer in new[] { true, false })
				setup.airConditionPrefabs.Add(cockpit<AirConditionInteractor, AirConditionLeverObserver>(warmer ? "AirConditionWarmer" : "AirConditionCooler"));
			setup.airConditionPrefabs[1].GetComponent<AirConditionInteractor>().incrementsLevel = false;
			setup.wiperLeverPrefabs.Add(cockpit<WiperInteractor, WindowWiperLeverObserver>("WiperLever"));
			GameObject ignition = template("IgnitionLock");
			fill(add<IgnitionObserver>(ignition));
			foreach (bool right in new[] { false, true })
				interactor<IgnitionInteractor>(obj(right ? "TurnRight" : "TurnLeft", ignition)).turnsRight = right;
			setup.ignitionPrefabs.Add(ignition);
			GameObject radio = template("BusRadio");
			add<AudioSource>(radio);
			add<BusRadio>(radio);
			foreach (BusRadioInteractor.Action action in new[] { BusRadioInteractor.Action.OnOff, BusRadioInteractor.Action.NextTrack })
			{
				BusRadioInteractor button = interactor<BusRadioInteractor>(obj(action.ToString(), radio));
				button.interactorAction = action;
				button.actionLocaKey = "action_radio" + action;
			}
			setup.busRadioPrefabs.Add(radio);

			// The radio's songs (the default ones, a DLC's) and the ads a bus can carry: blank clips and textures.
			if (Config.data.defaultRadioTracks.Count == 0)
			{
				// Blank songs of three minutes.
				Config.data.defaultRadioTracks.AddRange(new[] { AudioClip.Create("Song", 180 * 44100, 2, 44100, false), AudioClip.Create("Song", 180 * 44100, 2, 44100, false) });
				foreach (ConfigData.DLCInfo dlc in Config.data.DLCs) dlc.tracks.Add(AudioClip.Create("DLC Song", 180 * 44100, 2, 44100, false));
			}
			foreach (ConfigData.DecalInfo ad in Config.data.getAdTextures(true).Values)
				if (ad.texture == null) ad.texture = new Texture2D(1, 1) { name = "(blank ad)" };

			// The bus of each ConfigData entry: a template with the parts VehicleSetup parses.
			foreach (ConfigData.BusModel model in Config.data.getBusDB().Values)
				model.prefab = busTemplate(model);
		}

		/// <summary>A cockpit control's prefab: the interactor on a trigger, with its observer (none for Observer itself).</summary>
		static GameObject cockpit<TInteractor, TObserver>(string name) where TInteractor : Interactible
		{
			GameObject go = template(name);
			interactor<TInteractor>(go);
			if (typeof(TObserver) != typeof(Observer)) fill((Component)add(go, typeof(TObserver)));
			return go;
		}

		static T interactor<T>(GameObject go) where T : Interactible
		{
			go.layer = LayerMask.NameToLayer("Interactible");
			add<BoxCollider>(go).isTrigger = true;
			return add<T>(go);
		}

		/// <summary>A bus as the model's prefab holds it: body, rigidbody, vehicle controller with four wheels, the doors with
		/// their open positions, and a locator for each cockpit control, the seat and the centre of mass.</summary>
		static GameObject busTemplate(ConfigData.BusModel model)
		{
			GameObject bus = template("Bus " + model.busId);
			add<Rigidbody>(bus);
			EVP.VehicleController car = add<EVP.VehicleController>(bus);
			add<EVP.VehicleAudio>(bus);
			add<VehicleExtraVisuals>(bus);
			add<SmartBus>(bus);
			add<BusCustomization>(bus);
			float length = model.isBendyBus ? 18f : 12f;
			// The body's geometry, which a bus mod replaces.
			GameObject body = obj("geo", bus);
			body.layer = LayerMask.NameToLayer("Vehicle");
			add<BoxCollider>(body).size = new Vector3(2.5f, 3f, length);
			// The wheels in WheelIndex order: front left, front right, rear left, rear right.
			car.wheels = new EVP.Wheel[4];
			for (int i = 0; i < 4; i++)
			{
				WheelCollider wheel = add<WheelCollider>(obj("WheelCollider" + i, bus));
				wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -1f : 1f, -1f, i < 2 ? length * 0.35f : -length * 0.35f);
				car.wheels[i] = new EVP.Wheel { wheelCollider = wheel, wheelTransform = wheel.transform };
			}
			// A door group per door type, each door with its open position.
			foreach (Bus.DoorType type in new[] { Bus.DoorType.Front, Bus.DoorType.Mid, Bus.DoorType.Rear })
			{
				float z = type == Bus.DoorType.Front ? length * 0.42f : type == Bus.DoorType.Mid ? 0f : -length * 0.35f;
				GameObject door = obj("Door_" + type, obj("Doors_" + type, bus));
				door.transform.localPosition = new Vector3(1.25f, 0f, z);
				obj("Door_" + type + "_Open", door).transform.localPosition = new Vector3(0.2f, 0f, 0.8f);
				// The front door's button sits by the door, in reach from the seat and from outside.
				locator("Door" + type, bus, type == Bus.DoorType.Front ? new Vector3(1.3f, 0.8f, z) : new Vector3(-0.9f, 0.5f, length * 0.45f));
				// The passengers' way in from this door: its root inside the door, the aisle, two seats.
				Transform tree = locator("PassengerMoveTree_" + type, bus, new Vector3(0.8f, 0f, z));
				GameObject aisle = obj("Aisle", tree.gameObject);
				aisle.transform.localPosition = new Vector3(-0.8f, 0f, 0f);
				for (int seat = 0; seat < 2; seat++)
					obj("Row" + seat + "_Seat" + (type == Bus.DoorType.Front && seat == 0 ? "_Guide" : ""), aisle).transform.localPosition = new Vector3(seat == 0 ? -0.6f : 0.6f, 0.5f, -1f);
			}
			locator("DriverSeat", bus, new Vector3(-0.6f, 0f, length * 0.4f));
			locator("CenterOfMass", bus, new Vector3(0f, -0.5f, 0f));
			foreach (string control in new[] { "KneelingToggle", "BusstopBrakes", "Handbrake", "EngineToggle", "Ignition", "LightSwitch", "WarningLight",
				"SteeringWheel", "CruiseControl", "Tablet", "BusRadio", "LightToggle_Cockpit", "LightToggle_Cashier", "LightToggle_Passenger" })
				locator(control, bus, new Vector3(-0.6f, 0.6f, length * 0.45f));
			// The AC's two buttons and the wipers' lever apart on the dashboard before the seat, small; the wiper on the windscreen.
			string[] dashboard = { "AirCondition_var0_", "AirCondition_var1_", "WiperLever" };
			for (int i = 0; i < dashboard.Length; i++)
				locator(dashboard[i], bus, new Vector3(-0.9f + 0.3f * i, 0.9f, length * 0.48f)).localScale = Vector3.one * 0.1f;
			Transform wiper = locator("WindscreenWiper", bus, new Vector3(0f, 1.5f, length * 0.5f));
			obj("_Lever", wiper.gameObject);
			obj("_Target", wiper.gameObject).transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
			obj("_Target", locator("VehicleEnter", bus, new Vector3(1.3f, 0f, length * 0.42f)).gameObject).transform.localPosition = new Vector3(1f, 0f, 0f);
			// The cockpit's volume: the player inside it walks in first person and may take the seat.
			GameObject cockpitVolume = obj("FirstPersonVolume", bus);
			cockpitVolume.transform.localPosition = new Vector3(0f, 1f, length * 0.38f);
			add<BoxCollider>(cockpitVolume).isTrigger = true;
			cockpitVolume.GetComponent<BoxCollider>().size = new Vector3(2.4f, 2.5f, 3f);
			add<FirstPersonCamVolume>(cockpitVolume).registerObjectOnTrigger = add<TriggerDelegate>(cockpitVolume);
			add<NavMeshObstacle>(obj("NavMeshObstacle", bus));
			Bus b = add<Bus>(bus);
			b.parseAndSetupVehicle = true;
			busExterior(bus, length);
			return bus;
		}

		static Transform locator(string name, GameObject bus, Vector3 at)
		{
			GameObject go = obj("Locator_" + name, bus);
			go.transform.localPosition = at;
			return go.transform;
		}

		/// <summary>The dialogues a drive opens, on the persistent DialogueManager (wired once: it outlives the game scene).</summary>
		static void driveDialogues()
		{
			DriveDialogue drive = field<DriveDialogue>(s_dialogues, "_driveDialogue");
			if (field<UIButton>(drive, "driveButton") != null) return;
			fill(drive);
			BusListEntriesController list = field<BusListEntriesController>(drive, "busListEntriesController");
			// The bus list's entry: the bus's name and a toggle, one bus picked at a time in the list's toggle group.
			GameObject busEntry = prefab<BusListEntry>("BusListEntry");
			add<UIToggle>(busEntry);
			set(list, "entryPrefab", busEntry);
			set(list, "toggleGroup", add<ToggleGroup>(child<RectTransform>(list, "listTransform").gameObject));
			fill(list);
			Component tick = field<Component>(s_dialogues, "_tickCompletedDialogue");
			GameObject entry = obj("TickLeaderboardEntry", obj("(prefabs)", s_dialogues.gameObject, false));
			fill(add<UILeaderboardEntry>(entry));
			set(tick, "entryPrefab", entry);
			fill(tick);
		}

		static partial void buildCityDrive(string name)
		{
			if (name != "RoadNetwork") return;
			GameObject city = s_roots.Find(r => r.name == "RoadNetwork");

			// The tutorial: its own bus parked on the first street, the guide at its front door, the player a few steps away,
			// and six stops (C to H) in driving order around the square.
			TutorialSequence tutorial = add<TutorialSequence>(obj("TutorialSequence", city));
			GameObject bus = busTemplate(Config.data.getBuiltinBusModels()[0]);
			bus.name = "TutorialBus";
			set(tutorial, "busPrefab", bus);
			set(tutorial, "busSpawnPoint", spawnPoint("TutorialBusSpawn", tutorial, new Vector3(150f, 0f, -3f), Vector3.right));
			set(tutorial, "tutorialNPCSpawnPoint", spawnPoint("TutorialGuideSpawn", tutorial, new Vector3(153f, 0f, -7f), Vector3.left));
			set(tutorial, "playerSpawnPoint", spawnPoint("TutorialPlayerSpawn", tutorial, new Vector3(138f, 0f, -7f), Vector3.right));
			GameObject guide = template("TutorialGuide");
			add<CharacterController>(guide);
			add<CapsuleCollider>(guide);
			add<NavMeshAgent>(guide);
			add<Animator>(guide);
			fill(add<PassengerMecanimController>(guide));
			fill(add<CharacterNPC>(guide));
			set(tutorial, "tutorialNPCPrefab", guide);
			set(tutorial, "activateDuringTutorial", obj("TutorialOnly", tutorial.gameObject, false));
			SmartBusstop[] stops = city.GetComponentsInChildren<SmartBusstop>(true);
			set(tutorial, "busStops", new System.Collections.Generic.List<SmartBusstop>(new[] { 4, 1, 5, 2, 6, 3 }.Select(i => stops[i])));
		}

		static Transform spawnPoint(string name, Component parent, Vector3 at, Vector3 forward)
		{
			Transform t = obj(name, parent.gameObject).transform;
			t.position = at;
			t.forward = forward;
			return t;
		}
	}
}
