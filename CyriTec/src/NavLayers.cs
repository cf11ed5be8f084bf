/*
 * Looks up NavMesh area indices by name once, in static initializers, and builds area masks from
 * them.
 */
using UnityEngine;

public static class NavLayers {

    public static readonly int Road = NavMesh.GetAreaFromName("Road");
    /// <summary>
    /// Static fields initialize in declaration order, so Road is already set here.
    /// </summary>
    public static readonly int MaskRoad = MaskHelper.getMaskFromIndex(Road);
    public static readonly int WalkableSurface = NavMesh.GetAreaFromName("WalkableSurface");
	public static readonly int ExpensiveSurface = NavMesh.GetAreaFromName("ExpensiveSurface");
	public static readonly int MoreExpensiveSurface = NavMesh.GetAreaFromName("MoreExpensiveSurface");
	/// <summary>
	/// Union of three area masks, covering normal, expensive and more expensive walkable surfaces.
	/// </summary>
	public static readonly int MaskWalkables = MaskHelper.maskUnion(MaskHelper.maskUnion(MaskHelper.getMaskFromIndex(WalkableSurface), MaskHelper.getMaskFromIndex(ExpensiveSurface)), MaskHelper.getMaskFromIndex(MoreExpensiveSurface));

}
