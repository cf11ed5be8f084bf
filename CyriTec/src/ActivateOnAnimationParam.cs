/*
 * Shows or hides a target object to follow a float parameter of an animator, polled about ten
 * times a second rather than every frame.
 */
using UnityEngine;

public class ActivateOnAnimationParam : GARRETRAMonoBehaviour {
	
	public Animator observedAnimator;
	public GameObject targetObject;
	public string floatParameterName = string.Empty;
	
	protected override void onAwake()
	{
		if(observedAnimator == null)
			observedAnimator = GetComponent<Animator>();
	}

	protected override void onEnable()
	{
		InvokeRepeating(slowUpdate, 0.1f);
	}

	void slowUpdate() 
	{
		if(null == targetObject) return;
		float t = observedAnimator.GetFloat(floatParameterName);
		// The comparison is strict, so a value of exactly 0.5 hides the target and 0.51 shows it.
		if( t > 0.5f) 
		{
			targetObject.SetActive(true);
		}
		else 
		{
			targetObject.SetActive(false);
		}
	}
}
