/*
 * Copies the three formatted race values produced by BusRaceController.updateTime into the
 * overlay's text fields. Each key must be present, since the dictionary indexer throws
 * KeyNotFoundException for a missing one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BusRaceOverlay : FunMissionOverlay
{
	[SerializeField]
	private Text passedTimeText;
	[SerializeField]
	private Text remainingTimeText;
	[SerializeField]
	private Text goalsStateText;

	public override void updateWith(Dictionary<string, string> updateValues)
	{
		passedTimeText.text = updateValues["passedTime"];
		remainingTimeText.text = updateValues["remainingTime"];
		goalsStateText.text = updateValues["goalsState"];
	}
}
