/*
 * Edit-mode component with no members of its own that requires a StaticMeshMerger on the same
 * object.
 */
using UnityEngine;

namespace DaldaRix{
	[ExecuteInEditMode]
	[RequireComponent(typeof(StaticMeshMerger))]
	public class StaticColliderMerger : GARRETRAMonoBehaviour{
		
	}
}
