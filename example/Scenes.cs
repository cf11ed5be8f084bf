// The start's scene builder (example/): builds each scene the game loads, by name, as Unity loads it from the scene file:
// a GameObject for each object the game's code there looks up or holds a serialized reference to, with the game's own
// components and the references the scene sets (serialized private fields by reflection), serializable fields filled as
// Unity's serializer fills them, and a blank placeholder for each prefab or art reference the path touches.
using System;
using System.Collections.Generic;
using System.Reflection;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
	public static partial class Scenes
	{
		public const string first = "Intro", mainMenu = "MainMenu", loadingScreen = "LoadingScreen", game = "Game";
		const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly List<GameObject> s_roots = new List<GameObject>();
		static GameObject s_prefabs;
		// What each part of a scene builder below hands on to the parts in the other Scenes.*.cs files.
		static GameObject s_persistent, s_persistentCanvas, s_menuCanvas, s_menuGo, s_session, s_tabletGo;
		static DialogueManager s_dialogues;
		static MainMenuStateMachine s_menu;
		static GameSessionManager s_gsm;
		static AIDirector s_director;
		static CompanyManagementController s_management;
		static PlayerController s_player;
		static TabletMenuStateMachine s_tablet;

		// The parts the scenes gain per area (Scenes.<Area>.cs); each is called after the objects above are built.
		static partial void buildFirstParts();
		static partial void buildMainMenuParts();
		static partial void buildGameManagement();
		static partial void buildGameMissions();
		static partial void buildGameDrive();
		static partial void buildGameWorld();
		static partial void buildGameOnline();
		static partial void buildGameEvents();
		static partial void buildCityManagement(string name);
		static partial void buildCityDrive(string name);
		static partial void buildCityWorld(string name);
		static partial void buildCityEvents(string name);
		static partial void buildOther(string name, ref bool built);

		public static void load(string name, bool additive)
		{
			Debug.Log("Host: loading scene " + name + (additive ? " (additive)" : ""));
			s_roots.Clear();
			s_prefabs = null;
			switch (name)
			{
				case first: buildFirst(); break;
				case mainMenu: buildMainMenu(); break;
				case loadingScreen: buildLoadingScreen(false); break;
				case "LoadingScreenCity": case "LoadingScreenTutorial": buildLoadingScreen(true); break;
				case game: buildGame(); break;
				default:
					bool built = false;
					buildOther(name, ref built);
					if (built) break;
					if (!Config.data.buildSceneNames.Contains(name)) { Debug.LogWarning("Host: there is no scene " + name); break; }
					buildCityManagement(name);
					buildCityDrive(name);
					buildCityWorld(name);
					buildCityEvents(name);
					List<string> parts = new List<string>();
					foreach (GameObject city in s_roots)
						foreach (Transform part in city.transform) parts.Add(part.name);
					Debug.Log("Host: scene " + name + (parts.Count == 0 ? " holds city art only" : " holds " + string.Join(", ", parts)));
					break;
			}
			// As a scene load: every object is in place with its references before the first Awake.
			foreach (GameObject root in s_roots) root.SetActive(true);
		}

		// --- the first scene: the persistent managers and the intro ---
		static void buildFirst()
		{
			s_persistent = root("PersistentObjects");
			GameObject persistent = s_persistent;
			set(add<PersistentGameObject>(persistent), "_singleInstanceBehavior", true);
			add<SteamManager>(obj("SteamManager", persistent));
			add<NetworkManager>(obj("NetworkManager", persistent));
			LevelSwitcher switcher = add<LevelSwitcher>(obj("LevelSwitcher", persistent));
			set(switcher, "mainMenuScene", mainMenu);
			set(switcher, "gameScene", game);
			add<InputSetup>(obj("InputSetup", persistent));
			MusicManager music = add<MusicManager>(obj("MusicManager", persistent));
			music.musicMixerGroup = blank<UnityEngine.Audio.AudioMixerGroup>();
			music.musicMixerGroup.audioMixer = blank<UnityEngine.Audio.AudioMixer>();
			add<NotificationSystem>(obj("NotificationSystem", persistent));
			s_persistentCanvas = obj("Canvas", persistent);
			GameObject canvas = s_persistentCanvas;
			add<Canvas>(canvas);
			s_dialogues = add<DialogueManager>(obj("DialogueManager", canvas));
			DialogueManager dialogues = s_dialogues;
			refs(dialogues, "_background");
			dialogues.tutorialBanner = blank<Sprite>();
			add<Image>(field<GameObject>(dialogues, "_background"));
			refsIn(dialogues.gameObject, dialogues, false, "_driverSelectionDialogue", "_createJobOfferDialogue", "_driveDialogue", "_preferredControllerDialogue",
				"_generalInputDialogue", "_jobFinishedDialogue", "_busRaceCompletedDialogue", "_tickCompletedDialogue",
				"_parcourDriveCompletedDialogue", "_connectionIssueDialogue", "_acquireLockOverlay", "_joiningCompanyOverlay");
			GeneralDialogue general = child<GeneralDialogue>(dialogues, "_generalDialogue", false);
			refs(general, "closeButton", "dialogueImage", "buttonNo", "buttonNoLabel", "buttonOkYes", "buttonOkYesLabel", "buttonCancel", "buttonCancelLabel");
			foreach (string text in new[] { "title", "dialogueText" })
				add<LayoutElement>(child<Text>(general, text).gameObject);
			GameObject fader = obj("FullscreenFader", canvas);
			add<Image>(fader);
			add<FullscreenFader>(fader);

			GameObject intro = root("Intro");
			VideoSceneBehavior videos = add<VideoSceneBehavior>(intro);
			videos.nextLevel = mainMenu;
			VideoObject video = add<VideoObject>(obj("IntroVideo", intro));
			video.movie = blank<MovieTexture>();
			videos.videoObjects.Add(video);
			buildFirstParts();
		}

		// --- the main menu: its state machine with the companies, mods and settings states ---
		static void buildMainMenu()
		{
			s_menuCanvas = root("Canvas");
			GameObject canvas = s_menuCanvas;
			add<Canvas>(canvas);
			s_menuGo = obj("MainMenu", canvas);
			GameObject menuGo = s_menuGo;
			s_menu = add<MainMenuStateMachine>(menuGo);
			MainMenuStateMachine menu = s_menu;
			set(field<BasicMenuState.Type>(menu, "startState"), "_name", typeof(CompaniesMenuState).FullName);
			refs(menu, "settingsButton", "settingsCancelButton", "quitButton", "modsButton", "creditsButton", "settingsStateObject");

			CompaniesMenuState companies = state<CompaniesMenuState>(menuGo, "Companies");
			CompanyEntriesController entries = child<CompanyEntriesController>(companies, "entriesController");
			refs(entries, "companyCardsContainer", "onlineCompanyUpdateDisplay");
			refs(field<OnlineCompanyUpdateDisplay>(entries, "onlineCompanyUpdateDisplay"), "updateDisplay", "updateIcon", "updateText");
			GameObject newCard = template("NewCompanyCard");
			NewCompanyEntry newEntry = add<NewCompanyEntry>(newCard);
			refs(newEntry, "cardButton", "clickCardState", "enterNameState");
			GameObject enterName = field<GameObject>(newEntry, "enterNameState");
			refsIn(enterName, newEntry, true, "okButton", "cancelButton", "nameInput", "realismToggle");
			set(entries, "newCompanyCardPrefab", newCard);
			GameObject card = template("CompanyCard");
			refs(add<LoadedCompanyEntry>(card), "cardButton", "loadButton", "deleteButton", "companyName", "balanceText", "reputationText", "bussesText",
				"driversText", "districtsText", "isSharedText", "lastSaveTimeText", "updatingOverlay", "updatingIcon");
			set(entries, "companyCardPrefab", card);

			ModMenuState mods = state<ModMenuState>(menuGo, "Mods");
			refs(mods, "doneButton", "turnOffButton", "entriesController");
			TabletMenuSettingsState settings = state<TabletMenuSettingsState>(field<GameObject>(menu, "settingsStateObject"), "Settings");
			refs(settings, "sessionStateButton", "settingsMenuStateMachine");
			buildMainMenuParts();
		}

		// --- the loading screens: the one before the game scene, and the ones that load the rest of the city additively ---
		static void buildLoadingScreen(bool continueCityLoading)
		{
			// SceneLoader keeps its own (root) object alive into the next scene.
			GameObject loader = root("SceneLoader");
			add<Canvas>(loader);
			SceneLoader sceneLoader = add<SceneLoader>(loader);
			set(sceneLoader, "continueCityLoading", continueCityLoading);
			refs(sceneLoader, "progressBar");
		}

		// --- the game scene: the session objects ---
		static void buildGame()
		{
			GameObject cam = root("Main Camera");
			cam.tag = "MainCamera";
			add<Camera>(cam);
			add<GARRETRACamera>(cam);
			s_session = root("Session");
			GameObject session = s_session;
			add<Company>(obj("Company", session));
			add<CityLoader>(obj("CityLoader", session));
			// The AI directors run only while the player drives.
			s_director = add<AIDirector>(obj("AIDirector", session));
			AIDirector director = s_director;
			// The project's script execution order (not in the repo) wakes ModManager after AIDirector, which it asks for the
			// directors, and before them, so that a Traffic mod's limits become their defaults: here scripts wake in hierarchy order.
			ModManager mods = add<ModManager>(obj("ModManager", director.gameObject));
			add<TrafficDirector>(obj("TrafficDirector", director.gameObject)).enabled = false;
			GameObject passengers = obj("PassengerDirector", director.gameObject);
			add<PassengerDirector>(passengers).enabled = false;
			InBusEventDirector inBus = add<InBusEventDirector>(passengers);
			inBus.enabled = false;
			// The interactors a troublemaker or a door blocker carries (the driver clicks the rider, the box around him), and what
			// riders say to ask for a warmer or a cooler bus.
			foreach (string name in new[] { "troubleMakerInteractor", "doorBlockerInteractor" })
			{
				set(inBus, name, interactor<PassengerInteractor>(template(name)));
				field<PassengerInteractor>(inBus, name).GetComponent<BoxCollider>().size = new Vector3(1.2f, 4f, 1.2f);
			}
			field<List<GARRETRALocaKey>>(inBus, "acChangeRaiseRequests").AddRange(new[] { BUSLocaKeys.vo_pax_changeAC_raise01, BUSLocaKeys.vo_pax_changeAC_raise02 });
			field<List<GARRETRALocaKey>>(inBus, "acChangeLowerRequests").AddRange(new[] { BUSLocaKeys.vo_pax_changeAC_lower01, BUSLocaKeys.vo_pax_changeAC_lower02 });
			NPCDialogueDirector talks = add<NPCDialogueDirector>(passengers);
			talks.enabled = false;
			GameObject voice = template("VoiceOverAudio");
			add<AudioSource>(voice);
			add<VirtualParenting>(voice);
			set(talks, "audioPrefab", voice);
			set(mods, "aiDirector", director);
			mods.busPool = obj("BusPool", session, false).transform;

			GameObject gsmGo = obj("GameSessionManager", session);
			s_gsm = add<GameSessionManager>(gsmGo);
			GameSessionManager gsm = s_gsm;
			GameObject tutorialGo = obj("TutorialController", gsmGo);
			add<Canvas>(tutorialGo);
			set(set(add<TutorialController>(tutorialGo), "aiDirector", director), "tutorialDialogueBgImage", blank<Sprite>());
			set(gsm, "tutorialController", tutorialGo.GetComponent<TutorialController>());
			s_management = child<CompanyManagementController>(gsm, "companyManagerController");
			CompanyManagementController management = s_management;
			set(management, "aiDirector", director);
			add<MissionSystem>(obj("MissionSystem", management.gameObject));
			add<ChallengeSystem>(obj("ChallengeSystem", management.gameObject));
			s_player = child<PlayerController>(gsm, "ingameController");
			PlayerController player = s_player;
			player.aiDirector = director;
			child<NotepadStateController>(gsm, "notepadState");
			GameObject feedback = obj("SendFeedback", gsmGo);
			add<SendFeedback>(feedback);
			MantisConnector mantis = add<MantisConnector>(feedback);
			// A setting points the bug tracker at this machine: by default the replacement server of stubs/MantisServer.
			mantis.mantisurl = Environment.GetEnvironmentVariable("MANTIS_URL") ?? "http://127.0.0.1:8989";
			mantis.projectName = "Game";
			mantis.bugCategory = "bug";
			mantis.feedbackCategory = "feedback";
			// The developers' bug form (SendFeedbackMainState enables it for their Steam ids) is reached through a setting too.
			GARRETRABugConnector form = add<GARRETRABugConnector>(feedback);
			form.url = Environment.GetEnvironmentVariable("BUG_FORM_URL") ?? "http://127.0.0.1:8990/";
			form.enabled = false;
			set(gsm, "sendFeedbackController", add<SendFeedbackMainState>(feedback));
			DemoMenuController demo = child<DemoMenuController>(gsm, "demoMenuState");
			set(set(demo, "aiDirector", director), "inBusEventDirector", inBus);
			refs(demo, "canvas");
			GameObject driver = template("Driver");
			add<CharacterController>(driver);
			player.driverPrefab = add<Driver>(driver);
			refs(player.driverPrefab, "meshChild", "headTransform", "rightHandTransform", "_staticFinder");
			ColliderFinder finder = field<ColliderFinder>(player.driverPrefab, "_staticFinder");
			add<SphereCollider>(finder.gameObject);
			finder.registerObjectOnTrigger = add<TriggerDelegate>(finder.gameObject);

			GameObject tabletCanvas = root("TabletCanvas");
			add<Canvas>(tabletCanvas);
			s_tabletGo = obj("Tablet", tabletCanvas);
			GameObject tabletGo = s_tabletGo;
			s_tablet = add<TabletMenuStateMachine>(tabletGo);
			TabletMenuStateMachine tablet = s_tablet;
			refs(tablet, "uiContainer", "companyButton", "closeButton");
			TabletMenuMapState map = state<TabletMenuMapState>(tabletGo, "Map");
			refs(map, "mapContainer", "lineContainer", "cityMap", "_playerIcon", "_routeStopsContainer");
			TabletMenuBusCustomizationState custom = state<TabletMenuBusCustomizationState>(tabletGo, "BusCustomization");
			set(custom, "customizationGaragePrefab", add<CustomizationGarage>(template("CustomizationGarage")));
			buildGameManagement();
			buildGameMissions();
			buildGameDrive();
			buildGameWorld();
			buildGameOnline();
			buildGameEvents();
		}

		// --- building blocks ---
		static GameObject root(string name)
		{
			GameObject go = obj(name, null, false);
			s_roots.Add(go);
			return go;
		}

		static GameObject obj(string name, GameObject parent, bool active = true)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.SetActive(active);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			return go;
		}

		/// <summary>A prefab: active itself, kept under an inactive holder, so only its instances wake.</summary>
		static GameObject template(string name)
		{
			if (s_prefabs == null) s_prefabs = obj("(prefabs)", null, false);
			return obj(name, s_prefabs);
		}

		/// <summary>A menu state in its StateContainer below the state machine, inactive until the machine enters it.</summary>
		static T state<T>(GameObject machine, string name) where T : BasicMenuState
		{
			GameObject container = obj(name, machine);
			add<StateContainer>(container);
			return add<T>(obj(typeof(T).Name, container, false));
		}

		static T add<T>(GameObject go) where T : Component { return (T)add(go, typeof(T)); }
		static Component add(GameObject go, Type type)
		{
			Component c = go.AddComponent(type);
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) serialized(mb, 0);
			return c;
		}

		static T blank<T>() where T : Object { return (T)blank(typeof(T)); }
		static Object blank(Type type)
		{
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = "(blank " + type.Name + ")";
			return o;
		}

		/// <summary>What a scene holds for a reference of this type: a GameObject, a component on its own GameObject, or a blank asset.</summary>
		static object make(Type type, string name, GameObject parent, bool active)
		{
			if (type == typeof(GameObject)) return obj(name, parent, active);
			if (!typeof(Component).IsAssignableFrom(type)) return blank(type);
			GameObject go = obj(name, parent, active);
			return type.IsInstanceOfType(go.transform) ? go.transform : add(go, type);
		}

		/// <summary>Sets each named serialized reference of c to a new object below c (or below parent).</summary>
		static void refs(Component c, params string[] names) { refsIn(c.gameObject, c, true, names); }
		static void refsIn(GameObject parent, Component c, bool active, params string[] names)
		{
			foreach (string name in names)
			{
				FieldInfo f = fieldOf(c.GetType(), name);
				f.SetValue(c, make(f.FieldType, name, parent, active));
			}
		}

		static T child<T>(Component c, string name, bool active = true)
		{
			refsIn(c.gameObject, c, active, name);
			return field<T>(c, name);
		}

		/// <summary>Unity's serializer never leaves a serialized string, list, array or serializable class empty.</summary>
		static void serialized(object o, int depth)
		{
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(fields))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
					Type ft = f.FieldType;
					object v = f.GetValue(o);
					if (v == null)
					{
						if (ft == typeof(string)) v = "";
						else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
						else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
						else if (serializable(ft))
							v = ft.GetConstructor(fields, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(ft, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(ft);
						else continue;
						f.SetValue(o, v);
					}
					if (serializable(ft)) serialized(v, depth + 1);
				}
		}

		static bool serializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsSerializable && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static FieldInfo fieldOf(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, fields);
				if (f != null) return f;
			}
			throw new MissingFieldException(type.Name, name);
		}

		static T set<T>(T o, string name, object value)
		{
			fieldOf(o.GetType(), name).SetValue(o, value);
			return o;
		}

		public static T field<T>(object o, string name) { return (T)fieldOf(o.GetType(), name).GetValue(o); }
	}
}
