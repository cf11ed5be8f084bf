// The start's scene builder, the world of a drive (example/): what a drive's world needs beyond the drive's own part: the
// notices' configuration, the driver's animations, the passengers the director spawns and what they say, the buses' mirrors,
// ramp, cashier, standing room and interior; in the city part the stops' waiting areas, and the garage's coffee machine and gate.
using System;
using System.Collections.Generic;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		static partial void buildGameWorld()
		{
			// The driver's animations (drinking coffee among them) play through its mecanim controller.
			GameObject driver = s_player.driverPrefab.gameObject;
			if (driver.GetComponent<DriverMecanimController>() == null)
			{
				add<Animator>(driver);
				add<DriverMecanimController>(driver);
			}

			// The quick menu's rows (it lists the controls in reach again when a passenger pays): a button with its label each.
			QuickMenuController quickMenu = s_session.GetComponentsInChildren<QuickMenuController>(true)[0];
			if (field<GameObject>(quickMenu, "itemPrefab").GetComponent<QuickMenuItem>() == null)
			{
				GameObject row = template("QuickMenuItem");
				QuickMenuItem item = add<QuickMenuItem>(row);
				set(item, "itemLabel", add<Text>(obj("Label", row)));
				set(item, "uiButton", add<UIButton>(obj("Button", row)));
				set(quickMenu, "itemPrefab", row);
			}
			// The scene's event system, which selects the quick menu's rows.
			if (!s_roots.Exists(r => r.GetComponentsInChildren<UnityEngine.EventSystems.EventSystem>(true).Length > 0))
				add<UnityEngine.EventSystems.EventSystem>(obj("EventSystem", s_session));

			// The notices shown while driving: how many of each kind the screen holds (the system outlives the game scene).
			NotificationSystem notices = s_persistent.GetComponentInChildren<NotificationSystem>();
			if (notices.notificationConfiguration.Count == 0)
				foreach (NotificationType type in Enum.GetValues(typeof(NotificationType)))
					notices.notificationConfiguration.Add(new NotificationSystem.NotificationConfig { notificationType = type, maxDisplayableCount = 3 });

			// Each weather's camera carries the rain's screen effect, which the rain particles turn on and off.
			foreach (WeatherSystem.WeatherEntry entry in s_session.GetComponentsInChildren<WeatherSystem>(true)[0].getWeatherEntries())
				if (entry.camera.GetComponent<RainEffect>() == null) add<RainEffect>(entry.camera.gameObject);

			// The passengers the director spawns (at the route's stops among others): a walker, and the wheelchair user the
			// developers' overlay puts at the next stop; the hints a passenger's request for the ramp shows.
			PassengerDirector passengers = s_director.GetComponentsInChildren<PassengerDirector>(true)[0];
			if (passengers.passengerPool.Count == 0)
				passengers.passengerPool.Add(new PassengerDirector.PassengerTypeInfo { prefabs = new List<Character> { npc<CharacterNPC>("Passenger") } });
			CheatingGUI cheats = s_session.GetComponentsInChildren<CheatingGUI>(true)[0];
			if (field<Character>(cheats, "cheatWheelChairPrefab") == null) set(cheats, "cheatWheelChairPrefab", npc<WheelChairNPC>("WheelChairPassenger"));
			if (s_session.GetComponentsInChildren<HintSequenceSystem>(true).Length == 0) add<HintSequenceSystem>(obj("HintSequenceSystem", s_session));
			// What riders say to each other on the way: a monologue and a conversation.
			NPCDialogueDirector talks = s_director.GetComponentsInChildren<NPCDialogueDirector>(true)[0];
			var monologues = field<List<NPCDialogueDirector.DialogueKeys>>(talks, "monologueKeys");
			if (monologues.Count == 0)
			{
				monologues.Add(lines(BUSLocaKeys.vo_background_solo01_01));
				field<List<NPCDialogueDirector.DialogueKeys>>(talks, "dialogueKeys").Add(lines(BUSLocaKeys.vo_background_convo01_A1, BUSLocaKeys.vo_background_convo01_B1));
			}
			// The riders' spoken reactions to the driving, and the in-game log that writes them down.
			if (passengers.GetComponent<NPCReactionsDirector>() == null)
			{
				NPCReactionsDirector reactions = add<NPCReactionsDirector>(passengers.gameObject);
				set(reactions, "audioPrefab", field<GameObject>(talks, "audioPrefab"));
				field<List<GARRETRALocaKey>>(reactions, "positiveReactions").Add(BUSLocaKeys.vo_pax_react_posA);
				field<List<GARRETRALocaKey>>(reactions, "negativeReactions").Add(BUSLocaKeys.vo_pax_react_negA);
				field<List<GARRETRALocaKey>>(reactions, "thanksReactions").Add(BUSLocaKeys.vo_pax_react_posB);
			}
			GameObject tabletCanvas = s_tabletGo.transform.parent.gameObject;
			if (tabletCanvas.GetComponentsInChildren<IngameLog>(true).Length == 0)
			{
				GameObject line = prefab<IngameLogLine>("IngameLogLine");
				add<LayoutElement>(line);
				fill(set(add<IngameLog>(obj("IngameLog", tabletCanvas)), "loglinePrefab", line));
			}

			// The mirrors VehicleSetup puts at a bus model's mirror locators, each shown by the camera of its side; the ramp's
			// button in the cockpit.
			VehicleSetup setup = s_session.GetComponentsInChildren<VehicleSetup>(true)[0];
			if (setup.mirrorMeshPrefab == null) setup.mirrorMeshPrefab = add<VehicleMirrorMesh>(template("MirrorMesh"));
			// The left mirror can be looked into from the seat (its hotkey): the view from it back into the bus.
			if (setup.mirrorInteractor == null)
			{
				setup.mirrorInteractor = template("MirrorInteractor");
				interactor<VehicleMirrorInteractor>(setup.mirrorInteractor).targetCameraPosition = obj("View", setup.mirrorInteractor).transform;
			}
			if (setup.cashierPrefabs.Count == 0) setup.cashierPrefabs.Add(cashier());
			if (setup.rampTogglePrefabs.Count == 0)
			{
				GameObject rampButton = cockpit<BusRampInteractor, Observer>("RampButton");
				rampButton.GetComponent<BusRampInteractor>().isCockpitButton = true;
				setup.rampTogglePrefabs.Add(rampButton);
			}
			foreach (ConfigData.BusModel model in Config.data.getBusDB().Values)
			{
				GameObject bus = model.prefab;
				float length = bus.GetComponentsInChildren<BoxCollider>(true)[0].size.z;
				if (bus.GetComponent<VehicleMirrorSystem>() == null)
				{
					VehicleMirrorSystem mirrors = add<VehicleMirrorSystem>(bus);
					foreach (string side in new[] { "Left", "Right" })
					{
						GameObject cam = template("MirrorCamera" + side);
						add<Camera>(cam);
						set(mirrors, side == "Left" ? "leftCenterMirror" : "rightMirror", add<VehicleMirror>(cam));
						MeshRenderer glass = add<MeshRenderer>(locator("Mirror_" + side + (side == "Left" ? "_Interactible" : ""), bus, new Vector3(side == "Left" ? -1.5f : 1.5f, 2f, length * 0.5f)).gameObject);
						glass.sharedMaterial = new Material((Shader)null) { name = "(blank mirror)" };
						// Facing back along the bus, as the view into it shows.
						glass.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
					}
				}
				// What the passengers use: the wheelchair ramp at the middle door (its lever and how far it reaches out), its
				// button, and the place inside a wheelchair takes.
				if (bus.transform.Find("Locator_BusRamp") == null)
				{
					Transform ramp = locator("BusRamp", bus, new Vector3(1.25f, 0f, 0f));
					obj("_Lever", ramp.gameObject);
					obj("_Target", ramp.gameObject).transform.localPosition = new Vector3(1.2f, -0.3f, 0f);
					locator("RampToggle", bus, new Vector3(-0.6f, 0.6f, length * 0.45f));
					obj("Space_Wheelchair", bus.transform.Find("Locator_PassengerMoveTree_Mid").gameObject).transform.localPosition = new Vector3(-0.8f, 0f, 1.5f);
					// The cashier beside the driver's seat, and where a passenger buying a ticket stands in front of it.
					locator("Cashier", bus, new Vector3(-0.1f, 0.8f, length * 0.42f));
					locator("PassengerCashierPos", bus, new Vector3(0.4f, 0f, length * 0.4f)).forward = Vector3.left;
					// Standing room behind the middle and the rear door, enough for a busy stop's crowd, and a little behind the
					// front door, near the driver.
					foreach (string door in new[] { "Front", "Mid", "Rear" })
						for (int place = 0; place < (door == "Front" ? 6 : 15); place++)
							obj("Standing" + place, bus.transform.Find("Locator_PassengerMoveTree_" + door + "/Aisle").gameObject).transform.localPosition =
								new Vector3(0.6f * (place % 3) - 0.6f, 0f, -3.5f - 0.5f * (place / 3));
				}
				// The interior: a trigger whose volume puts the player who walks in into first person and near the bus's controls.
				if (bus.GetComponentsInChildren<FirstPersonCamVolume>(true).Length == 0)
				{
					GameObject interior = obj("Interior", bus);
					interior.transform.localPosition = new Vector3(0f, 1.5f, 0f);
					add<BoxCollider>(interior).size = new Vector3(2.3f, 2.5f, length - 0.5f);
					interior.GetComponent<BoxCollider>().isTrigger = true;
					add<FirstPersonCamVolume>(interior).registerObjectOnTrigger = add<TriggerDelegate>(interior);
				}
			}
		}

		/// <summary>An area of people beside a stop, its footprint scaled, on its pavement.</summary>
		static T area<T>(string name, Component stop, Vector3 at, Vector3 size) where T : PassengerArea
		{
			GameObject go = obj(name, stop.gameObject);
			go.transform.localPosition = at;
			go.transform.localScale = size;
			GameObject pavement = obj("Pavement", go);
			pavement.layer = LayerMask.NameToLayer("WalkableSurface");
			pavement.transform.localPosition = new Vector3(0f, -0.5f, 0f);
			add<BoxCollider>(pavement);
			return add<T>(go);
		}

		static NPCDialogueDirector.DialogueKeys lines(params GARRETRALocaKey[] keys)
		{
			var d = new NPCDialogueDirector.DialogueKeys();
			foreach (GARRETRALocaKey key in keys) d.animatedDialogueKeys.Add(new NPCDialogueDirector.CharacterAnimatedDialogue { dialogueLoca = key });
			return d;
		}

		/// <summary>The cashier VehicleSetup puts at a bus's cashier locator: its ticket printer's screen (a button per ticket
		/// and fare class, print and delete), the seat the driver takes at it (its hotkey, the view from it) and the change
		/// tray's coins, each on the Interactible layer.</summary>
		static GameObject cashier()
		{
			GameObject go = template("Cashier");
			add<CashierBehavior>(go);
			GameObject screen = obj("Screen", go);
			add<Canvas>(screen);
			UICashier ui = add<UICashier>(screen);
			refs(ui, "selectionText", "printButton", "deleteButton", "raycaster");
			var buttons = field<List<UITicketButton>>(ui, "ticketButtons");
			foreach (TicketType type in Enum.GetValues(typeof(TicketType)))
				foreach (TicketPriceClass fare in Enum.GetValues(typeof(TicketPriceClass)))
					buttons.Add(set(set(add<UITicketButton>(obj(type + " " + fare, screen)), "_ticketType", type), "_priceClass", fare));
			CashierModelInteractor seat = interactor<CashierModelInteractor>(obj("Seat", go));
			seat.actionLocaKey = "action_cashier_use";
			seat.targetCameraPosition = obj("View", seat.gameObject).transform;
			seat.targetCameraPosition.localPosition = new Vector3(0f, 0.4f, -0.4f);
			seat.targetCameraPosition.forward = new Vector3(0f, -0.4f, 0.5f);
			float[] coins = { 0.5f, 1f, 2f, 5f, 10f, 20f };
			for (int i = 0; i < coins.Length; i++)
			{
				CashierCoinButtonInteractor coin = interactor<CashierCoinButtonInteractor>(obj("Coin " + coins[i], go));
				coin.coinValue = coins[i];
				coin.actionLocaKey = "action_cashier_coin";
				coin.transform.localPosition = new Vector3(-0.25f + 0.1f * i, 0f, 0.1f);
				coin.transform.localScale = Vector3.one * 0.08f;
			}
			return go;
		}

		/// <summary>A passenger's prefab: the character the navigation moves, on its capsule, with its animations.</summary>
		static T npc<T>(string name) where T : CharacterNPC
		{
			GameObject go = template(name);
			go.layer = LayerMask.NameToLayer("CharProxy");
			add<CapsuleCollider>(go);
			add<NavMeshAgent>(go);
			add<CharMotor>(go);
			add<Animator>(go);
			add<PassengerMecanimController>(go);
			T npc = add<T>(go);
			refs(npc, "meshChild", "headTransform");
			return npc;
		}

		// The city part: at each stop the bay's size, the waiting area and the late runners' spawn area on their pavement; in the
		// company garage the coffee machine and the gate out of it, beyond the bus's place.
		static partial void buildCityWorld(string name)
		{
			if (name != "RoadNetwork") return;
			GameObject city = s_roots.Find(r => r.name == "RoadNetwork");
			foreach (SmartBusstop stop in city.GetComponentsInChildren<SmartBusstop>(true))
				if (stop.waitingArea == null)
				{
					// The bay's trigger: as long as a bay and a bus's width; the waiting area beside the bay's front, deep enough for a
					// holiday's crowd and the riders getting off there, each of its points within a late runner's reach (7 m) of the
					// front door of a 12 m bus halted at the bay's centre.
					stop.GetComponentsInChildren<BusFinder>(true)[0].transform.localScale = new Vector3(3f, 3f, 20f);
					stop.waitingArea = area<PassengerArea>("WaitingArea", stop, new Vector3(3.85f, 0f, 5f), new Vector3(4.7f, 1f, 9.6f));
					// Where a late runner comes from: the pavement a little behind the stop.
					if (field<PassengerSpawnArea>(stop, "_lateRunningPassengerSpawnPoint") == null)
						set(stop, "_lateRunningPassengerSpawnPoint", area<PassengerSpawnArea>("LateRunnerSpawn", stop, new Vector3(3.5f, 0f, -15f), new Vector3(2f, 1f, 2f)));
				}
			GameObject garage = city.GetComponentsInChildren<CompanyGarage>(true)[0].gameObject;
			// The coffee machine: its cup, where the driver stands to drink and where the camera watches from.
			GameObject machine = obj("CoffeeMachine", garage);
			machine.transform.localPosition = new Vector3(10f, 1f, -4f);
			machine.transform.forward = Vector3.left;
			DrinkCoffeeInteractor coffee = interactor<DrinkCoffeeInteractor>(machine);
			GameObject cup = obj("Cup", machine);
			set(coffee, "cupHandle", cup.transform);
			set(coffee, "fullCoffeeLevel", obj("Coffee", cup));
			Transform stand = obj("DriverTarget", machine).transform;
			stand.localPosition = new Vector3(0f, -1f, 1.2f);
			stand.forward = Vector3.right;
			set(coffee, "driverTarget", stand);
			Transform watch = obj("CamTarget", machine).transform;
			watch.localPosition = new Vector3(-2f, 0.7f, 3f);
			set(coffee, "sequenceCamTarget", watch);
			// The gate: a door its animator opens and closes (resting, idle), held while something stands in it, and its handle.
			GameObject gate = obj("Gate", garage);
			gate.transform.localPosition = new Vector3(14f, 0f, -3f);
			gate.transform.forward = Vector3.left;
			add<Animator>(gate).SetFloat("isIdle", 1f);
			add<BoxCollider>(gate).isTrigger = true;
			add<ColliderFinder>(gate).registerObjectOnTrigger = add<TriggerDelegate>(gate);
			add<AnimatedDoor>(gate);
			GameObject handle = obj("Handle", gate);
			handle.transform.localPosition = new Vector3(0f, 1.2f, 0f);
			interactor<DoorInteractor>(handle);
		}
	}
}
