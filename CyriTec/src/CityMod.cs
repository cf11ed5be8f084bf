/*
 * Places static building objects from the mod folder into the scene. Each CityModEntry, added
 * through addObjectEntry, is read as an OBJ model from rootFolder and moved to its stored position
 * and rotation. It is then given one new Standard metallic material built from the entry's colour
 * and any texture files it names, and gets a MeshCollider. The inherited active flag makes every
 * call after the first return without doing anything.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CityMod : Mod, GARRETRAFriendSingleton<ModManager>.Friend
{
	#region private variables
	private List<CityModEntry> objectEntries = new List<CityModEntry>();
	#endregion

	#region public functions
	public override void activateMod()
	{
		// Guards against placing the objects a second time, since each call instantiates new scene
		// objects.
		if (active)
			return;

		active = true;

		foreach (CityModEntry objectEntry in objectEntries)
		{
			//instatiate new model
			StreamReader reader = new StreamReader(rootFolder + "/" + objectEntry.modelFilename);
			string fileContents = reader.ReadToEnd();
			reader.Close();

			GameObject modelGO = ObjImporter.Import(fileContents);
			modelGO.transform.position = objectEntry.position;
			modelGO.transform.rotation = objectEntry.rotation;

			//the following creates a new Standard material and assigns the main and the available specular maps
			Shader stdShader = Shader.Find("Standard");
			Material buildingMat = new Material(stdShader);

			// Each texture is optional: an empty filename leaves that material slot unset.
			if (objectEntry.baseTextureFilename != string.Empty)
			{
				Texture2D baseTex = ModManager.loadTextureFromFile(rootFolder + "/" + objectEntry.baseTextureFilename, false, true);
				buildingMat.SetTexture("_MainTex", baseTex);				
			}

			if(objectEntry.specularTextureFilename != string.Empty)
			{
				Texture2D specTex = ModManager.loadTextureFromFile(rootFolder + "/" + objectEntry.specularTextureFilename, false, true);
				// As with the bus metalness setup, the one specular texture serves as both
				// metallic-gloss map and occlusion map.
				buildingMat.SetTexture("_MetallicGlossMap", specTex);
				buildingMat.SetTexture("_OcclusionMap", specTex);
			}

			if (objectEntry.normalMapFilename != string.Empty)
			{
				Texture2D normalTex = ModManager.loadTextureFromFile(rootFolder + "/" + objectEntry.normalMapFilename, true, true);
				buildingMat.SetTexture("_BumpMap", normalTex);
			}

			buildingMat.SetColor("_Color", objectEntry.albedoColor);

			MaterialHelper.SetupMaterialWithBlendMode(buildingMat, objectEntry.blendMode);
			MaterialHelper.SetMaterialKeywords(buildingMat, MaterialHelper.WorkflowMode.Metallic);

			//assign new material to the buildings
			modelGO.GetComponent<Renderer>().material = buildingMat;

			// Registered with ModManager for destruction later, like the bus materials.
			ModManager.addResourceForDestruction(buildingMat);

			//add colliders
			modelGO.AddComponent<MeshCollider>();

			modelGO.isStatic = true;
		}
	}

	public void addObjectEntry(CityModEntry objectEntry)
	{
		this.objectEntries.Add(objectEntry);
	}

	#endregion

	#region subclasses
	public class CityModEntry
	{
		public Vector3 position;
		public Quaternion rotation;
		public string modelFilename;

		public Color albedoColor; //color of the material for basic texturing
		public float metallic; //metalness as float 0 to 1
		public float smoothness; //smoothness as float 0 to 1

		public MaterialHelper.BlendMode blendMode; //leave default for opaque
		public string baseTextureFilename;
		public string specularTextureFilename;
		public string normalMapFilename;
	}
	#endregion
}
