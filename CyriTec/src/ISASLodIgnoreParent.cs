/// <summary>
/// Marker: the LOD system leaves this object out of its parent's LOD.
/// </summary>
public interface ISASLodIgnoreParent
{
}
