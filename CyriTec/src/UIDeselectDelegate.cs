using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Every IDeselectHandler on the target receives the event, not just the first one found.
/// </summary>
public class UIDeselectDelegate : GARRETRAMonoBehaviour,IDeselectHandler {
	
	/// <summary>
	/// This is the object which will get the DeselectHandler methods called.
	/// </summary>
	public GameObject targetObject;

	public void OnDeselect(BaseEventData eventData)
	{
		if (targetObject != null) {
			var targetHandlers = targetObject.GetComponents<IDeselectHandler>();
			foreach(var handler in targetHandlers)
			{
				handler.OnDeselect(eventData);
			}
		}
	}
}
