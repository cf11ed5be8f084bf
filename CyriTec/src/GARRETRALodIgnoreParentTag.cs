/*
 * Marks its object with ISASLodIgnoreParent and sets a fixed user tag on awake.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class GARRETRALodIgnoreParentTag : ObjectTag, ISASLodIgnoreParent
{
	protected override void onAwake()
	{
		base.onAwake();

		userTag = "GARRETRALodIgnoreParentTag";
	}
}
