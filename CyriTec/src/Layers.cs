using UnityEngine;

/// <summary>
/// Layer mask built by name: Layers.Start().Add("Static").Add("Ground"). Used as an int mask.
/// Unknown layer names add nothing. LayersExtension holds the common layers.
/// </summary>
public struct Layers
{
	int _mask;

	public static Layers Start()
	{
		return new Layers();
	}

	public Layers Add(string layerName)
	{
		return new Layers { _mask = MaskHelper.maskUnion(_mask, MaskHelper.getMaskFromIndex(LayerMask.NameToLayer(layerName))) };
	}

	public bool contains(int layer)
	{
		return MaskHelper.maskContainsIndex(_mask, layer);
	}

	public static implicit operator int(Layers layers)
	{
		return layers._mask;
	}
}
