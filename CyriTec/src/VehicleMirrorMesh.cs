/*
 * Forwards a mirror mesh and its mirror position to the VehicleMirrorSystem on a parent object.
 */
using UnityEngine;

public class VehicleMirrorMesh : GARRETRAMonoBehaviour
{
	public void init(MeshRenderer mesh, MirrorType mirrorPos)
	{
		VehicleMirrorSystem componentInParent = GetComponentInParent<VehicleMirrorSystem>();
		componentInParent.registerMirrorMesh(mesh, mirrorPos);
	}
}
