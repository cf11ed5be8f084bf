using UnityEngine;

/// <summary>
/// Extension of CharMecanimController that adds animations specific to passengers.
/// </summary>
public class PassengerMecanimController : CharMecanimController
{
	[SerializeField]
	private Transform moneyParent;
	
	[SerializeField]
	private Vector3 moneyPosition = new Vector3(0f, 0f, 0f);
	
	[SerializeField]
	private Vector3 moneyRotationEuler = new Vector3(0f, 0f, 0f);
	
	[SerializeField]
	private Vector3 moneyScale = new Vector3(1f, 1f, 1f);
	
	public float minGiveAnimDuration = 1f;
	public float takeAnimDuration = 2f;
	public float refuseAnimDuration = 2f;
	public float waitForMeAnimationDuration = 3f;
	
	//Keep references to money objects to destroy later
	private System.Collections.Generic.List<GameObject> _moneyObjects = new System.Collections.Generic.List<GameObject>();
	
	[Tooltip("The number of trouble animations. They are triggered using TriggerTroubleX where X goes from 0 to numberOfTroubleAnims-1.")]
	[SerializeField]
	public float troubleRandomizationInterval = 0.5f;
	
	
	/// <summary>
	/// Creates the money objects for the given amount and triggers the animation.
	/// </summary>
	/// <param name="moneyToGive">Amount of money to give.</param>
	
	///returns the duration of the animation
	
	public float triggerGiveAnim(float moneyToGive) {
		// Without a parent, no money is spawned, no animation starts, and 0 is returned.
		if (moneyParent == null) {
			return 0f;
		}

		float amountLeft = moneyToGive;
		
		int numberOfMoneyObjects = 0;
		
		// Greedy change-making that expects the list sorted by ascending value; with values 1, 2,
		// 5 and an amount of 8 it spawns 5, 2, 1. A remainder below the smallest value is dropped.
		while (amountLeft >= Config.data.moneyPrefabList[0].value) {
			int index = Config.data.moneyPrefabList.Count-1;
			
			// The search always stops at 0 or higher, because the loop condition guarantees that
			// the first entry fits.
			for (; index >= 0; index--) {
				//Find highest index the amount is enough for
				if (amountLeft >= Config.data.moneyPrefabList[index].value) {
					break;
				}
			}
			
			GameObject prefab = Config.data.moneyPrefabList[index].prefab;
			
			GameObject go = ObjectPoolController.Instantiate(prefab);
			go.transform.SetParent(moneyParent, false);
			// Each object is shifted a further 0.006 and tilted 5° more, e.g. the third by 0.012
			// and 10°.
			go.transform.localPosition = moneyPosition + moneyParent.right*0.006f*numberOfMoneyObjects;
			go.transform.localRotation = Quaternion.Euler(moneyRotationEuler);
			go.transform.localScale = moneyScale;
			go.transform.RotateAround(moneyParent.position, moneyParent.right, 5f*numberOfMoneyObjects);
			_moneyObjects.Add(go);
			
			numberOfMoneyObjects++;
			
			amountLeft -= Config.data.moneyPrefabList[index].value;
		}
		//GiveAnim is a boolean
		setGiveAnim(true);
		// Returns the same minimum however many objects were spawned.
		return minGiveAnimDuration;
	}

	public void setGiveAnim(bool activateAnimation)
	{
		//Remove any money objects 
		if (!activateAnimation)
		{
			foreach( GameObject go in _moneyObjects )
			{
				Destroy(go);
			}
			
			_moneyObjects.Clear();
		}
		
		_anim.SetBool("BoolGive", activateAnimation);
	}
	
	/// <summary>
	/// Triggers the take animation.
	/// </summary>
	
	///returns the duration of the animation
	
	public float triggerTakeAnim()
	{
		_anim.SetTrigger("TriggerTake");
		return takeAnimDuration;
	}
	
	public void triggerRefuseAnim()
	{
		_anim.SetTrigger("TriggerRefuse");
	}
	
	public void startWaitForMeAnimation( float duration = -1f )
	{
		_anim.SetBool("LoopWaitForMe", true);
		// With zero or a negative duration the animation loops until stopWaitForMeAnimation is
		// called.
		if(duration > 0)
		{
			Invoke(stopWaitForMeAnimation, duration);
		}
	}
	
	public void stopWaitForMeAnimation()
	{
		_anim.SetBool("LoopWaitForMe", false);
	}

	public void triggerTroubleAnimation()
	{
		_anim.SetBool("BoolTrouble", true);
	}

	public void stopTroubleAnimations()
	{
		_anim.SetBool("BoolTrouble", false);
	}
}
