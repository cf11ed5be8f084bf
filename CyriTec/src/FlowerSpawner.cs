/*
 * On start, instantiates one flower under each non-null spawn point and resets its local transform
 * so it sits at the point's origin, matching the point's rotation and scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlowerSpawner : GARRETRAMonoBehaviour {
	[SerializeField] private Transform forcedPlant;
	[SerializeField] private List<Transform> spawnPoints = new List<Transform>();

	protected override void onStart() {
		base.onStart();
		foreach (Transform point in spawnPoints) {
			if (point == null) {
				continue;
			}

			// A forced plant wins; otherwise a random configured prefab is picked separately for
			// each point.
			GameObject prefab = (forcedPlant ? forcedPlant.gameObject : HelperFunctions.getRandom(Config.data.flowerPrefabs, true));
			if (prefab == null) {
				continue;
			}

			GameObject obj = GameObject.Instantiate(prefab);
			if (obj == null) {
				continue;
			}
			Transform trans = obj.transform;
			trans.SetParent(point);
			trans.localPosition = Vector.Zero;
			trans.localScale = Vector.One;
			trans.localRotation = Vector.IdentityQuat;
		}
	}
}
