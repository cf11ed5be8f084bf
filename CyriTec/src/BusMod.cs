/*
 * Builds one new bus model for each entry in modEntries. It copies the stock bus prefab picked by
 * the id prefix and replaces that copy's first "geo" child with a Collada model read from
 * rootFolder. It then builds the listed materials for each named mesh and registers the result in
 * the config bus database under the entry's own id, with the stock bus's price and stats. Finally
 * it parents the copy under the manager's bus pool. Registry.executeVehSetup stays false for the
 * whole loop, and every material created is handed to ModManager for later destruction.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BusMod : Mod, GARRETRAFriendSingleton<ModManager>.Friend, GARRETRAFriendSingleton<VehicleSetup>.Friend
{
	#region public variables
	/// <summary>
	/// activateMod reads only the values of this dictionary; the keys are never looked at, so each
	/// value yields one bus whatever its key.
	/// </summary>
	public Dictionary<string, BusModEntry> modEntries = new Dictionary<string, BusModEntry>();
	#endregion

	#region public functions
	public override void activateMod()
	{
		// Cleared before any prefab is instantiated and set back to true at the end, so it stays
		// false across every bus built in this call.
		Registry.executeVehSetup = false;

		foreach (var entry in this.modEntries)
		{
			BusMod.BusModEntry busEntry = entry.Value;

			Vehicle busScript;
			GameObject busPrefab;

			// The id must contain an underscore; the part before the first one picks the stock
			// bus, so "base_7" looks up "GARRETRADefaultBus_base". Without an underscore, IndexOf
			// returns -1 and Substring throws.
			string baseModelString = busEntry.modBusId.Substring(0, busEntry.modBusId.IndexOf("_", 0));
			string busModelString = "GARRETRADefaultBus_" + baseModelString;

			//extract busData from GARRETRA
			ConfigData.BusModel busData = Config.data.getBusDB()[busModelString];

			//get and instantiate prefab
			busPrefab = busData.prefab;
			busPrefab = UnityEngine.Object.Instantiate<GameObject>(busPrefab);
			// The copy is reset to identity rotation before the new model is parented to it, so
			// the model's fixed import rotation is relative to an unrotated bus.
			busPrefab.transform.rotation = Vector.IdentityQuat;

			//detach the first geo child and destroy it because it has missing references while preserving transform
			GameObject dummyGO = null;
			// Takes the first child, in child order, whose name starts with "geo". The prefab must
			// have one, because dummyGO is used without a null check right after.
			for (int i = 0; i < busPrefab.transform.childCount; i++)
			{
				Transform child = busPrefab.transform.GetChild(i);
				if (child.name.StartsWith("geo"))
				{
					dummyGO = child.gameObject;
					break;
				}
			}
			// The child is unparented before Destroy because Unity defers Destroy to the end of
			// the frame. Without the detach, the old geometry would stay under the bus until then.
			dummyGO.transform.parent = null;
			UnityEngine.Object.Destroy(dummyGO);

			//instatiate new model
			StreamReader reader = new StreamReader(rootFolder + "/" + busEntry.modelFilename);
			string fileContents = reader.ReadToEnd();
			reader.Close();

			// The imported model is turned 180 degrees about Y. It is then attached with zero
			// local position, so it sits at the bus origin in place of the removed geometry.
			GameObject modelGO = ColladaImporter.Import(fileContents, Quaternion.Euler(0, 180, 0), Vector.One, Vector.Zero, true, string.Empty);
			modelGO.transform.parent = busPrefab.transform;
			modelGO.transform.localPosition = Vector.Zero;

			//apply materials to mesh
			foreach (string meshName in busEntry.meshMatEntries.Keys)
			{
				// Every transform matching the mesh name gets its own freshly built material
				// array, so no material instance is shared between matches.
				foreach (Transform meshTrans in modelGO.transform.GetAllChildrenByName(meshName))
				{
					// Slot i of this array becomes Renderer.materials[i], so the order of the
					// entry's material list must match the mesh's submesh order.
					Material[] mats = new Material[busEntry.meshMatEntries[meshName].Count];

					for (int i = 0; i < busEntry.meshMatEntries[meshName].Count; i++)
					{
						// Only the "StandardSpecular" case sets this flag. It chooses the Specular
						// workflow keywords below; every other shader name gets Metallic.
						bool spec = false;
						string shaderTypeName = busEntry.meshMatEntries[meshName][i].shaderName;

						// Only these two shader names are handled; any other name gets a plain Standard material.
						switch (shaderTypeName)
						{
							case "StandardMetalness":
								{
									mats[i] = new Material(Shader.Find("Standard"));
									mats[i].SetColor("_Color", busEntry.meshMatEntries[meshName][i].mainColor);

									mats[i].SetFloat("_Metallic", busEntry.meshMatEntries[meshName][i].metallic);
									mats[i].SetFloat("_Glossiness", busEntry.meshMatEntries[meshName][i].smoothness);

									this.checkForTextureAndAssign(busEntry.meshMatEntries[meshName][i], mats[i], "Base", "_MainTex");
									this.checkForTextureAndAssign(busEntry.meshMatEntries[meshName][i], mats[i], "Normals", "_BumpMap", true);
									// In the metalness setup, the single "Specular" texture file
									// fills both the metallic-gloss slot and the occlusion slot
									// below.
									this.checkForTextureAndAssign(busEntry.meshMatEntries[meshName][i], mats[i], "Specular", "_MetallicGlossMap");
									this.checkForTextureAndAssign(busEntry.meshMatEntries[meshName][i], mats[i], "Specular", "_OcclusionMap");
								}
								break;

							case "StandardSpecular":
								{
									spec = true;
									mats[i] = new Material(Shader.Find("Standard (Specular setup)"));
									mats[i].SetColor("_Color", busEntry.meshMatEntries[meshName][i].mainColor);

									mats[i].SetColor("_SpecColor", busEntry.meshMatEntries[meshName][i].specColor);
									mats[i].SetFloat("_Glossiness", busEntry.meshMatEntries[meshName][i].smoothness);

									this.checkForTextureAndAssign(busEntry.meshMatEntries[meshName][i], mats[i], "Base", "_MainTex");
									this.checkForTextureAndAssign(busEntry.meshMatEntries[meshName][i], mats[i], "Normals", "_BumpMap", true);
									this.checkForTextureAndAssign(busEntry.meshMatEntries[meshName][i], mats[i], "Specular", "_SpecGlossMap");
								}
								break;

							default:
								mats[i] = new Material(Shader.Find("Standard"));
								mats[i].SetColor("_Color", busEntry.meshMatEntries[meshName][i].mainColor);
								break;
						}
						// Name, blend mode and workflow keywords are applied after the switch, so
						// they hold for all three shader cases alike.
						mats[i].name = busEntry.meshMatEntries[meshName][i].materialName;
						MaterialHelper.SetupMaterialWithBlendMode(mats[i], busEntry.meshMatEntries[meshName][i].blendMode);
						MaterialHelper.SetMaterialKeywords(mats[i], spec ? MaterialHelper.WorkflowMode.Specular : MaterialHelper.WorkflowMode.Metallic);
					}
					// Each material is registered with ModManager because these runtime materials
					// are not released with the GameObject.
					foreach (Material mat in mats)
						ModManager.addResourceForDestruction(mat);

					//FINALLY!!! Assign the new materials
					meshTrans.GetComponent<Renderer>().materials = mats;
				}
			}

			busScript = busPrefab.GetComponent<Vehicle>();
			if (busScript == null)
			{
				UnityEngine.Debug.Log("Vehicle script was missing on instantiated base prefab! This should not happen!");
			}

			busScript.isModded = true;

			//mod id is the real bus ident
			ConfigData.BusModel true_busData = new ConfigData.BusModel();
			true_busData.prefab = busPrefab;
			true_busData.costPerTick = busData.costPerTick;
			true_busData.buyValue = busData.buyValue;
			true_busData.unlockIndex = busData.unlockIndex;

			// The modded id replaces the stock one, so the database gets a separate entry while
			// the prefab, price and stats come from the stock bus.
			true_busData.busId = busEntry.modBusId;

			// An empty preview filename keeps the stock bus's sprite.
			if (busEntry.previewImageFilename == string.Empty)
				true_busData.busPreview = busData.busPreview;
			else
			{
				Texture2D tex = ModManager.loadTextureFromFile(rootFolder + "/" + busEntry.previewImageFilename, false, false);
				// The sprite covers the whole texture with a centred pivot. For a 256x128 image,
				// the rect is (0, 0, 256, 128) and the pivot is (0.5, 0.5).
				true_busData.busPreview = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}

			true_busData.isBendyBus = busData.isBendyBus;
			true_busData.hasAutomaticRamp = busData.hasAutomaticRamp;
			true_busData.numOfSeats = busData.numOfSeats;
			true_busData.yearOfManifacture = busData.yearOfManifacture;

			//this is necessary for unlimited modded vehicles to work
			true_busData.modelName = busEntry.busName;

			//add modded car to the vehicle database
			Config.data.addModdedBus(true_busData);

			//add to bus pool
			busPrefab.transform.parent = GARRETRAFriendSingleton<ModManager>.instance<BusMod>(this).busPool;
		}

		// Restored only after every entry has been registered and pooled.
		Registry.executeVehSetup = true;
	}
	#endregion

	#region private functions
	/// <summary>
	/// Looks up modTextureName, such as "Normals", in the entry's textureEntries. If the key is
	/// absent, the shader slot is left untouched. Otherwise it loads rootFolder/filename and sets
	/// that texture on shaderTextureName, passing normalMap as the loader's second flag and true as
	/// its third. Example: "Normals" mapped to "n.png" loads rootFolder/n.png into _BumpMap.
	/// </summary>
	private void checkForTextureAndAssign(MaterialEntry materialEntry, Material mat, string modTextureName, string shaderTextureName, bool normalMap = false)
	{
		string filename;
		if (materialEntry.textureEntries.TryGetValue(modTextureName, out filename))
		{
			mat.SetTexture(shaderTextureName, ModManager.loadTextureFromFile(rootFolder + "/" + filename, normalMap, true));
		}
	}
	#endregion

	#region subclasses
	/// <summary>
	/// Describes one material slot of a mesh. shaderName selects the case in activateMod. metallic
	/// is read only for "StandardMetalness" and specColor only for "StandardSpecular".
	/// </summary>
	public class MaterialEntry
	{
		public string shaderName;

		public string materialName;

		public Color mainColor;
		public Color specColor;
		public float metallic;
		public float smoothness;

		public MaterialHelper.BlendMode blendMode;

		/// <summary>
		/// Stores texture file names that are then loaded and processed on mod activation.
		/// </summary>
		public Dictionary<string, string> textureEntries = new Dictionary<string, string>();
	}

	public class BusModEntry
	{
		public int baseIndex;
		public string modelFilename;
		public string busName;
		public string previewImageFilename; //leave empty to not change preview image

		/// <summary>
		/// Becomes busId of the registered model. Its part before the first underscore names the
		/// stock bus to copy.
		/// </summary>
		public string modBusId;

		/// <summary>
		/// Key: MeshName, Value: material entries of the mesh.
		/// </summary>
		public Dictionary<string, List<MaterialEntry>> meshMatEntries = new Dictionary<string, List<MaterialEntry>>();
	}

	#endregion
}
