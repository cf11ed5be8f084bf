/*
 * Singleton state machine for the in-game tablet that shows or hides its UI and enables buttons by
 * management mode. onAwake wires the company and close buttons, finds the mission overlay, and
 * leaves the tablet hidden and not interactable in the map state. turnOn then opens a chosen
 * state, and turnOff hides the tablet again and switches the music off. Closing with the close
 * button also notifies the listeners added through registerOnTabletClose.
 */
using System;

using UnityEngine;

using CyriTec;

public class TabletMenuStateMachine : SingletonMenuStateMachine< TabletMenuStateMachine >, 
											     GARRETRAFriendSingleton<Company>.Friend,
                                                 GARRETRAFriendSingleton<MusicManager>.Friend
{

	[Header("UI Container")]
	public GameObject uiContainer;

	[Header("InGameButtons")]
	public StateButton mapButton;
	public StateButton balanceButton;
	public UIButton closeButton;

	[Header("PlanningButtons")]
	public StateButton companyButton;
	public StateButton routeButton;
	public StateButton driverButton;
	public StateButton busButton;
    public StateButton statisticsButton;
    public StateButton onlineButton;

	[Header("Shared")]
	public StateButton settingsButton;
	public StateButton infoButton;

	[Header("StatusBar")]
	[SerializeField]
	private CompanyStatusBar statusBar;

    private MissionOverlay _missionOverlay;

	/// <summary>
	/// Does nothing when no status bar is assigned.
	/// </summary>
	public void showStatusBar( bool show )
	{
		if( statusBar != null )
		{
			statusBar.gameObject.SetActive( show );
		}
	}

	[Tooltip("For Debug purposes this can be changed in the inspector!")]
	[SerializeField]
	bool __Debug_InManagementMode = false;

	protected override void onAwake()
	{
		base.onAwake();

		// Add call-backs
		companyButton.registerOnInput( this.companyPressed );
		closeButton.registerOnInput( this.closePressed );

        // turnOn uses this overlay, so onAwake has to run before turnOn.
        _missionOverlay = GetComponentInChildren<MissionOverlay>();

        setInteractable( false );
        switchToState<TabletMenuMapState>();

		// Hide the buttons for now
		if( uiContainer != null )
		{
			uiContainer.SetActive( false );
		}
    }

	/// <summary>
	/// Sets the money state to show without animation when the company button is pressed.
	/// </summary>
	void companyPressed( byte _ )
	{
		getStateInstance<TabletMenuMoneyState>().setDisplayState( TabletMenuMoneyState.DisplayState.NotAnimated );
    }

    void closePressed( byte _ )
	{
		// The tablet is hidden before listeners learn that it closed.
		turnOff();

		if( _onTabletClose != null )
			_onTabletClose();
    }

    public void turnOn() 
    { 
        // The settings state is the default opening state.
        turnOn<TabletMenuSettingsState>();
    }

    public void turnOn<T>() 
        where T : BasicMenuState
    {
        // Management mode enables the planning buttons and the mission overlay; outside it, the
        // map and close buttons are on instead, and balance only when no tutorial is running.
        bool isManager = Registry.inManagementMode;

        // Music changes only in management mode, and only when a MusicManager exists.
        if( isManager && MusicManager.instance<TabletMenuStateMachine>( this ) )
        {
            MusicManager.instance<TabletMenuStateMachine>( this ).setNewState( MusicManager.MusicState.CompanyManagement );
        }

        // Update buttons
        mapButton.setInteractable( !isManager );
        balanceButton.setInteractable( !isManager && !Registry.Tutorial.doingTutorial );
        closeButton.gameObject.SetActive( !isManager );

        routeButton.setInteractable( isManager );
        companyButton.setInteractable( isManager );
        driverButton.setInteractable( isManager );
        busButton.setInteractable( isManager );
        statisticsButton.setInteractable( isManager );
        onlineButton.setInteractable( isManager );
        _missionOverlay.gameObject.SetActive( isManager );

        // Unhide the buttons
        if( uiContainer != null )
		{
			uiContainer.SetActive( true );
        }

        setInteractable( true );
        switchToState<T>();
    }

    public void turnOff() 
    { 
		setInteractable( false );

		// Hide the buttons
		if( uiContainer != null )
		{
			uiContainer.SetActive( false );
        }

        if( MusicManager.instance<TabletMenuStateMachine>( this ) )
        {
            MusicManager.instance<TabletMenuStateMachine>( this ).setNewState( MusicManager.MusicState.TurnedOff );
        }
    }

    /// <summary>
    /// Switches state without changing visibility, buttons or music.
    /// </summary>
    public void switchTo<T>()
        where T : BasicMenuState
    {
        switchToState< T >();
    }

    /// <summary>
    /// Listeners added with += run each time the close button is pressed.
    /// </summary>
    Action _onTabletClose = null;
    public void registerOnTabletClose( Action del ) { _onTabletClose += del; }
    public void unregisterOnTabletClose( Action del ) { _onTabletClose -= del; }

}
