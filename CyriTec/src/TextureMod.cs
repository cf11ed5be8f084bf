/*
 * Replaces scene textures by name. activateMod indexes the shared materials of every renderer not
 * skipped by its hideFlags, using the name of the texture in four standard slots. It then loads
 * each image in rootFolder whose base file name matches an indexed name and sets it into every
 * matching slot. Touched materials are recorded so that rollback can unload them.
 */
using HeavyDutyInspector;
using System.Collections.Generic;
using UnityEngine;

public class TextureMod : Mod
{
	private Dictionary<string, List<Pair<Material, string>>> sceneMaterials = new Dictionary<string, List<Pair<Material, string>>>();

	private HashSet<Material> rollbackList = new HashSet<Material>();

	public override void activateMod()
	{
		List<Renderer> sceneRenderers = new List<Renderer>();
		foreach (Renderer item in Resources.FindObjectsOfTypeAll<Renderer>())
		{
			// hideFlags are compared exactly, so only these three values are skipped and a
			// renderer with any other combination of flags is still included.
			if (item.hideFlags == HideFlags.NotEditable || item.hideFlags == HideFlags.HideAndDontSave || item.hideFlags == HideFlags.HideInHierarchy)
			{
				continue;
			}
			sceneRenderers.Add(item);
		}
		List<Renderer>.Enumerator rendererEnumerator = sceneRenderers.GetEnumerator();
		try
		{
			while (rendererEnumerator.MoveNext())
			{
				Renderer renderer = rendererEnumerator.Current;
				if (renderer.sharedMaterials == null)
				{
					continue;
				}
				foreach (Material mat in renderer.sharedMaterials)
				{
					if (!(mat == null))
					{
						checkAndAddEntry(mat, "_MainTex");
						checkAndAddEntry(mat, "_BumpMap");
						checkAndAddEntry(mat, "_MetallicGlossMap");
						checkAndAddEntry(mat, "_SpecGlossMap");
					}
				}
			}
		}
		finally
		{
			rendererEnumerator.Dispose();
		}
		List<string> textureFilenames = ModManager.getTextureFilenames(rootFolder);
		List<string>.Enumerator filenameEnumerator = textureFilenames.GetEnumerator();
		try
		{
			while (filenameEnumerator.MoveNext())
			{
				string textureFilename = filenameEnumerator.Current;
				// Matching uses the file name without its extension: Bricks.png replaces every
				// slot whose texture is named Bricks and is loaded once for all of them.
				string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(textureFilename);
				List<Pair<Material, string>> materialSlots;
				if (sceneMaterials.TryGetValue(fileNameWithoutExtension, out materialSlots))
				{
					Texture2D tex = ModManager.loadTextureFromFile(textureFilename);
					List<Pair<Material, string>>.Enumerator entryEnumerator = materialSlots.GetEnumerator();
					try
					{
						while (entryEnumerator.MoveNext())
						{
							Pair<Material, string> entry = entryEnumerator.Current;
							// The HashSet keeps each material once, even when it appears in many
							// slots.
							rollbackList.Add(entry.first);
							entry.first.SetTexture(entry.second, tex);
						}
					}
					finally
					{
						entryEnumerator.Dispose();
					}
				}
			}
		}
		finally
		{
			filenameEnumerator.Dispose();
		}
	}

	private void checkAndAddEntry(Material mat, string texID)
	{
		// Slots the shader lacks or that hold no texture are skipped; a material shared by several
		// renderers is added once per renderer.
		if (!(mat == null) && mat.HasProperty(texID) && !(mat.GetTexture(texID) == null))
		{
			if (!sceneMaterials.ContainsKey(mat.GetTexture(texID).name))
			{
				sceneMaterials[mat.GetTexture(texID).name] = new List<Pair<Material, string>>();
			}
			sceneMaterials[mat.GetTexture(texID).name].Add(new Pair<Material, string>(mat, texID));
		}
	}

	public override void rollback()
	{
		base.rollback();
		HashSet<Material>.Enumerator enumerator = rollbackList.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				Material mat = enumerator.Current;
				// This relies on Unity reloading an unloaded asset when it is next referenced.
				Resources.UnloadAsset(mat);
			}
		}
		finally
		{
			enumerator.Dispose();
		}
		rollbackList.Clear();
	}
}
