/*
 * Loads every texture file that ModManager lists in rootFolder. It then adds one ModDecalData per
 * texture to the manager's ModDecals, with the id "<workshopID>_<n>". For example, workshop id 42
 * with three textures gives 42_0, 42_1 and 42_2 in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecalsMod : Mod, GARRETRAFriendSingleton<ModManager>.Friend
{
	#region private variables
	public const string defaultGARRETRADecalPrefix = "GARRETRADefaultDecal_";
	private ulong modID;
	#endregion

	#region constructors
	/// <summary>
	/// Constructor that stores the workshop id of the mod
	/// </summary>
	public DecalsMod(ulong workshopID)
	{
		this.modID = workshopID;
	}
	#endregion

	#region public functions
	public override void activateMod()
	{
		List<string> textureFilenames = ModManager.getTextureFilenames(rootFolder);

		List<Texture> textureList = new List<Texture>();

		foreach (string filename in textureFilenames)
		{
			Texture tex = ModManager.loadTextureFromFile(filename, false, true);
			textureList.Add(tex);
		}

		int index = 0;
		foreach (Texture newDecal in textureList)
		{
			ModDecalData modDecal = new ModDecalData();
			modDecal.texture = newDecal;
			// The postfix increment uses the current index in the id and then advances it, so
			// numbering starts at 0.
			modDecal.id = modID.ToString() + "_" + index++;
			GARRETRAFriendSingleton<ModManager>.instance<DecalsMod>(this).ModDecals.Add(modDecal);
		}
	}
	#endregion

	#region subclasses
	public class ModDecalData
	{
		public string id;
		public Texture texture;
	}
	#endregion
}
