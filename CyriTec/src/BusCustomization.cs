/*
 * Holds a bus's paint and decal setup and puts it onto the bus meshes. Data stores one main color
 * plus six decal slots and four ad slots. Each slot is a DecalData with a local position,
 * rotation, size, optional tint and a texture id that is looked up through Config. apply recolors
 * the colorable materials on the main and bendy exterior renderers. It then drives one pool of
 * DecalVisualizer objects for each renderer and slot kind. onAwake must run before apply, because
 * it records the default colors and creates the pools.
 */
using System.Collections.Generic;
using UnityEngine;

public class BusCustomization : GARRETRAMonoBehaviour
{
	/// <summary>
	/// A negative main color alpha means no custom color is set, and apply then restores the
	/// recorded default colors instead.
	/// </summary>
	public class Data
	{
		public const int decalSlotCount = 6;

		public const int adSlotCount = 4;

		public Color mainColor;

		public DecalData[] decalSlots;

		public DecalData[] adSlots;

		public Data()
		{
			decalSlots = new DecalData[6];
			for (int i = 0; i < decalSlots.Length; i++)
			{
				decalSlots[i] = new DecalData();
				decalSlots[i].decalType = DecalData.DecalType.Decal;
			}
			adSlots = new DecalData[4];
			for (int j = 0; j < adSlots.Length; j++)
			{
				adSlots[j] = new DecalData();
				adSlots[j].decalType = DecalData.DecalType.Ad;
			}
			// Alpha -1 is the unset marker that hasData and applyMainMeshColor test with a >= 0.
			mainColor.a = -1f;
		}

		/// <summary>
		/// Deep copy: each slot is cloned, so editing the copy leaves this instance untouched. The
		/// loops use the fixed counts 6 and 4, so both source arrays must hold at least that many
		/// slots.
		/// </summary>
		public Data clone()
		{
			Data data = new Data();
			data.mainColor = mainColor;
			data.decalSlots = new DecalData[6];
			for (int i = 0; i < 6; i++)
			{
				data.decalSlots[i] = decalSlots[i].clone();
			}
			data.adSlots = new DecalData[4];
			for (int j = 0; j < 4; j++)
			{
				data.adSlots[j] = adSlots[j].clone();
			}
			return data;
		}

		/// <summary>
		/// Only ad slots that have a position and a resolvable texture earn anything; with three
		/// such slots the result is 3 times Config.data.adWeeklyEarnings.
		/// </summary>
		public long getEarningFromAds()
		{
			long adEarnings = 0L;
			DecalData[] slots = adSlots;
			foreach (DecalData decalData in slots)
			{
				if (decalData.hasInformation())
				{
					adEarnings += Config.data.adWeeklyEarnings;
				}
			}
			return adEarnings;
		}

		/// <summary>
		/// True when any customization is present: a main color with alpha 0 or more, or any ad or
		/// decal slot that has information.
		/// </summary>
		public bool hasData()
		{
			if (mainColor.a >= 0f)
			{
				return true;
			}
			if (hasAds())
			{
				return true;
			}
			DecalData[] slots = decalSlots;
			foreach (DecalData decalData in slots)
			{
				if (decalData.hasInformation())
				{
					return true;
				}
			}
			return false;
		}

		public bool hasDecals()
		{
			DecalData[] slots = decalSlots;
			foreach (DecalData decalData in slots)
			{
				if (decalData.hasInformation())
				{
					return true;
				}
			}
			return false;
		}

		public bool hasAds()
		{
			DecalData[] slots = adSlots;
			foreach (DecalData decalData in slots)
			{
				if (decalData.hasInformation())
				{
					return true;
				}
			}
			return false;
		}
	}

	public class DecalData : GARRETRAFriendSingleton<ModManager>.Friend
	{
		public enum DecalType
		{
			Decal,
			Ad
		}

		public DecalType decalType;

		public Vector3? pos;

