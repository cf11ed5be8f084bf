/*
 * Treats several renderers as one LOD object. Its position and box come from the union of their
 * bounds, computed lazily and cached until recalcBounds clears it. Enabling strips null renderers
 * and registers with the LOD system. Disabling unregisters it. Each update shows or hides all
 * renderers together.
 */
using UnityEngine;
using System.Collections.Generic;

public class GARRETRALodIsland : GARRETRALodObject
{
	private Bounds bounds
	{
		get
		{
			// Builds the union by seeding with the first renderer's bounds and encapsulating the
			// rest.
			if (_bounds == null)
			{
				foreach (var renderer in renderers)
					if (_bounds == null)
						_bounds = renderer.bounds;
					else
					{
						var bnds = _bounds.Value;
						bnds.Encapsulate(renderer.bounds);
						_bounds = bnds;
					}
				// With no renderers an empty box is returned but nothing is cached, so the next
				// call tries again.
				if (_bounds == null)
					return new Bounds();
			}
			return _bounds.Value;
		}
	}

	public override Vector3 getPosition()	{ return bounds.center; }
	public override Bounds getAABB()		{ return bounds; }

	public void recalcBounds()
	{
		// Clearing the cache and then reading the box rebuilds it from the current renderer bounds
		// right away.
		_bounds = null;
		getAABB();
	}

	public Renderer[]	renderers;

	protected override void onEnable()
	{
		var list = new List<Renderer>(renderers);
		// Stepping i back after RemoveAt keeps the element that slid into slot i from being
		// skipped.
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] == null)
			{
				list.RemoveAt(i);
				i--;
			}
		}
		renderers = list.ToArray();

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
		bool show = lodLevel < deactivateOnLODLevel;
		// Renderers are touched only when visibility changes; with deactivateOnLODLevel 3, levels
		// 0 to 2 show and 3 or higher hide.
		if (renderersOn != show)
		{
			foreach (var renderer in renderers)
				renderer.enabled = show;
			renderersOn = show;
		}
	}

	private bool renderersOn = true;
	private Bounds? _bounds = null;
}
