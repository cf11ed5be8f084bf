/*
 * Handles scene switching between the main menu, the game (through a loading screen) and the
 * loading extras. It also remembers the company and scene to load so they can be read after the
 * switch.
 */
using UnityEngine;

public class LevelSwitcher : GARRETRASingleton<LevelSwitcher>, GARRETRAFriendSingleton<Company>.Friend {
	[SerializeField] private string 						mainMenuScene               = string.Empty;
	[SerializeField] private string 						gameScene					= string.Empty;

	private string 											_companyToLoad				= "selrolix Busses";
	private string 											_sceneToLoad				= string.Empty;
	/// <summary>
	/// Filled in on the first isInMainMenu call from the loaded scene name, then overwritten by the
	/// load methods.
	/// </summary>
	private bool?											_isInMainMenu;

	public string getMainMenuSene() {
		return this.mainMenuScene;
	}

	public string getGameScene() {
		// In the editor this always returns "RoadNetwork" instead of the configured scene.
		return !Application.isEditor ? this.gameScene : "RoadNetwork";
	}

	public string getCreditsScene() {
		return "Credits";
	}

	public bool isInMainMenu() {
		if ( !_isInMainMenu.HasValue ) {
			_isInMainMenu = Application.loadedLevelName == mainMenuScene;
		}
		return _isInMainMenu.Value;
	}

	public void loadMainMenu() {
		GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback( this.loadMenuAfterFade );
		GARRETRASingleton<FullscreenFader>.inst.startFade( FadeState.FADE_OUT, 1f );
	}
	/// <summary>
	/// Unregisters itself first, so this one fade out triggers exactly one menu load.
	/// </summary>
	private void loadMenuAfterFade() {
		GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback( this.loadMenuAfterFade );
		Application.LoadLevel( this.mainMenuScene );
		_isInMainMenu = true;
	}

	/// <summary>
	/// Only the loading screen is loaded here; the target scene and company are stored for
	/// getSceneToLoad and getCompanyToLoad to return.
	/// </summary>
	public void loadGame( string companyName ) {
		this._sceneToLoad = getGameScene();
		Application.LoadLevel( "LoadingScreen" );
		_isInMainMenu = false;
		this._companyToLoad = companyName;
	}

	public void completeCityLoading() {
		Application.LoadLevelAdditive( "LoadingScreenCity" );
	}

	public void completeTutorialLoading() {
		Application.LoadLevelAdditive( "LoadingScreenTutorial" );
	}

	public string getCompanyToLoad() {
		return this._companyToLoad;
	}

	public string getSceneToLoad() {
		return this._sceneToLoad;
	}
}
