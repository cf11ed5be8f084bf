/*
 * Forwards scroll events from this UI element to the nearest ScrollRect on this object or its
 * parents.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScrollDelegate : GARRETRAMonoBehaviour,IScrollHandler {

	private ScrollRect targetScrollRect;
	
	protected override void onStart()
	{
		// The lookup happens once in onStart, so scroll events before Start or without a
		// ScrollRect are dropped.
		targetScrollRect = GetComponentInParent<ScrollRect>();
	}

	public void OnScroll(PointerEventData eventData)
	{
		if (targetScrollRect != null) {
			targetScrollRect.OnScroll (eventData);
		}
	}
}
