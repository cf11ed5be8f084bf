/*
 * Settings tab of the tablet: during a game it shows the session button and opens session
 * settings, and in the main menu it hides that button and opens game settings.
 */
using UnityEngine;
using CyriTec;

public class TabletMenuSettingsState : BasicBusMenuState, GARRETRAFriendSingleton<Company>.Friend
{
	[SerializeField]
	private StateButton sessionStateButton;

	[SerializeField]
	private SettingsMenuStateMachine settingsMenuStateMachine;

	protected override void onEnter()
	{
		bool showGame = !LevelSwitcher.inst.isInMainMenu();

		sessionStateButton.gameObject.SetActive( showGame );

		if( showGame )
		{
			settingsMenuStateMachine.switchToState<SettingsMenuSessionState>();
		}
		else
		{
			settingsMenuStateMachine.switchToState<SettingsMenuGameState>();
		}
	}
	
	protected override void onLeave()
	{
	}
}
