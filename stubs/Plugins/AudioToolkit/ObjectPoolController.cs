// Stand-in for the ClockStone Audio Toolkit's ObjectPoolController: no pool, objects are made and destroyed directly.
using UnityEngine;

public static class ObjectPoolController {
	public static GameObject Instantiate(GameObject prefab) {
		return Object.Instantiate(prefab) as GameObject;
	}

	public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation) {
		return Object.Instantiate(prefab, position, rotation) as GameObject;
	}

	public static void Destroy(GameObject obj) {
		Object.Destroy(obj);
	}
}