		public Quaternion rot = Vector.IdentityQuat;

		public Vector3 size;

		public Color? color;

		public string textureID = string.Empty;

		public Texture getTexture()
		{
			// Ad slots look up their id in the ad texture table, and every other type looks it up
			// in the decal table.
			Dictionary<string, ConfigData.DecalInfo> dictionary = ((decalType != DecalType.Ad) ? Config.data.getDecalTextures(true, true) : Config.data.getAdTextures(true));
			ConfigData.DecalInfo value;
			// An unknown id or a null entry gives null, which hasInformation and showDecal treat
			// as nothing to draw.
			if (dictionary.TryGetValue(textureID, out value) && value != null)
			{
				return value.texture;
			}
			return null;
		}

		/// <summary>
		/// A slot counts only when it is placed and its texture still resolves, so a texture id
		/// missing from Config makes the slot count as empty.
		/// </summary>
		public bool hasInformation()
		{
			if (pos.HasValue && getTexture() != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every field is a struct, a nullable struct or a string, so the clone can be edited
		/// without affecting this slot.
		/// </summary>
		public DecalData clone()
		{
			return new DecalData
			{
				color = ((!color.HasValue) ? null : new Color?(color.Value)),
				decalType = decalType,
				textureID = textureID,
				pos = pos,
				rot = rot,
				size = size
			};
		}
	}

	private const string colorableMaterialName = "_Colorable";

	/// <summary>
	/// Default colors of the colorable materials, the main renderer's first and then the bendy
	/// renderer's, in material order; applyMainMeshColor reads them back with the same running
	/// index.
	/// </summary>
	private List<Color> _defaultMainColors = new List<Color>();

	private MeshRenderer _mainMeshRenderer;

	private MeshRenderer _mainMeshRendererBendy;

	private Transform _trans;

	/// <summary>
	/// Pools of projector objects, one for each renderer and slot kind; a visualizer's position in
	/// its list is the slot index it shows.
	/// </summary>
	private List<DecalVisualizer> _decalVisualizers;

	private List<DecalVisualizer> _decalVisualizersBendy;

	private List<DecalVisualizer> _adVisualizers;

	private List<DecalVisualizer> _adVisualizersBendy;

	protected override void onAwake()
	{
		_trans = base.transform;
		Vehicle vehicle = GetComponent<Vehicle>();
		if (vehicle != null)
		{
			_mainMeshRenderer = vehicle.mainExteriorMesh;
			_mainMeshRendererBendy = vehicle.bendyExteriorMesh;
		}
		// Read from sharedMaterials, so the colors come from the asset materials rather than from
		// per-renderer instances.
		_defaultMainColors.Clear();
		if ((bool)_mainMeshRenderer)
		{
			Material[] sharedMaterials = _mainMeshRenderer.sharedMaterials;
			foreach (Material material in sharedMaterials)
			{
				if (material != null && material.name.Contains("_Colorable"))
				{
					_defaultMainColors.Add(material.color);
				}
			}
		}
		else
		{
			Debug.LogWarning("Bus has no MeshRenderer named 'Exterior_Main'!");
		}
		if ((bool)_mainMeshRendererBendy)
		{
			Material[] bendySharedMaterials = _mainMeshRendererBendy.sharedMaterials;
			foreach (Material bendyMaterial in bendySharedMaterials)
			{
				if (bendyMaterial != null && bendyMaterial.name.Contains("_Colorable"))
				{
					_defaultMainColors.Add(bendyMaterial.color);
				}
			}
		}
		// If lists already exist, their visualizers hide their decals before fresh empty lists
		// replace them.
		if (_decalVisualizers != null)
		{
			clearDecals(_decalVisualizers);
		}
		if (_adVisualizers != null)
		{
			clearDecals(_adVisualizers);
		}
		if (_decalVisualizersBendy != null)
		{
			_decalVisualizersBendy.Clear();
		}
		if (_adVisualizersBendy != null)
		{
			_adVisualizersBendy.Clear();
		}
		_decalVisualizers = new List<DecalVisualizer>(6);
		_adVisualizers = new List<DecalVisualizer>(4);
		_decalVisualizersBendy = new List<DecalVisualizer>(6);
		_adVisualizersBendy = new List<DecalVisualizer>(4);
	}

	public void apply(Data data)
	{
		if (data != null)
		{
			// index is shared across both calls, so the bendy renderer's colorable materials take
			// their defaults after the main renderer's, in the same order onAwake recorded them.
			int index = 0;
			applyMainMeshColor(_mainMeshRenderer, data, ref index);
			applyMainMeshColor(_mainMeshRendererBendy, data, ref index);
			applyDecals(_mainMeshRenderer, data.decalSlots, _decalVisualizers);
			// Ad slots pass the decal slot count as an offset, so ad slot 0 gets shader index 6,
			// after decal slots 0 to 5.
			applyDecals(_mainMeshRenderer, data.adSlots, _adVisualizers, data.decalSlots.Length);
			applyDecals(_mainMeshRendererBendy, data.decalSlots, _decalVisualizersBendy);
			applyDecals(_mainMeshRendererBendy, data.adSlots, _adVisualizersBendy, data.decalSlots.Length);
		}
	}

	private void applyMainMeshColor(MeshRenderer ren, Data data, ref int index)
	{
		if (ren == null)
		{
			return;
		}
		Material[] materials = ren.materials;
		for (int i = 0; i < ren.materials.Length; i++)
		{
			Material material = materials[i];
			if (material == null || !material.name.Contains("_Colorable"))
			{
				continue;
			}
			// A set main color paints every colorable material the same; otherwise each material
			// gets back its own recorded default, taken in order.
			if (data.mainColor.a >= 0f)
			{
				material.color = data.mainColor;
			}
			else if (index < _defaultMainColors.Count)
			{
				material.color = _defaultMainColors[index++];
			}
			else
			{
				// There are more colorable materials than recorded defaults, so this material
				// keeps its current color.
				Debug.LogWarning("index " + index);
			}
		}
		ren.materials = materials;
	}

	private void applyDecals(MeshRenderer mesh, DecalData[] decals, List<DecalVisualizer> visualizers, int shaderIndexOffset = 0)
	{
		// Every visualizer in the pool is cleared first, so slots that are now empty or unplaced
		// stop showing an old decal.
		clearDecals(visualizers);
		if (decals == null || !mesh)
		{
			return;
		}
		for (int i = 0; i < decals.Length; i++)
		{
			DecalData decalData = decals[i];
			// Slots without a position are skipped but keep their index, so later slots still map
			// to visualizers[i].
			if (decalData == null || !decalData.pos.HasValue)
			{
				continue;
			}
			// Grows the pool until index i exists; with an empty pool and only slot 3 placed, four
			// visualizers are created and three of them stay cleared.
			while (i > visualizers.Count - 1)
			{
				GameObject decalObject = ObjectPoolController.Instantiate(Config.data.decalPrefab, Vector.Zero, Vector.IdentityQuat);
				decalObject.transform.position = _trans.position;
				decalObject.transform.rotation = _trans.rotation;
				// Starts aligned with the bus and is parented to the target mesh, keeping that
				// world pose, so the decal follows the mesh.
				decalObject.transform.SetParent(mesh.transform, true);
				visualizers.Add(decalObject.GetComponent<DecalVisualizer>());
			}
			DecalVisualizer decalVisualizer = visualizers[i];
			decalVisualizer.showDecal(decalData, mesh, _trans, i + shaderIndexOffset);
		}
	}

	private void clearDecals(List<DecalVisualizer> visualizers)
	{
		foreach (DecalVisualizer visualizer in visualizers)
		{
			if ((bool)visualizer)
			{
				visualizer.clearDecal();
			}
		}
	}
}
