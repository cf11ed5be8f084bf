/*
 * Marks its object with a fixed user tag on awake, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GARRETRALodRendererParentTag : ObjectTag
{
	override protected void onAwake()
	{
		base.onAwake();
		userTag = "GARRETRALodRendererParent";
	}
}
