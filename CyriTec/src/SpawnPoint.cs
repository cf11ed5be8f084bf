/*
 * Drops a spawn marker onto the floor below it, flattens its facing to the horizontal, and exposes
 * the first marker to wake as the active spawn point until that marker is destroyed.
 */
using UnityEngine;

public class SpawnPoint : GARRETRAMonoBehaviour {
	private static Transform _activeSpawnpoint;

	public static Transform getActiveSpawnpoint() {
		return _activeSpawnpoint;
	}

	protected override void onAwake() {
		RaycastHit floorHit;

		if(Physics.Raycast(transform.position + Vector.Up, Vector.Down, out floorHit, 3f, Layers.Start().AddAllStatics())) {
			transform.position = floorHit.point + Vector.Up * 0.1f;
		}

		Vector3 forward = transform.forward;
		forward.y = 0f;
		transform.forward = forward.normalized;

		if(_activeSpawnpoint == null) {
			_activeSpawnpoint = transform;
		}
	}

	protected override void onDestroy() {
		if(_activeSpawnpoint == transform) {
			_activeSpawnpoint = null;
		}
	}
}
