/*
 * Trigger volume for one race goal that reports its own index to the controller when any part of a
 * bus enters it; init must run before a trigger can be reported.
 */
using UnityEngine;

public class BusRaceGoal : GARRETRAMonoBehaviour
{
	private int _index;
	private FunMissionController _controller;
	
	public void init(int index, FunMissionController controller)
	{
		_index = index;
		_controller = controller;
	}
	
	protected void OnTriggerEnter(Collider col)
	{
		// Checks the root of the entering collider, so any collider in a bus hierarchy counts.
		if (col.transform.root.GetComponent<Bus>() != null)
		{
			_controller.goalReached(_index);
		}
	}
}
