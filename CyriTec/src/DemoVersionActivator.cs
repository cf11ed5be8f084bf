/*
 * On awake, keeps its GameObject active only in demo builds, or only in full builds if unflagged.
 */
using UnityEngine;

public class DemoVersionActivator : GARRETRAMonoBehaviour {

	[SerializeField]
	private bool activateForDemoVersion = true;
	
	protected override void onAwake()
	{
		base.onAwake();
		gameObject.SetActive(activateForDemoVersion ? Config.data.isDemoVersion : !Config.data.isDemoVersion);
	}
}
