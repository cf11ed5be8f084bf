/*
 * Drives the top-level game state machine across tutorial, ingame, company management, notepad,
 * feedback and demo menu. Transitions are requested through prepareStateTransition and applied
 * only in Update, before the machine's own update, so the last request made before that Update
 * wins. At startup it either enters the demo menu directly or waits for the company to load and
 * then chooses tutorial or company management. Moves between ingame and company management go
 * through the fullscreen fader: the fade-out callback queues the transition and starts the
 * fade-in, and for ingame the transition also waits for city loading. Update also handles
 * developer shortcuts, the Menu button and screenshots.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameSessionManager : GARRETRASingleton<GameSessionManager>, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<GARRETRALodSystemBase>.Friend {

//-----------------------------------------------------------------------------
// FIELDS:
//-----------------------------------------------------------------------------
	[SerializeField]
	private TutorialController tutorialController;

	[SerializeField]
	private PlayerController ingameController;

	[SerializeField]
	private CompanyManagementController companyManagerController;

	[SerializeField]
	private NotepadStateController notepadState;

	[SerializeField]
	private SendFeedbackMainState sendFeedbackController;

	[SerializeField]
	private DemoMenuController demoMenuState;

	/// <summary>
	/// Pending transition set by prepareStateTransition; consumed and cleared on every Update.
	/// </summary>
	private GameMainState _switchToState;

	private GarretraFSM<GameMainState> _stateMachine = new GarretraFSM<GameMainState>();

	private int _superSizeScreenshotFactor = 2;

//-----------------------------------------------------------------------------
// METHODS:
//-----------------------------------------------------------------------------
	public bool isInNotepad()
	{
		return (_stateMachine.getCurrentState() == notepadState);
	}

	public bool isInCompanyManagement()
	{
		return (_stateMachine.getCurrentState() == companyManagerController);
	}
	
	public CompanyManagementController getCompanyManagementController()
	{
		return companyManagerController;
	}

	public NotepadStateController getNotepadState()
	{
		return notepadState;
	}

	public bool isIngame()
	{
		return (_stateMachine.getCurrentState() == ingameController);
	}

	public PlayerController getIngameController()
	{
		return ingameController;
	}

	public bool isSendingFeedback()
	{
		return (_stateMachine.getCurrentState() == sendFeedbackController);
	}

	public GameMainState getCurrentState()
	{
		return _stateMachine.getCurrentState();
	}

	public GameMainState getSwitchToState()
	{
		return _switchToState;
	}

	public void returnToPrevState()
	{
		// Queued like any other request, so the switch happens on the next Update.
		prepareStateTransition(_stateMachine.getPrevState());
	}

	public void setSuperSizeScreenshotFactor(int f)
	{
		_superSizeScreenshotFactor = f;
	}

	protected override void onAwake()
	{
		base.onAwake();
	}

	/// <summary>
	/// In non-demo builds, no state is entered until the coroutine sees company loading finish.
	/// </summary>
	protected override void onStart()
	{
		if(Config.data.isDemoVersion)
		{
			_stateMachine.switchState(demoMenuState);
		}
		else
		{
			StartCoroutine(waitForCompanyLoadAndSwitch());
		}
	}

	private IEnumerator waitForCompanyLoadAndSwitch()
	{
		// Polls once per frame until the company reports that it is no longer loading.
		if(GARRETRAFriendSingleton<Company>.instance(this).isCurrentlyLoading())
		{
			Debug.Log("GameSessionManager: Waiting for company to be loaded");
			while(GARRETRAFriendSingleton<Company>.instance(this).isCurrentlyLoading())
			{
				yield return null;
			}
		}

		{
			//start off with the default values
			var customizationState = CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuBusCustomizationState>();
			if(customizationState != null)
			{
				customizationState.perpareGarage();
			}
		}


		Debug.Log("GameSessionManager: Company was loaded, turning on tablet");
		// The tutorial is entered only if a controller is assigned and the company data says it is
		// not done.
		if(tutorialController && !GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().tutorialDone)
		{
			_stateMachine.switchState(tutorialController);
		}
		else
		{
			_stateMachine.switchState(companyManagerController);
		}
	}

	protected override void onDestroy()
	{
		_stateMachine.switchState(null);
		base.onDestroy();
	}

	private void Update()
	{
		if(Config.data.enableDevShortcuts)
		{
			// F2 while ingame marks the route completed and forces route 0 if no route or job is
			// active. It then adds reputation and starts the fade to company management.
			if( Input.GetKeyDown(KeyCode.F2) && isIngame() )
			{
				Registry.Session.routeCompleted = true;
				if(Registry.Session.activeRouteID<0 && Registry.Session.activeJobID<0)
				{
					Registry.Session.activeRouteID = 0;
				}
				GARRETRAFriendSingleton<Company>.instance(this).addTickReputation( 1, 10, Company.TickData.Event.DrunkCoffee );
				switchToCompanyManagement();
			}
			// The block above only starts a fade, so the state is still ingame here and this
			// branch cannot also fire in the same frame.
			if( Input.GetKeyDown(KeyCode.F2) && isInCompanyManagement() )
			{
				switchToIngame();
			}
			
			if( Input.GetKeyDown(KeyCode.F8) )
			{
				Registry.showDebugOverlay = !Registry.showDebugOverlay;
			}
		
			//only toggle if the send feedback is shown, because the feedback will only be send when switching back (onExit)
			if( Input.GetKeyDown(KeyCode.F4) && !isSendingFeedback() )
			{
				prepareStateTransition(sendFeedbackController);
			}
		}

		if(InputSetup.GetButtonDown("Menu")) // Important: The whole thing of opening the quick menu has to be included in that check, since the buttons itself will set it to true
		{
			// Menu is ignored during feedback, dialogues, synced company operations and the demo
			// menu. In company management it toggles the tablet settings page. Leaving settings
			// returns to the previous tablet state, falling back to the route state when there is
			// none and to the bus state in place of bus customization.
			if(!isSendingFeedback() && !GARRETRASingleton<DialogueManager>.inst.isDialogActive() && !GARRETRAFriendSingleton<Company>.instance(this).isPerformingSyncedOperation() && getCurrentState()!=demoMenuState)
			{
				if( isInCompanyManagement() )
				{
					if(CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getCurrentState() == CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuSettingsState>())
					{
						var prevState = CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getPreviousState();
						if(prevState==null)
						{
							Debug.LogWarning("Previous state was null, switching to TabletMenuRouteState!");
							prevState = CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuRouteState>();
						}
						else if(prevState is TabletMenuBusCustomizationState)
						{
							Debug.Log("Cannot switch back to TabletMenuBusCustomizationState, because the bus lock was freed in the meantime. Switching to TabletMenuBusState.");
							prevState = CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getStateInstance<TabletMenuBusState>();
						}
						CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.switchToState(prevState);
					}
					else
					{
						CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst.switchTo<TabletMenuSettingsState>();
					}
				}
				else if( isInNotepad() )
				{
					notepadState.close();
				}
				else
				{
					switchToMenu();
				}
			}
		}

		if(Input.GetKeyDown(KeyCode.F11))
		{
			// Holding left Control multiplies the resolution by the configurable factor, which
			// defaults to 2.
			HelperFunctions.takeScreenshot("BUS16",Input.GetKey(KeyCode.LeftControl) ? _superSizeScreenshotFactor : 1);
		}

		// Applied before the update so the new state gets its first onUpdate in the same frame.
		// Cleared either way so each request is handled once.
		if(_switchToState != null)
		{
			_stateMachine.switchState(_switchToState);
		}
		_switchToState = null;
		_stateMachine.update();
	}

	public void prepareStateTransition(GameMainState state)
	{
		_switchToState = state;
	}
	
	public void restartLevel()
	{
		StartCoroutine(restartLevelCo());
	}
	
	private IEnumerator restartLevelCo()
	{
		yield return null;//to ensure, that the state machine was updated, otherwise the exit state content might not be destroyed
		Application.LoadLevel(Application.loadedLevel);
		yield return null;//to not continue with this game anymore
	}
	
	public void switchToMenu()
	{
		// The menu is the notepad opened on its Options tab.
		notepadState.setInitState(NotepadStateController.Tab.Options);
		prepareStateTransition(notepadState);
	}

	public void switchToNotepad(NotepadStateController.Tab initState)
	{
		notepadState.setInitState(initState);
		prepareStateTransition(notepadState);
	}

	public void switchToIngame()
	{
		// The fader calls back after the 0.5 s fade-out, and the callback unregisters itself so it
		// runs once per request.
		GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(prepareTransitionToIngame);
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_OUT,0.5f);
	}
	
	public void switchToCompanyManagement()
	{
		GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(prepareTransitionToCompanyMgmt);
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_OUT,0.5f);
	}

	private void prepareTransitionToIngame()
	{
		GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback(prepareTransitionToIngame);
		
		//the global level must be loaded at latest here, because if the first level to load is a route or tutorial (which both do lightning setups and other things based on model scripts),
		//then not-yet-loaded GLF lights for example might break it.
		//
		//additionally we have to ensure that some lightning scripts are initialized properly, which will only happen ingame, which effectively means we MUST
		//"prepareTransitionToIngame()" when switching from another states to the ingame state!
		if(!Registry.loadedWholeCity)
		{
			if(Registry.Tutorial.doingTutorial)
			{
				GARRETRASingleton<LevelSwitcher>.inst.completeTutorialLoading();
			}
			else
			{
				GARRETRASingleton<LevelSwitcher>.inst.completeCityLoading();
			}
			// true marks the first city load, which later triggers the LOD bounds refresh.
			StartCoroutine(transitionToIngameAfterCityLoadedCo(true));
		}
		else
		{
			StartCoroutine(transitionToIngameAfterCityLoadedCo(false));
		}
		
		// The fade-in starts at once, while the city may still be loading; the ingame state is
		// queued only after loading has finished.
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN,1f);
	}
	private IEnumerator transitionToIngameAfterCityLoadedCo(bool firstLoading)
	{
		while(!Registry.loadedWholeCity)
		{
			yield return null;
		}
		// Only a grid LOD system gets the bounds refresh and the forced tutorial update; otherwise
		// the coroutine goes straight to queuing the transition.
		var lodSystemGrid = GARRETRAFriendSingleton<GARRETRALodSystemBase>.instance(this) as GARRETRALodSystemGrid;
		if(lodSystemGrid)
		{
			if(firstLoading)
			{
				lodSystemGrid.refreshLodObjectsBounds();
			}
			if(Registry.Tutorial.doingTutorial)
			{
				lodSystemGrid.forceCompleteUpdate();
			}
		}
		prepareStateTransition(ingameController);
	}

	private void prepareTransitionToCompanyMgmt()
	{
		GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback(prepareTransitionToCompanyMgmt);
		companyManagerController.scheduleFade();
		// Demo builds go back to the demo menu instead of company management; in both cases any
		// fun mission is aborted.
		if(Config.data.isDemoVersion)
		{
			prepareStateTransition(demoMenuState);
		}
		else
		{
			prepareStateTransition(companyManagerController);
		}
		ingameController.abortFunMission();
	}

	public void closeNotepad()
	{
		if(!isInNotepad())return;
		notepadState.close();
	}
}
