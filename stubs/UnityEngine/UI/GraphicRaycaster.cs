// Stand-in for UnityEngine.UI.GraphicRaycaster and Outline (engine stand-in): plain components; nothing is raycast or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GraphicRaycaster : UIBehaviour { }

	public class Outline : UIBehaviour { }
}
