/*
 * Presents touches and the mouse through one API. Real touches are used whenever any exist;
 * otherwise the left and right mouse buttons act as touches 0 and 1. TouchInfo copies a Touch's
 * fields, and getMouseTouch fills one from mouse state. For the mouse, movement is measured
 * against the static _lastMousePosition, which LateUpdate saves each frame, so later reads see
 * movement since then. All state is static and shared by callers, so an active TouchInput instance
 * is needed for mouse deltas to advance.
 */
using UnityEngine;

public struct TouchInfo 
{
	public int fingerId;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float deltaTime;
	public int tapCount;
	public TouchPhase phase;

	public TouchInfo(Touch touch) {
		fingerId = touch.fingerId;
		position = touch.position;
		deltaPosition = touch.deltaPosition;
		phase = touch.phase;
		tapCount = touch.tapCount;
		deltaTime = touch.deltaTime;
	}
}

public class TouchInput : GARRETRAMonoBehaviour
{
	static Vector2 _lastMousePosition = -Vector.One2;
	static float[] _deltaTimeMouse = new float[2];

	public static int getTouchCount() {
		if(Input.touchCount > 0) {
			return Input.touchCount;
		}
		else {
			int touchCount = 0;
			// The right button reports 2 even when the left isn't held, so getTouch(1) stays
			// reachable.
			if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))touchCount = 1;
			if(Input.GetMouseButton(1) || Input.GetMouseButtonUp(1))touchCount = 2;
			return touchCount;
		}
	}

	public static TouchInfo getTouch(int index) {
		if(Input.touchCount > index) {
			return new TouchInfo(Input.GetTouch(index));
		}
		else if(index < 2) {
			// Only indexes 0 and 1 fall back to the mouse; other indexes get an all-default
			// TouchInfo.
			return getMouseTouch(index);
		}
		return new TouchInfo();
	}

	static TouchInfo getMouseTouch(int index) {
		TouchInfo tInfo = new TouchInfo();
		tInfo.fingerId = index;
		tInfo.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

		// Both buttons share one saved position, so they report the same delta.
		tInfo.deltaPosition = tInfo.position - _lastMousePosition;
		_deltaTimeMouse[index] = Time.deltaTime;
		tInfo.deltaTime = _deltaTimeMouse[index];
		
		// Canceled marks a button with no activity this frame, and such entries get tapCount 0.
		tInfo.phase = TouchPhase.Canceled;
		
		if(Input.GetMouseButtonDown(index)) {
			tInfo.phase = TouchPhase.Began;
		}
		else if(Input.GetMouseButtonUp(index)) {
			tInfo.phase = TouchPhase.Ended;
		}
		else if(Input.GetMouseButton(index)) {
			if(tInfo.deltaPosition == Vector.Zero2) {
				tInfo.phase = TouchPhase.Stationary;
			}
			else {
				tInfo.phase = TouchPhase.Moved;
			}
		}
		
		if(tInfo.phase == TouchPhase.Canceled) {
			tInfo.tapCount = 0;
		}
		else {
			tInfo.tapCount = 1;
		}
		
		return tInfo;
	}

	protected override void onStart ()
	{
		// Input.mousePosition is a Vector3; the conversion to Vector2 drops z.
		_lastMousePosition = Input.mousePosition;
	}
	void LateUpdate() {
		_lastMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}
}
