/*
 * Offers developer actions that toggle scene objects, rendering features and trailer options, and
 * exposes the config and settings objects as instance properties. Most methods act on objects
 * found with FindObjectsOfType at call time, so they affect only what exists in the scene at that
 * moment. The toggles keep their state either in private fields or in Registry flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugStatics : GARRETRAMonoBehaviour {

	public ConfigData configData
	{
		get
		{
			return Config.data;
		}
	}
	public CustomSettings.Settings settings
	{
		get
		{
			return CustomSettings.data;
		}
	}

	public static GameObject _materialQuads;
	/// <summary>
	/// Needs _materialQuads to be assigned elsewhere. When turned on, it is parented to the main
	/// camera and placed 5 units in front of it.
	/// </summary>
	public void toggleMaterialQuads()
	{
		_materialQuads.SetActive(!_materialQuads.activeSelf);
		if(_materialQuads.activeSelf)
		{
			_materialQuads.transform.parent = GARRETRACamera.main.transform;
			_materialQuads.transform.localPosition = new Vector3(0f,0f,5f);
		}
	}

	private bool _LODGroupsOn = true;
	/// <summary>
	/// Sets every direct child of each LODGroup to one shared state, overriding each child's
	/// earlier active state.
	/// </summary>
	public void toggleAllLODGroups()
	{
		_LODGroupsOn = ! _LODGroupsOn;
		LODGroup[] lodGroups = GameObject.FindObjectsOfType<LODGroup>();
		foreach(LODGroup g in lodGroups)
		{
			foreach(Transform t in g.transform)
			{
				t.gameObject.SetActive(_LODGroupsOn);
			}
		}
	}

	private List<GameObject> _disabledBuildings = new List<GameObject>(16);
	/// <summary>
	/// A non-empty list means buildings are hidden. The first call collects objects whose lowercase
	/// name starts with either prefix and deactivates them. The next call reactivates the stored
	/// objects and clears the list.
	/// </summary>
	public void toggleAllBuildings()
	{
		bool disableBuildings = _disabledBuildings.Count > 0;
		if(!disableBuildings)
		{
			GameObject[] gameObjects = GameObject.FindObjectsOfType<GameObject>();
			foreach(GameObject go in gameObjects)
			{
				if(go!=null)
				{
					if(go.name.ToLower().StartsWith("_building") ||
					   go.name.ToLower().StartsWith("obj_i01"))
					{
						_disabledBuildings.Add(go);
					}
				}
			}
		}

		foreach(GameObject go in _disabledBuildings)
		{
			if(go!=null)
			{
				go.SetActive(disableBuildings);
			}
		}
		if(disableBuildings)
		{
			_disabledBuildings.Clear();
		}
	}

	public void killGARRETRADecalProjectors()
	{
		var projectors = GameObject.FindObjectsOfType<GARRETRADecalProjectorDeprecated>();
		foreach(var p in projectors)
		{
			Destroy(p.gameObject);
		}
	}

	public void closeDevConsole()
	{
		var c = GetComponent<DeveloperConsole>();
		if(c)c.showConsole = false;
	}

	public void disableFog()
	{
		var comps = GARRETRACamera.main.GetComponents<Behaviour>();
		foreach(var c in comps)
		{
			// Matches on the runtime type name only, so any behaviour type named GlobalFog on the
			// camera is disabled.
			if(c.GetType().Name == "GlobalFog")
			{
				c.enabled = false;
			}
		}
	}

	public void toggleQuickMenu()
	{
		Registry.TrailerOptions.hideQuickMenu = !Registry.TrailerOptions.hideQuickMenu;
		if(GARRETRASingleton<QuickMenuController>.inst!=null)
		{
			// Toggles visibility only when it disagrees with the new flag, i.e. the menu is
			// showing while it should be hidden, or the reverse.
			if(GARRETRASingleton<QuickMenuController>.inst.isMenuShowing()==Registry.TrailerOptions.hideQuickMenu)
			{
				GARRETRASingleton<QuickMenuController>.inst.toggleVisibility();
			}
			GARRETRASingleton<QuickMenuController>.inst.enabled = !Registry.TrailerOptions.hideQuickMenu;
		}
	}
	public void toggleGhostControls()
	{
		Registry.TrailerOptions.ghostCamControls = !Registry.TrailerOptions.ghostCamControls;
	}

	public void toggleMirrorsAlwaysOn()
	{
		Registry.TrailerOptions.mirrorsAlwaysOn = !Registry.TrailerOptions.mirrorsAlwaysOn;
	}

	public void setCamSmoothingFactor(float f)
	{
		DefaultInputBehavior.globalCamOrbitingSmoothingFactor = Mathf.Clamp01(f);
	}

	public void resetAllStats()
	{
		GARRETRASingleton<SteamManager>.inst.resetAllStats();
	}
}
