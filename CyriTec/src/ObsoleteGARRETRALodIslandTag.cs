/*
 * Removes this component from its object on awake; the class has no other behaviour.
 */
using UnityEngine;

[ExecuteInEditMode()]
[System.Obsolete("This class just exists because there are still some references to it in the BusSim")]
public class ObsoleteGARRETRALodIslandTag : GARRETRAMonoBehaviour
{
	protected override void onAwake()
	{
		Destroy(this);
	}
}
