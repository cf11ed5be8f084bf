/*
 * Runs a demo attract loop as a game state: it cycles through a list of screen objects and, when
 * the cycle reaches endScreensStart, switches the session into a scripted drive. onEntry shows the
 * canvas, unboards the player, destroys every spawned bus and pauses the AI directors, LOD system
 * and player observer. onUpdate advances screens on Space, or every 30 seconds once the index is
 * at or past endScreensStart. onExit sets the index to endScreensStart and, when the next state is
 * a PlayerController, builds the drive session: fixed stops, a new bus, camera placement, and the
 * paused systems turned back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls the display of different screens in a cycle. Press Spacebar to switch to next screen.
/// </summary>
public class DemoMenuController : GameMainState, GARRETRAFriendSingleton<WeatherSystem>.Friend, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend
{
	[SerializeField]
	private AIDirector aiDirector;

	[SerializeField]
	private GARRETRALodSystemBase lodSystem;

	[SerializeField]
	private PlayerObserver playerObserver;

	[SerializeField]
	private InBusEventDirector inBusEventDirector;

	public WeatherSystem weatherSystem;

	public Transform playerSpawnPos;

	public Transform busspawnPosition;

	[SerializeField]
	private Canvas canvas;

	public List<GameObject> screens = new List<GameObject>(4);

	/// <summary>
	/// Screens before this index advance only on Space; from this index on they also advance on a
	/// 30 second timer. Reaching it in the cycle starts the drive instead of showing a screen, and
	/// re-entry after onExit begins on it.
	/// </summary>
	public int endScreensStart = 2;

	private int _currentActiveScreen = -1;

	private MissionSystem _missionSystem;

	private ChallengeSystem _challengeSystem;

	private float _lastScreenChangeTime;

	public void updateScreen()
	{
		// If the chosen screen is already active, nothing changes and the timer is not reset.
		if (_currentActiveScreen >= 0 && screens[_currentActiveScreen].activeInHierarchy)
		{
			return;
		}
		int i = 0;
		while (i < screens.Count)
		{
			screens[i].SetActive(i == _currentActiveScreen);
			i++;
		}
		// Real time is used, so the 30 second auto-advance in onUpdate ignores Time.timeScale.
		_lastScreenChangeTime = Time.realtimeSinceStartup;
	}

	protected override void onAwake()
	{
		_missionSystem = GetComponentInChildren<MissionSystem>();
		if (_missionSystem != null)
		{
			_missionSystem.enabled = false;
		}
		_challengeSystem = GetComponentInChildren<ChallengeSystem>();
		if (_challengeSystem != null)
		{
			_challengeSystem.enabled = false;
		}
		// Start the cycle at the first screen; the canvas stays hidden until onEntry.
		_currentActiveScreen = 0;
		canvas.gameObject.SetActive(false);
	}

	private void setupParams()
	{
		CustomSettings.data.cameraMode = CustomSettings.Settings.CameraMode.ThirdPerson;
		List<WeatherSystem.WeatherEntry> weatherEntries = weatherSystem.getWeatherEntries();
		// Starting at 1 zeroes every weight except the first entry's.
		for (int i = 1; i < weatherEntries.Count; i++)
		{
			weatherEntries[i].weight = 0;
		}
		inBusEventDirector.setTroublemakerProbability(0f);
		inBusEventDirector.setDoorJamProbability(0f);
		inBusEventDirector.setChangeACProbability(0f);
		aiDirector.setSpecialEventProbability(0f);
		aiDirector.getTrafficDirector().setAccidentProbability(0f);
		aiDirector.getTrafficDirector().setEmergencyVehicleProbability(0f);
	}

	public override void onEntry(IGarretraFSMState from)
	{
		canvas.gameObject.SetActive(value: true);
		updateScreen();
		Registry.Tutorial.doingTutorial = false;
		if (_missionSystem != null)
		{
			_missionSystem.enabled = false;
		}
		if (_challengeSystem != null)
		{
			_challengeSystem.enabled = false;
		}
		// The player leaves any vehicle at their current position and facing before every spawned
		// bus is destroyed and the list is cleared.
		Registry.player.unboardVehicle(Registry.player.getPosition(), Registry.player.getForwardDirection(), true);
		List<Bus>.Enumerator enumerator = Registry.spawnedBusses.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				Bus current = enumerator.Current;
				if (current != null)
				{
					UnityEngine.Object.Destroy(current.gameObject);
				}
			}
		}
		finally
		{
			enumerator.Dispose();
		}
		Registry.spawnedBusses.Clear();
		aiDirector.enableDirectors(enable: false);
		if (lodSystem != null)
		{
			lodSystem.pause = true;
		}
		if (playerObserver != null)
		{
			playerObserver.enabled = false;
		}
		GARRETRAFriendSingleton<Company>.instance<DemoMenuController>(this).resetTick();
	}

	public override void onExit()
	{
		canvas.gameObject.SetActive(value: false);
		_currentActiveScreen = endScreensStart;
		if (_missionSystem != null)
		{
			_missionSystem.enabled = false;
		}
		if (_challengeSystem != null)
		{
			_challengeSystem.enabled = false;
		}
		// A drive session is built only when the session manager is switching to a
		// PlayerController.
		if (GARRETRASingleton<GameSessionManager>.inst.getSwitchToState() is PlayerController)
		{
			setupDriveSession();
		}
	}

	public override void onUpdate()
	{
		// Example with 4 screens and endScreensStart 2: Space on 0 shows 1. From 1, Space moves to
		// 2 and starts the drive. On 2 and 3, the timer also advances after 30 seconds, and from 3
		// the index wraps to 0.
		if (Input.GetKeyDown(KeyCode.Space) || (_currentActiveScreen >= endScreensStart && _lastScreenChangeTime + 30f < Time.realtimeSinceStartup))
		{
			// While the city is not loaded (outside the editor), the index holds at
			// endScreensStart and nothing happens.
			if (_currentActiveScreen != endScreensStart || Registry.loadedFirstPartOfCity || Application.isEditor)
			{
				_currentActiveScreen = ++_currentActiveScreen % screens.Count;
			}
			if (_currentActiveScreen != endScreensStart)
			{
				updateScreen();
			}
			else if (Registry.loadedFirstPartOfCity || UnityEngine.Application.isEditor)
			{
				// At endScreensStart the drive starts instead of a screen being shown; onExit then
				// runs setupDriveSession.
				GARRETRASingleton<GameSessionManager>.inst.switchToIngame();
			}
		}
	}

	private void setupDriveSession()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
		setupParams();
		GARRETRAFriendSingleton<Company>.instance<DemoMenuController>(this).startNewTick(Registry.Session.activeRouteID, GARRETRASingleton<SteamManager>.inst.getSteamNameForSteamID(GARRETRASingleton<SteamManager>.inst.getSteamID(), null));
		GARRETRASingleton<NotificationSystem>.inst.clearAllNotifications();
		Registry.Session.quickEnd = false;
		Registry.Session.quickStart = true;
		// Fixed stop IDs for the demo route; the last entry becomes the end station.
		List<int> stops = new List<int>
		{
			27,
			28,
			24,
			44,
			0
		};
		Registry.Session.routeCompleted = false;
		Registry.Session.activeRoute = new BusRouteRuntime(-1, stops, quickStart: true);
		// Each non-null busstop compares its own ID with the last stop's, so only the matching
		// stop is flagged as the end station.
		int id = Registry.Session.activeRoute.getStop(Registry.Session.activeRoute.getStopCount() - 1).busstopID;
		foreach (SmartBusstop allBusstop in SmartBusstop.getAllBusstops())
		{
			if (!(allBusstop == null))
			{
				allBusstop.setEndStation(allBusstop.getBusstopID().getID() == id);
			}
		}
		aiDirector.initNewRoute(Registry.Session.activeRoute);
		setupParams();
		GARRETRAFriendSingleton<WeatherSystem>.instance<DemoMenuController>(this).setRandomWeather();
		Registry.player.setPosition(playerSpawnPos.position);
		Registry.player.setForwardDirection(playerSpawnPos.forward);
		ConfigData.BusModel busModel = Config.data.getBusModel(CustomSettings.data.demoVersionBusmodel);
		// The bus is added to spawnedBusses so the next onEntry destroys it.
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(busModel.prefab, busspawnPosition.position, Quaternion.LookRotation(busspawnPosition.forward));
		Registry.spawnedBusses.Add(gameObject.GetComponent<Bus>());
		if (GARRETRACamera.main != null)
		{
			// Index 0 is the bus just added, since onEntry cleared the list; the camera sits 12
			// units above it, facing the bus's direction.
			GARRETRACamera.main.transform.position = Registry.spawnedBusses[0].getPosition() + Vector.Up * 12f;
			GARRETRACamera.main.transform.forward = Registry.spawnedBusses[0].getForwardDirection();
		}
		if (lodSystem != null)
		{
			lodSystem.forceCompleteUpdate();
			lodSystem.pause = false;
		}
		if (playerObserver != null)
		{
			playerObserver.enabled = true;
		}
		GameObject[] array = UnityEngine.Object.FindObjectsOfType<GameObject>();
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] != null && array[i].transform.parent == null)
			{
				// Broadcasting to each root object reaches its whole hierarchy; objects without an
				// OnDriveSessionStart handler are skipped without error.
				array[i].BroadcastMessage("OnDriveSessionStart", SendMessageOptions.DontRequireReceiver);
			}
		}
		CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.turnOff();
		// The AI directors come back on last, after the route, bus and LOD system are ready.
		aiDirector.enableDirectors(enable: true);
	}
}
