/*
 * Shows the parcour drive strings sent by the controller, turning the timer red while the
 * "obstacleHit" value is "True".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParcourDriveOverlay : FunMissionOverlay
{
	[SerializeField]
	private Text passedTimeText;

	[SerializeField]
	private Text hitObstaclesText;

	[SerializeField]
	private Text goalsStateText;

	private Color _defaultColor = Color.black;

	protected override void onAwake()
	{
		// Remembers the timer's designed color so it can be restored after a hit.
		_defaultColor = passedTimeText.color;
	}

	public override void updateWith(Dictionary<string, string> updateValues)
	{
		passedTimeText.text = updateValues["passedTime"];
		hitObstaclesText.text = updateValues["obstaclesHit"];
		goalsStateText.text = updateValues["goalsState"];
		passedTimeText.color = ((!(updateValues["obstacleHit"] == "True")) ? _defaultColor : Color.red);
	}
}
