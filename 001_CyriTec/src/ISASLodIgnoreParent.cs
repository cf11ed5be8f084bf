/// Marker: the LOD system leaves this object out of its parent's LOD.
public interface ISASLodIgnoreParent
{
}
