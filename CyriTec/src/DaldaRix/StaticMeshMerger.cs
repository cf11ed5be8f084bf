/*
 * Edit-mode component that declares no members of its own.
 */
using UnityEngine;

namespace DaldaRix{
	[ExecuteInEditMode]
	public class StaticMeshMerger : GARRETRAMonoBehaviour{
	}
}
