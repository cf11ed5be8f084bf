/*
 * Game state that asks whether to play the tutorial. onEntry shows the background canvas, opens a
 * Yes/No dialogue, and turns the AI directors off; onExit turns them back on. Confirm starts the
 * tutorial sequence and goes ingame. No marks the tutorial as done inside a synced company
 * operation and then switches to company management. Any other result switches without marking it.
 * The canvas is hidden half a second after the choice.
 */
using System.Collections;

using UnityEngine;


public class TutorialController : GameMainState, GARRETRAFriendSingleton<WeatherSystem>.Friend, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<MusicManager>.Friend, GARRETRAFriendSingleton<TutorialSequence>.Friend {

	/// <summary>
	/// Must be assigned: onEntry, onExit and initTutorial all dereference it.
	/// </summary>
	[SerializeField]
	private AIDirector aiDirector;
	[SerializeField]
	private Sprite tutorialDialogueBgImage;
	/// <summary>
	/// Overwritten in onAwake by GetComponent, so a Canvas must sit on this same object.
	/// </summary>
	[SerializeField]
	private Canvas backgroundCanvas;


	protected override void onAwake() {
		base.onAwake();

		backgroundCanvas = GetComponent<Canvas>();
		backgroundCanvas.enabled = false;
	}


	public override void onEntry(IGarretraFSMState from) {
		backgroundCanvas.enabled = true;

		GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(
			onDialogueDone,
			GeneralDialogue.DialogueMode.YesNo,
			BUSLocaKeys.dlg_tutorial,
			BUSLocaKeys.dlg_tutorialText,
			GARRETRASingleton<DialogueManager>.inst.tutorialBanner,
			Color.white,
			tutorialDialogueBgImage,
			600);

		aiDirector.enableDirectors(false);
	}


	public override void onUpdate() {	
	}


	public override void onExit() {
		aiDirector.enableDirectors(true);
	}


	private void onDialogueDone(DialogueResult res) {
		StartCoroutine(onDialogueDoneCo(res));
	}


	/// <summary>
	/// Results other than Confirm and No only leave for company management, without setting
	/// tutorialDone.
	/// </summary>
	private IEnumerator onDialogueDoneCo(DialogueResult res) {
		if(res == DialogueResult.Confirm) {
			initTutorial();
		}
		else if(res == DialogueResult.No) {
			// The flag, the tick reset and the state switch all run inside the synced operation,
			// and the canvas timer waits for it.
			yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<TutorialController>(this).performSyncedOperation(() => {
				GARRETRAFriendSingleton<Company>.instance<TutorialController>(this).getCompanyData().tutorialDone = true;
				GARRETRAFriendSingleton<Company>.instance<TutorialController>(this).resetTick();

				GARRETRASingleton<GameSessionManager>.inst.switchToCompanyManagement();
			}));
		}
		else {
			GARRETRASingleton<GameSessionManager>.inst.switchToCompanyManagement();
		}

		Invoke(disableCanvas, 0.5f);
	}


	private void disableCanvas() {
		backgroundCanvas.enabled = false;
	}


	private void initTutorial() {
		// Without a TutorialSequence it falls back to company management and leaves tutorialDone
		// unset.
		if(GARRETRAFriendSingleton<TutorialSequence>.instance<TutorialController>(this) == null) {
			Debug.LogWarning("No TutorialSequence found, tutorial not possible in this level!", gameObject);

			GARRETRAFriendSingleton<Company>.instance<TutorialController>(this).resetTick();
			GARRETRASingleton<GameSessionManager>.inst.switchToCompanyManagement();
		}
		else {
			Registry.Tutorial.doingTutorial = true;
			GARRETRAFriendSingleton<WeatherSystem>.instance<TutorialController>(this).setWeather(0);
			GARRETRAFriendSingleton<TutorialSequence>.instance<TutorialController>(this).initSequence(this);
			GARRETRAFriendSingleton<TutorialSequence>.instance<TutorialController>(this).startSequence();

			// The callback is registered before the fade starts so it fires when the fade-out
			// ends; turnOffMusic unregisters itself, so it runs once.
			GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(turnOffMusic);
			GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_OUT, 1.0f);

			// The director gets the active route before the switch to ingame.
			aiDirector.initNewRoute(Registry.Session.activeRoute);
			GARRETRASingleton<GameSessionManager>.inst.switchToIngame();
		}
	}

	private void turnOffMusic() {
		GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback(turnOffMusic);

		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 1.0f);
		GARRETRAFriendSingleton<MusicManager>.instance<TutorialController>(this).setNewState(MusicManager.MusicState.TurnedOff);
	}
}
