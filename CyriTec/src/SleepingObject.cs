/*
 * Puts the Rigidbody to sleep on awake; sleep() can repeat it later.
 */
using UnityEngine;

public class SleepingObject : GARRETRAMonoBehaviour {
	private Rigidbody _rb = null;

	protected override void onAwake() {
		_rb = GetComponent<Rigidbody>();
		sleep();
	}

	public void sleep() {
		_rb.Sleep();
	}
}
