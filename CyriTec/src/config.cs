/*
 * Config exposes one ConfigData asset, loaded lazily from Resources, and ConfigData holds the
 * game's inspector-set tuning values along with the lookups built on them. The catalog getters
 * merge several sources into reused dictionaries that are cleared and refilled on each call: buses
 * come from the serialized list, then DLC entries, then mods registered through addModdedBus.
 * Decals and ads get index-based keys that stay stable whether or not a DLC is owned. DLC
 * ownership is asked of SteamManager, mod decals come from ModManager through the friend
 * singleton, and controller presets turn a Rewired controller into a display name.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using HeavyDutyInspector;
using static CustomSettings;
using Rewired;
using System.Collections;



public static class Config
{
	public const string localizationSpreadsheetURL = "https://docs.google.com/spreadsheet/pub?key=SPREADSHEET_KEY_PLACEHOLDER&output=html";

	static ConfigData _data;

	public static ConfigData data
	{
		get
		{
			// Resources.Load returns null when no asset named ConfigData exists under a Resources
			// folder, and the as-cast gives null if it is another type; in either case the field
			// stays null and the load is tried again on the next access.
			if (_data == null)
				_data = Resources.Load("ConfigData") as ConfigData;
			return _data;
		}
	}


}

/// <summary>
/// All tunable game settings live in one asset. The friend interface lets getDecalTextures reach
/// ModManager's mod decals through GARRETRAFriendSingleton.
/// </summary>
public class ConfigData : ScriptableObject, ISerializationCallbackReceiver, GARRETRAFriendSingleton<ModManager>.Friend
{
	#region -General-
	[ComplexHeader("Steam", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Green)]
	public bool enableAchievements;

	public PhysicMaterial roadMaterial;

	public Material sideWalkMarkerMaterial;

	[ComplexHeader("UI", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Blue)]
	public ConfigData.TrafficIndicationIcons trafficIndicationIcons;
	public GARRETRALocaKey constructionSiteTooltipKey;
	public GARRETRALocaKey trafficJamTooltipKey;

	[Tooltip("The subtitle-portrait of the tutorial/mission guide NPC (Ben).")]
	[ComplexHeader("Missions", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Green)]
	public Sprite guideNpcPortrait;


	#region -DECAL MANAGEMENT-
	/// <summary>Instances of this prefab will be used to render the decals.</summary>
	[Tooltip("Instances of this prefab will be used to render the decals.")]
	[ComplexHeader("Customization Options", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Blue)]
	public GameObject decalPrefab;
	public List<Material> customizationDecalMaterials;
	#endregion


	#region -TRAFFIC LIGHTS MANAGEMENT-
	/// <summary>The green flare prefab that will be instantiated for the traffic lights.</summary>
	[Tooltip("The green flare prefab that will be instantiated for the traffic lights.")]
	public GameObject greenTrafficLightFlarePrefab;
	/// <summary>The yellow flare prefab that will be instantiated for the traffic lights.</summary>
	[Tooltip("The yellow flare prefab that will be instantiated for the traffic lights.")]
	public GameObject yellowTrafficLightFlarePrefab;
	/// <summary>The red flare prefab that will be instantiated for the traffic lights.</summary>
	[Tooltip("The red flare prefab that will be instantiated for the traffic lights.")]
	public GameObject redTrafficLightFlarePrefab;
	#endregion

	/// <summary>
	/// Initializers here and below are only defaults for a new asset; the values saved in the
	/// ConfigData asset are what the game reads at run time.
	/// </summary>
	[ComplexHeader("DEV", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Blue)]
	public bool enableDevShortcuts = true;
	public bool isDemoVersion = true;
	[Tooltip("These are auto-generated from Editor Build Scene Refs.")]
	public List<string> buildSceneNames = new List<string>();

	[ComplexHeader("General", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Blue)]
	public List<PhysicMaterial> hardGroundMaterials = new List<PhysicMaterial>();

	public float yellowToGreenDuration = 1.5f;
	public float yellowToRedDuration = 3.5f;
	public float avgBusSpeedForTimings = 30f;
	/// <summary> Assumption that busses need this amount of time at busstops </summary>
	public float avgBusStopDuration = 25f; 
	/// <summary> If less than this amount is left to drive [m], the drivers might abort repositioning and just drive on. </summary>
	public float busStopDistForAbortingHandling = 25;

	public float avgIntersectionCrossDuration = 10f;
	/// <summary>The interval between leaving a busstop and receiving a stop requst lies between this values.</summary>
	[Tooltip("The interval between leaving a busstop and receiving a stop requst lies between this values.")]
	public Vector2 stopRequestAfterLeftBusstopMinMax = new Vector2(10, 35);
	public float defaultSpeedLimit = 50f;
	public int maxNumberOfJobOffers = 10;

	public float defaultVoiceOverRange = 35f;
	public float streetMarkerVerticalOffset = 0.02f;
	public float minDriverRouteInterval = 4f;
	#endregion

	#region -Lodding-
	/// <summary>
	/// The Lodding distances are squared so they can be compared with squared distances without a
	/// square root: 20f * 20 is 400, a 20 m radius, and 50f * 50 is 2500, a 50 m radius.
	/// </summary>
	[ComplexHeader("Lodding", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Red)]

	/// <summary>If object is closer to camera in squared meters, he will play or pause all AudioSources.</summary>
	public float npcAudioLodDistanceSqr = 20f * 20;
	/// <summary>If object is closer to camera in squared meters, he will start or stop navAgents and will stop or start activting NPC states.</summary>
	public float navLodDistanceSqr = 50f * 50;
	/// <summary>If object is closer to camera in squared meters, he will start or stop navAgents and will stop or start activting NPC states.</summary>
	public float vehicleLodDistanceSqr = 50f * 50;
    #endregion
	#region -INPUT-
	[ComplexHeader("Player", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Green)]
	
	public float maxInteractionDistance = 3f;

	// Third person
	public Vector2 minMaxCharCamDistance = new Vector2(3f, 6f);
	public float thirdPersonNearPlane	= 0.35f;

	// First person
	public float firstPersonNearPlane 	= 0.2f;

	// Cashier person
	public float cashierPersonNearPlane = 0.15f;

	// Bus driver
	public Vector2 minMaxBusCamDistance = new Vector2(10f, 18f);

	public float speedForMaxRetarderPower = 50f;
	public Vector2 minMaxSteerSpeed = new Vector2(0.25f, 1.5f);
	public float maxSteeringSpeedReachDuration = 1.25f;
	public float steeringResetFactor = 2.5f;
	public float suspensionTargetPos = 0.7f;

	public Vector2 cameraAngleLimitHorizontalDEG = new Vector2(-75f, 75f);
	public Vector3 cameraAngleLimitsVertical = new Vector3(25f, 5f, 1f);
	public float delayBeforeAutomaticGearShift = 1f;


	public int maxCompanyDept = -100000;

	[ReorderableList(false, false)]
	public List<UnlockData> unlocksPerLevel = new List<UnlockData>();
	
	#endregion

	#region -Multiplayer
	[ComplexHeader("Multiplayer", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Yellow)]
	public int maxPlayersPerCompany = 32;
	#endregion

	#region -MISSIONS-

	/// <summary>
	/// Private but serialized, so it is set in the Inspector; other code gets it only through
	/// getmission02ApredefinedRoute.
	/// </summary>
	[SerializeField]
	[Tooltip("The predefined route a company has when it is first created.")]
	List<int> mission02ApredefinedRoute = new List<int>{0, 1, 2};

	/// <summary>
	/// AsReadOnly wraps the list without copying it: callers see later edits to the serialized
	/// list, while calls such as Add on the wrapper throw NotSupportedException.
	/// </summary>
	public IList<int> getmission02ApredefinedRoute()
    {
		return mission02ApredefinedRoute.AsReadOnly();
    }

	[Tooltip("The bus model with this ID will be given as reward for mission 02.")]
	public string mission02rewardBusID = "GARRETRADefaultBus_" + 1;

	[Tooltip("The reputation the player needs to reach to fulfill goal B in mission 04.")]
	public float mission04BminReputationLevel = 7f;
	/// <summary>Max interval for fast route in mission 05, goal B [min].</summary>
	[Tooltip("Max interval for fast route in mission 05, goal B [min].")]
	public float mission05BmaxIntervalMinutes = 10;
	[Range(0f, 1f)]
	[Tooltip("The minimum percentage of connected busstops (mission 7). NOTE: percentage of ALL busstops, not just the reachable ones!")]
	public float mission05EminConnected = 0.65f;
	/// <summary>Max interval for fast route in mission 06, goal B [min].</summary>
	[Tooltip("Max interval for fast route in mission 06, goal B [min].")]
	public float mission06BmaxIntervalMinutes = 10;

	[Tooltip("Busses newer than this are considered as modern busses.")]
	public int mission06CmanufacturingYearForModernBusses = 2010;
	public int mission06CminModernBusses = 3;

	/// <summary>
	/// Each entry is a ListOfStations, an int list wrapped in a class, giving a list of lists that
	/// Unity can serialize.
	/// </summary>
	[Tooltip("The sight-seeing bus stops that need to be connected by the tourist route.")]
	public List<ListOfStations> mission07AsightBusStops = new List<ListOfStations>();

	/// <summary>Max interval for the tourist route [min].</summary>
	[Tooltip("Max interval for the tourist route [min].")]
	public float mission07AmaxIntervalMinutes = 20;
	/// <summary>Max duration for the tourist route [min].</summary>
	[Tooltip("Max duration for the tourist route [min].")]
	public float mission07AmaxDurationMinutes = 10f;

	/// <summary>Max interval for fast route in mission 06, goal B [min].</summary>
	[Tooltip("Max interval for fast route in mission 06, goal B [min].")]
	public float mission07BmaxIntervalMinutes = 10;
	[Range(0f, 1f)]
	[Tooltip("The minimum percentage of connected busstops (mission 7).")]
	public float mission07CminConnected = 0.9f;

	#endregion
	#region -IN BUS EVENTS-

	[ComplexHeader("In Bus Events", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Cyan)]

	public List<DialogSet> troubleMakerDialogSets = new List<DialogSet>();

	#endregion
	#region -NPC Driver-
	[ComplexHeader("NPC Driver", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Yellow)]
	public Vector2 minMaxNPCDriverEfficiency = new Vector2(0.3f, 0.9f);
	public Vector2 minMaxNPCDriverTickSalary = new Vector2(500, 1700);
	public int maxTickCountBetweenLevelUp = 20;
	public List<Sprite> npcDriverSpritesMale = new List<Sprite>();
	public List<Sprite> npcDriverSpritesFemale = new List<Sprite>();

    // tickets
	[Header("Tickets")]
	public List<TicketInfo> ticketPricings = new List<TicketInfo>();
	public List<Money> moneyPrefabList = new List<Money>();
	
    #endregion

	#region -PASSENGERS-

	[ComplexHeader("AI", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Blue)]
	public float passengerPathSearchRadius = 200f;

	#endregion

	public float vehicleSensoryDataUpdateInterval = 0.25f;
	public float vehicleSensorRangeClose = 14.0f;
	public float vehicleNearbyRange = 35;
	public float vehicleSensorSegmentLength = 10.0f;
	public float maxVehicleForwardSamplingDistance = 2;
	public float minSafetyDistance = 1.0f;
	public float maxOffsetForFirmlyOnLane = 1.0f;
	public float maxAngleCosForFirmlyOnLane = 0.85f;
	public float sqrVelToBrakeDistanceFactor = 0.07f;
	public float sqrVelToSafetyDistanceFactor = 0.1f;
    public float sittingPassengerSpawningProbability = 0.2f;

	#region -BUS DATABASE-
	/// <summary>
	/// busDatabase is the built-in source for getBusDB and also the list that getBusModel's
	/// fallback indexes by position.
	/// </summary>
	[ComplexHeader("Busses", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Green)]

	[SerializeField]
	List<BusModel> busDatabase = new List<BusModel>();

	/// <summary>
	/// Rebuilt from scratch by every getBusDB call and returned by reference, so a caller holding
	/// it sees the next rebuild, or an empty dictionary after clearModdedBusses.
	/// </summary>
	Dictionary<string, BusModel> _busDatabase = new Dictionary<string, BusModel>(16);

	/// <summary>
	/// Private and without SerializeField, so Unity does not save it; it holds only buses
	/// registered at run time through addModdedBus.
	/// </summary>
	List<BusModel> _modBusDatabase = new List<BusModel>();

	public List<Color> busColors = new List<Color> { Color.red };
	/// <summary>
	/// Reused by getBusColors; each call clears and refills this same instance.
	/// </summary>
	Dictionary<string, Color> _tmpBusColors = new Dictionary<string, Color>();

	public long paintJobCost = 2500;

	[SerializeField]
	List<DecalInfo> _builtinDecals = new List<DecalInfo>();

	/// <summary>
	/// Shared result of getDecalTextures, cleared at the start of every call.
	/// </summary>
	Dictionary<string, DecalInfo> _tmpDecalTextures = new Dictionary<string, DecalInfo>(32);

	public long decalChangeCost = 1000;

	[SerializeField]
	List<DecalInfo> _builtinAds = new List<DecalInfo>();

	/// <summary>
	/// Shared result of getAdTextures, cleared at the start of every call.
	/// </summary>
	Dictionary<string, DecalInfo> _tmpAdTextures = new Dictionary<string, DecalInfo>();

	public long adWeeklyEarnings = 500;
	public long adOneTimeChangeCost = 2000;

	#endregion


    #region -CARS-
    public List<Color> carColors = new List<Color>() { Color.red };

	public float carFlareBrightnessFactor = 0.7f;
	public float carFlareGlobalScaleFactor = 0.7f;
	public float carFlareStarScaleFactor = 0.67f;
	public float carFlareAnamorphFlareScaleFactor = 0.7f;

	#endregion

	#region -MISC-

	[ComplexHeader("UI Colors", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Yellow)]
	public List<Color> routeColorPoolByID = new List<Color>();
	public List<Color> districtColorByID = new List<Color>();

	public Color curRouteNextLineColor = Color.white;
	public Color curRouteOtherLineColor = Color.white;
	public Color curRouteNextStopColor = Color.white;
	public Color curRouteOtherStopColor = Color.white;

    [ComplexHeader("Misc", HeavyDutyInspector.Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Cyan)]
	public List<Material> busstopAdMaterials = new List<Material>();

    [Tooltip("Random ones from these prefabs will be spawned in the flower pots.")]
    public List<GameObject> flowerPrefabs = new List<GameObject>();

    public List<AudioClip> defaultRadioTracks = new List<AudioClip>();

	/// <summary>
	/// Searched in list order by getControllerName, so when several presets match one joystick, the
	/// earliest one's name is used.
	/// </summary>
	public List<ControllerPreset> controllerPresets = new List<ControllerPreset>();

    [Tooltip("The keycode that will pause the video clip playback.")]
    public KeyCode pauseKey = KeyCode.Space;
	[Tooltip("The keycode that will skip the currently playing video clip.")]
	public KeyCode skipKey = KeyCode.Escape;

	#endregion

	#region -DLC-
	/// <summary>
	/// Each entry adds buses, decals and ads to the catalogs; appID is both the ownership key
	/// passed to SteamManager and the value stamped into requiredDLC of each of its buses.
	/// </summary>
	public List<DLCInfo> DLCs = new List<DLCInfo>();

	/// <summary>
	/// Conditional makes the compiler drop every call to this method unless UNITY_EDITOR is
	/// defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void getNamesFromScenes()
    {
	}

	/// <summary>
	/// Required by ISerializationCallbackReceiver; Unity calls it before writing the asset and
	/// OnAfterDeserialize after reading it.
	/// </summary>
	public void OnBeforeSerialize()
	{
	}

	public void OnAfterDeserialize()
	{
	}

    #endregion


    /// <summary>
    /// portraitID indexes the male or female list directly; an ID outside that list's range throws
    /// ArgumentOutOfRangeException, so IDs must fit the list that male selects.
    /// </summary>
    public Sprite getDriverPortrait(bool male, int portraitID)
    {
		if (male)
			return npcDriverSpritesMale[portraitID];

		return npcDriverSpritesFemale[portraitID];
    }

	/// <summary>
	/// Returns the price of the first entry whose type and price class both match, so with
	/// duplicate pairs the later entries are never read; with no match it returns -1 instead of
	/// throwing.
	/// </summary>
	public float getTicketPrice(TicketType type, TicketPriceClass priceClass)
	{
		var ticketInfo = ticketPricings.Find(x => x.ticketType == type && x.ticketPriceClass == priceClass);
		if (ticketInfo == null)
			return -1;
		return ticketInfo.price;
	}

	/// <summary>
	/// Looks the ID up in a freshly rebuilt getBusDB, so modded and DLC buses are found by busId.
	/// </summary>
	public BusModel getBusModel(string busModel)
	{
		var busDB = getBusDB();

		BusModel outValue;

		if (busDB.TryGetValue(busModel, out outValue))
			return outValue;
		
		// On a miss, the text before the first underscore is parsed as a position in the built-in
		// busDatabase: "3_anything" returns busDatabase[3]. An ID without an underscore makes
		// IndexOf return -1 and Substring then throws; a non-numeric prefix makes int.Parse throw.
		int tmpID = int.Parse(busModel.Substring(0, busModel.IndexOf("_", 0)));

		return busDatabase[tmpID];
	}

	/// <summary>
	/// Rebuilds the lookup on every call in a fixed order: built-in list, then DLCs, then mods.
	/// Because each later write replaces an existing key, a DLC bus overrides a built-in one with
	/// the same busId, and a mod bus overrides both.
	/// </summary>
	public Dictionary<string, BusModel> getBusDB()
	{
		// first add existing!
		_busDatabase.Clear();
		foreach (var x in busDatabase)
			_busDatabase[x.busId] = x;

		foreach (var dlc in DLCs)
        {
			// Null DLC entries are skipped rather than read.
			if (dlc == null)
				continue;

			foreach (var b in dlc.busses)
			{
				// Writes into the shared BusModel object itself, so after any getBusDB call every
				// DLC bus carries its DLC's appID in requiredDLC, whether or not the player owns
				// it.
				b.requiredDLC = dlc.appID;
				
				_busDatabase[b.busId] = b;
			}
        }

		foreach (var x in _modBusDatabase)
			_busDatabase[x.busId] = x;

		return _busDatabase;
	}

    /// <summary>
    /// Returns the serialized list itself, not a copy, so changes made by a caller change the
    /// asset's built-in list.
    /// </summary>
    public List<BusModel> getBuiltinBusModels()
    {
		return busDatabase;
    }

	/// <summary>
	/// Takes effect on the next getBusDB call, which copies mod buses in last.
	/// </summary>
	public void addModdedBus(BusModel moddedBus)
	{
		_modBusDatabase.Add(moddedBus);
	}

	public void clearModdedBusses()
	{
		_modBusDatabase.Clear();
		// Also empties the shared lookup, so it stays empty until getBusDB rebuilds it without the
		// removed mods.
		_busDatabase.Clear();
	}

	/// <summary>
	/// Keys follow list position with no padding. Three colors give GARRETRADefaultColor_0, _1 and
	/// _2. Reordering busColors therefore changes which color each key names.
	/// </summary>
	public Dictionary<string, Color> getBusColors()
	{
		_tmpBusColors.Clear();
		int tmpIndex = 0;
		foreach (Color c in busColors)
			_tmpBusColors["GARRETRADefaultColor_" + tmpIndex++] = c;

		return _tmpBusColors;
	}


	/// <summary>
	/// Keys are built in three passes into one shared dictionary: mod decals under their own ids
	/// with unlockIndex -1, then built-in decals, then DLC decals, with later writes replacing
	/// equal keys. The running index keeps DLC keys stable: with 3 built-in decals and an unowned
	/// first DLC of 2, the index jumps from 3 to 5, so the next DLC's decals start at _05 whether
	/// or not the first is owned.
	/// </summary>
	public Dictionary<string, DecalInfo> getDecalTextures(bool includingMods = true, bool ignoreRequiredDLC = false )
	{
		_tmpDecalTextures.Clear();

		// from mods
		if (includingMods)
			foreach (var x in GARRETRAFriendSingleton<ModManager>.instance<ConfigData>(this).ModDecals)
				_tmpDecalTextures[x.id] = new DecalInfo { texture = x.texture, unlockIndex = -1};


		// built-in
		int tmpIndex = 0;
		addIndexedTextures(_tmpDecalTextures, Config.data._builtinDecals, "GARRETRADefaultDecal_", ref tmpIndex);


		// from DLCs
		foreach (var dlc in DLCs)
		{
			// With ignoreRequiredDLC true, ownership is not checked and every DLC's decals are
			// added.
			if (!ignoreRequiredDLC && !GARRETRASingleton<SteamManager>.inst.ownsGame(dlc.appID))
			{
				// reserve an index in order dictionaries don't get messed up.
				tmpIndex += dlc.decals.Count;
				continue;
			}

			addIndexedTextures(_tmpDecalTextures, dlc.decals, "GARRETRADefaultDecal_", ref tmpIndex);
		}

		return _tmpDecalTextures;
	}

	/// <summary>
	/// Builds ad keys the same way as getDecalTextures, but with no mod pass: built-in ads first,
	/// then DLC ads. With 4 built-in ads the keys run from GARRETRADefaultAd_00 to
	/// GARRETRADefaultAd_03, and the first DLC's ads start at _04, or that DLC's count is skipped
	/// if it is not owned.
	/// </summary>
	public Dictionary<string, DecalInfo> getAdTextures(bool ignoreRequiredDLC = false )
	{
		_tmpAdTextures.Clear();
		
		// built-in
		int tmpIndex = 0;
		addIndexedTextures(_tmpAdTextures, Config.data._builtinAds, "GARRETRADefaultAd", ref tmpIndex);


		// from DLCs
		foreach (var dlc in DLCs)
		{
			if (!ignoreRequiredDLC && !GARRETRASingleton<SteamManager>.inst.ownsGame(dlc.appID)) 
			{
				// reserve an index in order dictionaries don't get messed up.
				tmpIndex += dlc.ads.Count;
				continue;
			}

			addIndexedTextures(_tmpAdTextures, dlc.ads, "GARRETRADefaultAd", ref tmpIndex);
		}

		return _tmpAdTextures;
	}

	/// <summary>
	/// index is passed by ref so consecutive calls keep one running count: each added texture takes
	/// the current value and moves it on by one, so the caller continues from where the last list
	/// ended. An existing key is overwritten, not rejected.
	/// </summary>
	void addIndexedTextures(Dictionary<string, DecalInfo> dictionary, List<DecalInfo> texturesToAdd, string prefix, ref int index)
    {
		foreach (var t in texturesToAdd)
		{
			// The index is padded to at least two digits. Decals become
			// "GARRETRADefaultDecal__05", since that prefix already ends in "_". Ads become
			// "GARRETRADefaultAd_05", and index 100 or more gives three digits.
			dictionary[prefix + "_" + index.ToString("00")] = t;
			index++;
		}
	}

	/// <summary>
	/// Returns "none" for a null controller, the first matching preset's name for a joystick that a
	/// preset recognizes, and otherwise the controller's own name; any controller that is not a
	/// Joystick skips the preset search because the cast gives null.
	/// </summary>
	public string getControllerName(Controller controller)
    {
		if (controller == null)
			return "none";
		
		var joystick = controller as Joystick;

		var preset = joystick == null ? null : controllerPresets.Find(x => x.isValidFor(joystick));
		if (preset != null)
			return preset.name;

		return controller.name;
	}

	[Serializable]
	public class TrafficIndicationIcons
	{
		public UnityEngine.Sprite warning;
		public UnityEngine.Sprite trafficJam;
	}

	[Serializable]
	public class UnlockData
	{
		public int newBusUnlocks;

		public int newColorUnlocks;

		public int newDecalUnlocks;

        public int newAdUnlocks;

        public int newDriverApplications;

		public int newCompanyGarages;

		/// <summary>
		/// Adds every counter of data onto this instance and leaves data unchanged, so repeated
		/// calls build a running total, e.g. 2 bus unlocks plus 1 gives 3.
		/// </summary>
		public void add(UnlockData data)
        {
			this.newBusUnlocks += data.newBusUnlocks;
			this.newColorUnlocks += data.newColorUnlocks;
			this.newDecalUnlocks += data.newDecalUnlocks;
			this.newAdUnlocks += data.newAdUnlocks;
			this.newDriverApplications += data.newDriverApplications;
			this.newCompanyGarages += data.newCompanyGarages;
		}
	}

	[Serializable]
	public class ListOfStations
	{
		public List<int> stations = new List<int>();
	}

	/// <summary>
	/// Dialog set for an in-bus event NPC.
	/// </summary>
	[Serializable]
	public class DialogSet
	{
		/// <summary>Loca for the NPC when he gets calmed. E.g. "You did the right thing."</summary>
		public GARRETRALocaKey calmedLoca;
		/// <summary>Loca that the player can read during even. E.g. "Please stop following the guide's instructions."</summary>
		public List<GARRETRALocaKey> threadLocas = new List<GARRETRALocaKey>();
		/// <summary>The dialog with which the NPC can finish the situation.</summary>
		public List<GARRETRALocaKey> finalLocas = new List<GARRETRALocaKey>();
	}

	[Serializable]
	public class TicketInfo
	{
		public TicketType ticketType;
		public TicketPriceClass ticketPriceClass;
		public float price;
		[SerializeField]
		[Tooltip("Just for a better overview in the Inspector, has no effect on the ticket itself")]
		string _name = string.Empty;
	}

	[Serializable]
	public class BusModel
	{
		public string modelName = "GARRETRA BusModel";
		public GameObject prefab;
		public int buyValue;
		public int costPerTick;

		public int weight;

		public int unlockIndex = 0;
		/// <summary>
		/// Hidden in the Inspector; getBusDB overwrites it with the owning DLC's appID, while
		/// built-in and mod buses keep whatever value they already hold.
		/// </summary>
		[HideInInspector]
		public uint requiredDLC;

		public int numOfSeats;
		public bool isBendyBus;
		
		public int yearOfManifacture;
		public bool hasAutomaticRamp;

		public Sprite busPreview;

		/// <summary>
		/// Key in the getBusDB lookup; a later source with the same busId replaces an earlier one.
		/// </summary>
		public string busId;
	}

	[Serializable]
	public class DecalInfo
	{
		public Texture texture;
		public int unlockIndex;
	}

	[Serializable]
	public class ControllerPreset
    {
		public Settings.ControllerSensitivities sensitivitySettings;

		public string name = "what's my name again?";

		public List<string> matchingProductGuids = new List<string>();
		
		public List<string> matchingRewiredGuids = new List<string>();

		/// <summary>
		/// Matches when the joystick's hardwareTypeGuid, as a string, is listed exactly in
		/// matchingRewiredGuids, or when its hardwareIdentifier contains one of
		/// matchingProductGuids, tested through HelperFunctions.Contains.
		/// </summary>
		public bool isValidFor(Joystick joystick)
        {
			return matchingRewiredGuids.Contains(joystick.hardwareTypeGuid.ToString()) ||
				HelperFunctions.Contains(matchingProductGuids, x => joystick.hardwareIdentifier.Contains(x));
		}

		/// <summary>
		/// Unlike the Joystick overload, both checks here need an exact string match.
		/// </summary>
		public bool isValidFor(InputSetup.RobustGUID robustGuid)
		{
			return matchingRewiredGuids.Contains(robustGuid.rewiredGuid) ||
				matchingProductGuids.Contains(robustGuid.productGUID);
		}
	}

	[Serializable]
	public class DLCInfo
    {
		public UInt32 appID;

		public List<BusModel> busses = new List<BusModel>();

		public List<DecalInfo> decals = new List<DecalInfo>();
		public List<DecalInfo> ads = new List<DecalInfo>();
		public List<AudioClip> tracks = new List<AudioClip>();
	}
}
