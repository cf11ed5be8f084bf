/*
 * Drives one renderer and its MeshFilter by LOD level. On enable it caches the renderer, the
 * filter and the original mesh. It then sorts the level list in descending order and registers
 * with the LOD system. updateObject hides the renderer at or beyond deactivateOnLODLevel.
 * Otherwise it selects the highest listed level not above the current one, and a null mesh there
 * restores the original.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GARRETRALodRenderer : GARRETRALodObject
{
	public override Vector3	getPosition() { return _renderer ? _renderer.bounds.center : transform.position; }
	public override Bounds	getAABB()	  { return _renderer ? _renderer.bounds		: new Bounds(); }

	[Serializable]
	public class LODLevel
	{
		public int  lodLevel = 0;
		public Mesh LODmesh;
	}

	protected override void onEnable()
	{
		_renderer = GetComponent<Renderer>();
		_mf = GetComponent<MeshFilter>();
		// Without both a renderer and a mesh filter the component removes itself and never
		// registers.
		if (_renderer == null || _mf == null)
		{
			Destroy(this);
			return;
		}
		_originalMesh = _mf.sharedMesh;
		// Sorts in descending order, so levels {0,2,1} become {2,1,0} and the update scan finds
		// the highest eligible entry first.
		lodLevels.Sort((a, b) =>
		{
			if (a.lodLevel == b.lodLevel)	return 0;
			else							return a.lodLevel < b.lodLevel ? 1 : -1;
		});

		if (GARRETRALodSystemBase.instance(this) != null)
			GARRETRALodSystemBase.instance(this).registerObject(this);
	}

	protected override void onDisable()
	{
		if (GARRETRALodSystemBase.instance(this) != null)
			GARRETRALodSystemBase.instance(this).unregisterObject(this);
	}

	public override void updateObject(int lodLevel)
	{
		if (_renderer == null)
			return;
		// A negative deactivateOnLODLevel skips the visibility check and leaves the renderer's
		// enabled state as it is.
		if (deactivateOnLODLevel >= 0)
		{
			// With deactivateOnLODLevel 3, level 2 keeps the renderer on and level 3 turns it off
			// and leaves the mesh untouched.
			_renderer.enabled = deactivateOnLODLevel > lodLevel;
			if (_renderer.enabled == false)
				return;
		}
		// Scans from the list start and takes the first entry not above the current level.
		for (int i = 0; i < lodLevels.Count; i++)
			if (lodLevels[i].lodLevel <= lodLevel)
			{
				// With entries {2,0} and level 1, entry 2 is skipped and 0 is used. If no entry is
				// at or below the level, the mesh stays as it was.
				_mf.sharedMesh = lodLevels[i].LODmesh != null ? lodLevels[i].LODmesh : _originalMesh;
				break;
			}
	}

	public List<LODLevel> lodLevels = new List<LODLevel>();

	private Renderer	_renderer;
	private MeshFilter	_mf;
	private Mesh		_originalMesh;
}
