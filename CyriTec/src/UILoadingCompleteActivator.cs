/*
 * Each enable starts a coroutine that loops forever. Every 0.2 seconds it sets each target active
 * while the first part of the city is loaded, or while it is not loaded if the entry is inverted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UILoadingCompleteActivator : GARRETRAMonoBehaviour {

    [SerializeField]
	private List<ActivationObject> activationTargets = new List<ActivationObject>();

	protected override void onEnable() {
		base.onEnable();
		StartCoroutine(slowUpdateCo());
	}

	IEnumerator slowUpdateCo() {
		while (true) {
			foreach (var activationTarget in activationTargets) {
				activationTarget.target.SetActive(activationTarget.inverted ? !Registry.loadedFirstPartOfCity : Registry.loadedFirstPartOfCity);
			}
			yield return WaitForSecondsRT(0.2f);
		}
	}

	/// <summary>
	/// One entry per target, with inverted flipping the loaded test.
	/// </summary>
	[Serializable]
	public class ActivationObject {
        public GameObject target;
        public bool inverted;
    }
}
