/*
 * Finds mods in a local Modding staging folder and in subscribed Steam Workshop items, turning
 * each Data/<Type>.ini into a ModEntry that holds a type-specific Mod built from that ini. onAwake
 * clears modded buses, creates one list per ModType, scans, then applies, in that order. applyMods
 * sorts each type's entries by the priority stored in CustomSettings and activates the active
 * ones; unloadMods rolls them back. Static loaders read textures and audio synchronously and
 * register the objects they create in a shared static list, which onDestroy destroys after rolling
 * the mods back.
 */
using HeavyDutyInspector;
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ModManager : GARRETRAFriendSingleton<ModManager>
{
	/// <summary>
	/// Member names double as ini file names: a mod folder provides Data/Bus.ini for a Bus entry,
	/// so renaming a member changes which file is looked for.
	/// </summary>
	public enum ModType
	{
		City,
		Texture,
		Decals,
		Music,
		Bus,
		Traffic
	}

	/// <summary>
	/// One mod of one type found in one folder; a folder with inis for several types yields several
	/// entries that share the same priorityId.
	/// </summary>
	public class ModEntry
	{
		public string name;

		public string iniFile;

		/// <summary>
		/// Built by createEntry from the same ini; its rootFolder is the Data folder joined with
		/// the ini's BaseFolder.
		/// </summary>
		public Mod mod;

		public ModType type;

		/// <summary>
		/// Read from the ini's General/Active key, false when absent; only active entries are
		/// activated, rolled back or returned by getActiveMods.
		/// </summary>
		public bool active;

		/// <summary>
		/// Key into CustomSettings.data.modPriorities, as the Mods menu keys it: the mod's folder
		/// path, or the published file id of a workshop item.
		/// </summary>
		public string priorityId;
	}

	[SerializeField]
	private AIDirector aiDirector;

	[SerializeField]
	public Transform busPool;

	/// <summary>
	/// onAwake gives every ModType an empty list here, so later lookups by type find a list;
	/// scanModFolders appends the entries.
	/// </summary>
	private Dictionary<ModType, List<ModEntry>> modEntries = new Dictionary<ModType, List<ModEntry>>();

	/// <summary>
	/// Filled by MusicMod.activateMod, which appends its clips.
	/// </summary>
	private List<AudioClip> modPlaylist = new List<AudioClip>();

	private List<DecalsMod.ModDecalData> modDecalList = new List<DecalsMod.ModDecalData>();

	/// <summary>
	/// Reused result buffer for getActiveMods, preallocated for 32 entries.
	/// </summary>
	private List<ModEntry> _tmpEntries = new List<ModEntry>(32);

	/// <summary>
	/// Static, so objects registered by any instance or by the static loaders are destroyed
	/// together in onDestroy.
	/// </summary>
	private static List<UnityEngine.Object> _instantiatedResources = new List<UnityEngine.Object>();

	private static string _modRootFolderName = string.Empty;

	public IList<ModEntry> getActiveMods()
	{
		// Clearing the shared buffer also changes the read-only list returned by an earlier call,
		// so a caller must copy it to keep it.
		_tmpEntries.Clear();
		Dictionary<ModType, List<ModEntry>>.ValueCollection.Enumerator enumerator = modEntries.Values.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				List<ModEntry> current = enumerator.Current;
				if (current != null)
				{
					_tmpEntries.AddRange(current.FindAll((ModEntry x) => x.active));
				}
			}
		}
		finally
		{
			enumerator.Dispose();
		}
		return _tmpEntries.AsReadOnly();
	}

	public List<AudioClip> ModPlaylist
	{
		get
		{
			return modPlaylist;
		}
		set
		{
			modPlaylist = value;
		}
	}

	public List<DecalsMod.ModDecalData> ModDecals
	{
		get
		{
			return modDecalList;
		}
	}

	public static string ModStagingRootFolderName
	{
		get
		{
			// Built on first access and then cached: the Modding folder sits beside the Data
			// folder, one level above Application.dataPath.
			if (_modRootFolderName == string.Empty)
			{
				_modRootFolderName = Application.dataPath + "/../Modding";
			}
			return _modRootFolderName;
		}
	}

	public static List<string> getTextureFilenames(string rootFolder)
	{
		List<string> list = new List<string>();
		// Results are grouped by extension in png, jpg, jpeg order; TextureMod applies them in
		// this order, so a later file with the same base name replaces an earlier one.
		list.AddRange(Directory.GetFiles(rootFolder, "*.png"));
		list.AddRange(Directory.GetFiles(rootFolder, "*.jpg"));
		list.AddRange(Directory.GetFiles(rootFolder, "*.jpeg"));
		return list;
	}

	public static List<string> getMusicFilenames(string rootFolder)
	{
		List<string> list = new List<string>();
		// Only these six extensions are collected, grouped in this order; other audio files in the
		// folder are ignored.
		list.AddRange(Directory.GetFiles(rootFolder, "*.ogg"));
		list.AddRange(Directory.GetFiles(rootFolder, "*.wav"));
		list.AddRange(Directory.GetFiles(rootFolder, "*.xm"));
		list.AddRange(Directory.GetFiles(rootFolder, "*.it"));
		list.AddRange(Directory.GetFiles(rootFolder, "*.mod"));
		list.AddRange(Directory.GetFiles(rootFolder, "*.s3m"));
		return list;
	}

	protected override void onAwake()
	{
		base.onAwake();
		// The config starts with no modded buses before the scan and apply below.
		Config.data.clearModdedBusses();
		Array values = Enum.GetValues(typeof(ModType));
		// Every type gets a list before scanning, because scanModFolders, applyMods, unloadMods
		// and isModTypeActive index modEntries by type without checking.
		foreach (ModType key in values)
		{
			modEntries[key] = new List<ModEntry>();
		}
		// Scanning must come before applying, since applyMods only walks entries that have already
		// been collected.
		scanModFolders();
		applyMods();
	}

	public void scanModFolders()
	{
		// Without the staging folder the method returns before the Workshop scan too, so
		// subscribed items are not loaded either.
		if (!Directory.Exists(ModStagingRootFolderName))
		{
			UnityEngine.Debug.Log("Mod folder does not exist!");
			return;
		}
		string[] directories = Directory.GetDirectories(ModStagingRootFolderName);
		foreach (string modFolder in directories)
		{
			// Each staging entry must contain exactly one subfolder, e.g.
			// Modding/MyPack/MyPack/Data/Bus.ini; zero or several subfolders log an error and skip
			// that entry.
			if (Directory.GetDirectories(modFolder).Length != 1)
			{
				UnityEngine.Debug.LogError("Only single folders are allowed for the staging directory");
				continue;
			}
			string modRootFolder = Directory.GetDirectories(modFolder)[0];
			Array values = Enum.GetValues(typeof(ModType));
			foreach (ModType item in values)
			{
				string name = Enum.GetName(typeof(ModType), item);
				// A missing Data folder yields no entries; otherwise each type whose ini exists
				// adds one entry, with the inner folder path as its priorityId.
				if (Directory.Exists(modRootFolder + "/Data"))
				{
					if (!File.Exists(modRootFolder + "/Data/" + name + ".ini"))
					{
						continue;
					}
					modEntries[item].Add(createEntry(item, modRootFolder, modRootFolder + "/Data"));
				}
			}
		}
		// Steam calls start here; with no subscriptions the scan ends.
		if (SteamUGC.GetNumSubscribedItems() == 0)
		{
			return;
		}
		// There is room for at most 256 subscribed items; the loop visits every slot and keeps
		// only those for which GetItemInstallInfo reports an install folder.
		PublishedFileId_t[] subscribedItems = new PublishedFileId_t[256];
		SteamUGC.GetSubscribedItems(subscribedItems, 256u);
		int i = 0;
		ulong punSizeOnDisk = default(ulong);
		string pchFolder = default(string);
		uint punTimeStamp = default(uint);
		while (i < subscribedItems.Length)
		{
			PublishedFileId_t publishedFileId_t = subscribedItems[i];
			// The install folder path is read with a limit of 128 characters.
			if (SteamUGC.GetItemInstallInfo(publishedFileId_t, out punSizeOnDisk, out pchFolder, 128u, out punTimeStamp))
			{
				// The same one-subfolder rule applies as for staging folders, but other layouts
				// are skipped without logging.
				if (Directory.GetDirectories(pchFolder).Length == 1)
				{
					string workshopModFolder = Directory.GetDirectories(pchFolder)[0];
					Array modTypes = Enum.GetValues(typeof(ModType));
					foreach (ModType modType in modTypes)
					{
						string typeName = Enum.GetName(typeof(ModType), modType);
						if (Directory.Exists(workshopModFolder + "/Data"))
						{
							if (!File.Exists(workshopModFolder + "/Data/" + typeName + ".ini"))
							{
								continue;
							}
							// Workshop entries use the published file id as priorityId and also
							// pass it as workshopId, so bus ids and decal mods carry it.
							modEntries[modType].Add(createEntry(modType, publishedFileId_t.m_PublishedFileId.ToString(), workshopModFolder + "/Data", publishedFileId_t.m_PublishedFileId));
						}
					}
				}
			}
			i++;
		}
	}

	public void applyMods()
	{
		Array values = Enum.GetValues(typeof(ModType));
		foreach (ModType key in values)
		{
			List<ModEntry> list = modEntries[key];
			// Sorts in ascending priority: an entry with value 1 activates before one with 3, so
			// the higher value runs last. The comparison looks up both priorityIds in
			// modPriorities, so every scanned entry needs a value there.
			list.Sort((ModEntry x, ModEntry y) => CustomSettings.data.modPriorities[x.priorityId].CompareTo(CustomSettings.data.modPriorities[y.priorityId]));
			List<ModEntry>.Enumerator enumerator = modEntries[key].GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ModEntry current = enumerator.Current;
					// Inactive entries stay in the list, sorted but untouched.
					if (current.active)
					{
						current.mod.activateMod();
					}
				}
			}
			finally
			{
				enumerator.Dispose();
			}
		}
	}

	public void unloadMods()
	{
		Array values = Enum.GetValues(typeof(ModType));
		foreach (ModType key in values)
		{
			// Rolls back active entries in the current list order, which after applyMods is
			// ascending priority, the same order in which they were activated.
			List<ModEntry>.Enumerator enumerator = modEntries[key].GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					ModEntry current = enumerator.Current;
					if (current.active)
					{
						current.mod.rollback();
					}
				}
			}
			finally
			{
				enumerator.Dispose();
			}
		}
	}

	/// <summary>
	/// Opens &lt;modDirectory&gt;/&lt;Type&gt;.ini, fills the common fields from its General
	/// section, builds the type-specific Mod and then sets rootFolder. The parser is closed only
	/// after all reads, including those made inside createBusMod and createCityMod.
	/// </summary>
	private ModEntry createEntry(ModType modType, string priorityId, string modDirectory, ulong workshopId = 0uL)
	{
		string typeName = Enum.GetName(typeof(ModType), modType);
		string filePath = modDirectory + "/" + typeName + ".ini";
		INIParserBUS iNIParserBUS = new INIParserBUS();
		iNIParserBUS.Open(filePath);
		ModEntry modEntry = new ModEntry();
		modEntry.name = iNIParserBUS.ReadValue("General", "Name", "DefaultName");
		modEntry.type = modType;
		modEntry.iniFile = filePath;
		modEntry.active = iNIParserBUS.ReadValue("General", "Active", false);
		modEntry.priorityId = priorityId;
		// Decals receive workshopId, which is 0 for staging mods; Music and Texture mods take
		// everything from rootFolder.
		switch (modType)
		{
		case ModType.Bus:
		{
			BusMod busMod = createBusMod(iNIParserBUS, workshopId);
			modEntry.mod = busMod;
			break;
		}
		case ModType.City:
		{
			CityMod cityMod = createCityMod(iNIParserBUS);
			modEntry.mod = cityMod;
			break;
		}
		case ModType.Decals:
		{
			DecalsMod decalsMod = new DecalsMod(workshopId);
			modEntry.mod = decalsMod;
			break;
		}
		case ModType.Music:
		{
			MusicMod musicMod = new MusicMod();
			modEntry.mod = musicMod;
			break;
		}
		case ModType.Texture:
		{
			TextureMod textureMod = new TextureMod();
			modEntry.mod = textureMod;
			break;
		}
		case ModType.Traffic:
		{
			TrafficMod trafficMod = new TrafficMod();
			trafficMod.trafficDirector = aiDirector.getTrafficDirector();
			trafficMod.passengerDirector = aiDirector.getPassengerDirector();
			// Each traffic default is the director's current value, so a key missing from the ini
			// leaves that setting as it was when activateMod copies the values back.
			trafficMod.maxVehicleCount = (int)iNIParserBUS.ReadValue("Traffic Settings", "MaxVehicleCount", aiDirector.getTrafficDirector().maxTotalVehicleCount);
			trafficMod.vehicleSpawnInterval = (float)iNIParserBUS.ReadValue("Traffic Settings", "VehicleSpawnInterval", aiDirector.getTrafficDirector().spawnInterval);
			trafficMod.startVehicleCount = (int)iNIParserBUS.ReadValue("Traffic Settings", "StartVehicleCount", aiDirector.getTrafficDirector().initialSpawnCount);
			trafficMod.maxPassengerCount = (int)iNIParserBUS.ReadValue("Passenger Settings", "MaxPassengerCount", aiDirector.getPassengerDirector().maxPassengerCount);
			trafficMod.passengerSpawnInterval = (float)iNIParserBUS.ReadValue("Passenger Settings", "PassengerSpawnInterval", aiDirector.getPassengerDirector().spawnInterval);
			modEntry.mod = trafficMod;
			break;
		}
		}
		// BaseFolder defaults to "/", giving <Data>//; with BaseFolder=Music, rootFolder becomes
		// <Data>/Music.
		modEntry.mod.rootFolder = modDirectory + "/" + iNIParserBUS.ReadValue("General", "BaseFolder", "/");
		iNIParserBUS.Close();
		return modEntry;
	}

	private CityMod createCityMod(INIParserBUS parser)
	{
		CityMod cityMod = new CityMod();
		// ObjectSections lists section names. Each named section describes one placed object and
		// points through MaterialSection to another section that holds its material.
		string[] objectSections = parser.ReadValue("Settings", "ObjectSections", new string[0]);
		string[] objectSectionNames = objectSections;
		foreach (string objectSection in objectSectionNames)
		{
			Vector3 position = parser.ReadValue(objectSection, "Position", Vector.Zero);
			Quaternion rotation = parser.ReadValue(objectSection, "Rotation", Vector.IdentityQuat);
			string mesh = parser.ReadValue(objectSection, "MeshFile", string.Empty);
			string materialSection = parser.ReadValue(objectSection, "MaterialSection", string.Empty);
			string baseTexture = parser.ReadValue(materialSection, "BaseTexture", string.Empty);
			string specularTexture = parser.ReadValue(materialSection, "SpecularTexture", string.Empty);
			string normalMap = parser.ReadValue(materialSection, "Normalmap", string.Empty);
			string blendModeName = parser.ReadValue(materialSection, "BlendMode", "Opaque");
			Color albedoColor = parser.ReadValue(materialSection, "Albedo", Color.white);
			float metallic = parser.ReadValue(materialSection, "Metallic", 0.5f);
			float smoothness = parser.ReadValue(materialSection, "Smoothness", 0.5f);
			// Any BlendMode other than exactly "Opaque", including a misspelt one, becomes
			// Transparent; metallic and smoothness default to 0.5 and albedo to white.
			CityMod.CityModEntry entry = new CityMod.CityModEntry
			{
				position = position,
				rotation = rotation,
				modelFilename = mesh,
				albedoColor = albedoColor,
				baseTextureFilename = baseTexture,
				specularTextureFilename = specularTexture,
				normalMapFilename = normalMap,
				metallic = metallic,
				smoothness = smoothness,
				blendMode = ((!(blendModeName == "Opaque")) ? MaterialHelper.BlendMode.Transparent : MaterialHelper.BlendMode.Opaque)
			};
			cityMod.addObjectEntry(entry);
		}
		return cityMod;
	}

	private BusMod createBusMod(INIParserBUS parser, ulong workshopId = 0uL)
	{
		BusMod busMod = new BusMod();
		// Busses lists section names; busIndex counts every listed section, so the generated ids
		// differ within this mod.
		string[] busSections = parser.ReadValue("Settings", "Busses", new string[0]);
		int busIndex = 0;
		string[] busSectionNames = busSections;
		foreach (string busSection in busSectionNames)
		{
			busMod.modEntries.Add(busSection, new BusMod.BusModEntry());
			// Base is required: the empty default makes int.Parse throw, which aborts createEntry
			// for the whole mod.
			int baseIndex = int.Parse(parser.ReadValue(busSection, "Base", string.Empty));
			busMod.modEntries[busSection].baseIndex = baseIndex;
			busMod.modEntries[busSection].modelFilename = parser.ReadValue(busSection, "Model", string.Empty);
			// Ids take the form base_workshopId_index: Base 2 in a staging mod (workshopId 0)
			// gives "2_0_0" for the first listed bus and "2_0_1" for the second.
			busMod.modEntries[busSection].modBusId = baseIndex + "_" + workshopId + "_" + busIndex++;
			// "GARRETRADefaultBus_" plus Base must exist in the bus DB. Its model name forms the
			// default name, e.g. "<modelName> Mod".
			ConfigData.BusModel busModel = Config.data.getBusDB()["GARRETRADefaultBus_" + baseIndex];
			busMod.modEntries[busSection].busName = parser.ReadValue(busSection, "Name", busModel.modelName + " Mod");
			busMod.modEntries[busSection].previewImageFilename = parser.ReadValue(busSection, "PreviewImage", string.Empty);
			// Each mesh section gets its own material list keyed by section name, even if none of
			// its materials pass the checks below.
			string[] meshSections = parser.ReadValue(busSection, "Meshes", new string[0]);
			string[] meshSectionNames = meshSections;
			foreach (string meshSection in meshSectionNames)
			{
				busMod.modEntries[busSection].meshMatEntries.Add(meshSection, new List<BusMod.MaterialEntry>());
				string[] materialSections = parser.ReadValue(meshSection, "Materials", new string[0]);
				string[] materialSectionNames = materialSections;
				foreach (string materialSection in materialSectionNames)
				{
					BusMod.MaterialEntry materialEntry = new BusMod.MaterialEntry();
					// A material without a Shader key is logged and dropped, while the mesh's
					// other materials still load.
					if (parser.IsKeyExists(materialSection, "Shader"))
					{
						materialEntry.shaderName = parser.ReadValue(materialSection, "Shader", string.Empty);
					}
					else
					{
						UnityEngine.Debug.LogError("A mod material entry needs a shader name!");
						continue;
					}
					string blendModeName = parser.ReadValue(materialSection, "BlendMode", string.Empty);
					if (blendModeName == string.Empty)
					{
						UnityEngine.Debug.LogError("A mod material entry needs a proper BlendMode setting");
						continue;
					}
					// Values other than Opaque and Transparent pass the check but leave blendMode
					// as MaterialEntry initialises it.
					if (blendModeName == "Opaque")
					{
						materialEntry.blendMode = MaterialHelper.BlendMode.Opaque;
					}
					else if (blendModeName == "Transparent")
					{
						materialEntry.blendMode = MaterialHelper.BlendMode.Transparent;
					}
					materialEntry.mainColor = parser.ReadValue(materialSection, "Color", Color.white);
					materialEntry.specColor = parser.ReadValue(materialSection, "SpecColor", Color.black);
					materialEntry.metallic = parser.ReadValue(materialSection, "Metallic", 0f);
					materialEntry.smoothness = parser.ReadValue(materialSection, "Smoothness", 0f);
					// Texture slots are added only for keys that are present, keyed by Base,
					// Normals or Specular with the file name as the value.
					addTexture(parser, materialSection, "Base", materialEntry);
					addTexture(parser, materialSection, "Normals", materialEntry);
					addTexture(parser, materialSection, "Specular", materialEntry);
					// The section name becomes the material name.
					materialEntry.materialName = materialSection;
					busMod.modEntries[busSection].meshMatEntries[meshSection].Add(materialEntry);
				}
			}
		}
		return busMod;
	}

	public bool isModTypeActive(ModType modType)
	{
		// Returns true as soon as one entry of the type is active, and false for an empty list.
		List<ModEntry>.Enumerator enumerator = modEntries[modType].GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				ModEntry current = enumerator.Current;
				if (current.active)
				{
					return true;
				}
			}
		}
		finally
		{
			((IDisposable)enumerator).Dispose();
		}
		return false;
	}

	private static void addTexture(INIParserBUS parser, string material, string key, BusMod.MaterialEntry matEntry)
	{
		if (parser.IsKeyExists(material, key))
		{
			matEntry.textureEntries.Add(key, parser.ReadValue(material, key, string.Empty));
		}
	}

	/// <summary>
	/// Lets other code hand objects to the same static list that onDestroy destroys.
	/// </summary>
	public static void addResourceForDestruction(UnityEngine.Object resource)
	{
		_instantiatedResources.Add(resource);
	}

	public static Texture2D loadTextureFromFile(string filePath, bool isNormalMap = false, bool compress = true)
	{
		// Loads synchronously: the empty loop spins on the calling thread until the read
		// completes.
		WWW wWW = new WWW("file:///" + filePath);
		while (!wWW.isDone)
		{
		}
		Texture2D texture = wWW.texture;
		// Mipmaps are used only when both sides are powers of two, so 1024x512 gets them and
		// 1000x1000 does not.
		bool useMipmaps = Mathf.IsPowerOfTwo(texture.width) && Mathf.IsPowerOfTwo(texture.height);
		Texture2D texture2D = new Texture2D(texture.width, texture.height, texture.format, useMipmaps);
		// Pixels are copied into a fresh texture created with the chosen mip setting, and this
		// copy is the one registered and returned.
		texture2D.SetPixels(texture.GetPixels());
		texture2D.Apply(useMipmaps);
		_instantiatedResources.Add(texture2D);
		// Normal maps are converted into a second texture, which NormalMapToUnityFormat registers
		// itself; they get trilinear filtering, while other textures get bilinear.
		Texture2D result = (!isNormalMap) ? texture2D : NormalMapToUnityFormat(texture2D);
		result.filterMode = ((!isNormalMap) ? FilterMode.Bilinear : FilterMode.Trilinear);
		if (compress)
		{
			// Compress(true) uses high-quality compression and applies to the returned texture.
			result.Compress(true);
		}
		wWW.Dispose();
		return result;
	}

	private static Texture2D NormalMapToUnityFormat(Texture2D aTexture)
	{
		// The texture is created linear, so normal data is not gamma-corrected, and it gets
		// mipmaps only if the source has more than one level.
		Texture2D texture2D = new Texture2D(aTexture.width, aTexture.height, aTexture.format, aTexture.mipmapCount > 1, linear: true);
		for (int i = 0; i < aTexture.height; i++)
		{
			for (int j = 0; j < aTexture.width; j++)
			{
				Color pixel = aTexture.GetPixel(j, i);
				Color color = new Color(0f, 0f, 0f, 0f);
				color.r = pixel.g;
				color.g = pixel.g;
				color.b = pixel.g;
				// Green goes to RGB and red to alpha, so a pixel (0.2, 0.7, 1, 1) becomes (0.7,
				// 0.7, 0.7, 0.2); blue and the source alpha are dropped.
				color.a = pixel.r;
				texture2D.SetPixel(j, i, color);
			}
		}
		texture2D.Apply(aTexture.mipmapCount > 1);
		_instantiatedResources.Add(texture2D);
		return texture2D;
	}

	public static AudioClip loadAudioClipFromFile(string filePath)
	{
		WWW wWW = new WWW("file:///" + filePath);
		while (!wWW.isDone)
		{
		}
		// GetAudioClip(false) requests a non-3D clip, and the clip is registered for destruction
		// before it is returned.
		AudioClip audioClip = wWW.GetAudioClip(false);
		_instantiatedResources.Add(audioClip);
		wWW.Dispose();
		return audioClip;
	}

	protected override void onDestroy()
	{
		base.onDestroy();
		// Mods are rolled back before their loaded resources are destroyed.
		unloadMods();
		List<UnityEngine.Object>.Enumerator enumerator = _instantiatedResources.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				UnityEngine.Object current = enumerator.Current;
				UnityEngine.Object.Destroy(current);
			}
		}
		finally
		{
			((IDisposable)enumerator).Dispose();
		}
		// Cleared so that a later instance does not destroy these objects again.
		_instantiatedResources.Clear();
	}
}
