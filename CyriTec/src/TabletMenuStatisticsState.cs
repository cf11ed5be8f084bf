/*
 * Tablet statistics state whose enter and leave hooks do nothing.
 */
using UnityEngine;
using CyriTec;

public class TabletMenuStatisticsState : BasicBusMenuState
{
	protected override void onEnter()
	{
	}
	
	protected override void onLeave()
	{
	}
}
