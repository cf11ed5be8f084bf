/*
 * On start, replaces the first configured ad material found on any child renderer, inactive ones
 * included, with a random entry from that same ad list.
 */
using System;
using UnityEngine;

public class BusStopAd : GARRETRAMonoBehaviour {
	protected override void onStart() {
		base.onStart();
		Renderer[] children = GetComponentsInChildren<Renderer>(true);
		foreach (Renderer child in children) {
			Material[] list = child.sharedMaterials;
			for (int i = 0; i < list.Length; i++) {
				if (Config.data.busstopAdMaterials.Contains(list[i])) {
					list[i] = HelperFunctions.getRandom(Config.data.busstopAdMaterials, false);
					child.sharedMaterials = list;
					// Stops after one swap.
					return;
				}
			}
		}
	}
}
