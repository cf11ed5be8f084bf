using HeavyDutyInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Replaces scene textures by name. A file named like a texture replaces it in every material and
/// slot using it, e.g. "Seat.png" replaces texture "Seat".
/// </summary>
public class TextureMod : Mod
{
	private Dictionary<string, List<Pair<Material, string>>> sceneMaterials = new Dictionary<string, List<Pair<Material, string>>>();

	private HashSet<Material> rollbackList = new HashSet<Material>();

	public override void activateMod()
	{
		List<Renderer> list = new List<Renderer>();
		// Includes inactive objects and assets. Only renderers with exactly one of these hide
		// flags are excluded.
		Renderer[] array = Resources.FindObjectsOfTypeAll<Renderer>();
		foreach (Renderer item in array)
		{
			if (item.hideFlags == HideFlags.NotEditable || item.hideFlags == HideFlags.HideAndDontSave || item.hideFlags == HideFlags.HideInHierarchy)
			{
				continue;
			}
			list.Add(item);
		}
		List<Renderer>.Enumerator enumerator = list.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				Renderer current = enumerator.Current;
				if (current.sharedMaterials == null)
				{
					continue;
				}
				Material[] array2 = current.sharedMaterials;
				foreach (Material mat in array2)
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
			((IDisposable)(object)enumerator).Dispose();
		}
		List<string> textureFilenames = ModManager.getTextureFilenames(rootFolder);
		List<string>.Enumerator enumerator2 = textureFilenames.GetEnumerator();
		try
		{
			while (enumerator2.MoveNext())
			{
				string current2 = enumerator2.Current;
				string fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(current2);
				List<Pair<Material, string>> value;
				if (sceneMaterials.TryGetValue(fileNameWithoutExtension, out value))
				{
					// Loaded once per file and shared by all matching materials. Files matching no
					// texture name are never loaded.
					Texture2D tex = ModManager.loadTextureFromFile(current2);
					List<Pair<Material, string>>.Enumerator enumerator4 = value.GetEnumerator();
					try
					{
						while (enumerator4.MoveNext())
						{
							Pair<Material, string> current4 = enumerator4.Current;
							rollbackList.Add(current4.first);
							current4.first.SetTexture(current4.second, tex);
						}
					}
					finally
					{
						((IDisposable)(object)enumerator4).Dispose();
					}
				}
			}
		}
		finally
		{
			((IDisposable)(object)enumerator2).Dispose();
		}
	}

	private void checkAndAddEntry(Material mat, string texID)
	{
		if (!(mat == null) && mat.HasProperty(texID) && !(mat.GetTexture(texID) == null))
		{
			// Keyed by texture name, so different textures with the same name share one list.
			if (!sceneMaterials.ContainsKey(mat.GetTexture(texID).name))
			{
				sceneMaterials[mat.GetTexture(texID).name] = new List<Pair<Material, string>>();
			}
			sceneMaterials[mat.GetTexture(texID).name].Add(new Pair<Material, string>(mat, texID));
		}
	}

	/// <summary>
	/// Changed materials are unloaded. The set is then cleared, so a second rollback does nothing.
	/// </summary>
	public override void rollback()
	{
		base.rollback();
		HashSet<Material>.Enumerator enumerator = rollbackList.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				Material current = enumerator.Current;
				Resources.UnloadAsset(current);
			}
		}
		finally
		{
			((IDisposable)(object)enumerator).Dispose();
		}
		rollbackList.Clear();
	}
}
