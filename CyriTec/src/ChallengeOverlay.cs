/*
 * Shows the current challenge's description, reward and progress, and listens for challenge start
 * and completion messages from the challenge system. On start it fills the fields and fades the
 * panel in. On completion it ticks the checkbox, holds, fades out and hides the panel. The
 * challenge system is looked up lazily and cached once found.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeOverlay : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<UISoundController>.Friend
{
	private const float _fadeDuration = 2f;
	[SerializeField]
	private CanvasGroup visualCanvas;
	[SerializeField]
	private Text goalText;
	[SerializeField]
	private Text reward;
	[SerializeField]
	private Toggle challengeCheckbox;
	[SerializeField]
	private Slider progressSlider;
	[SerializeField]
	private Text progressText;
	private ChallengeSystem __challengeSystem = null;
	
	private ChallengeSystem challengeSystem
	{
		get
		{
			// Only a found system is cached; while the session manager or management controller is
			// missing this returns null and the lookup is retried on the next access.
			if (__challengeSystem == null)
			{
				if (GARRETRASingleton<GameSessionManager>.inst == null)
				{
					return null;
				}
				CompanyManagementController mngCtrl = GARRETRASingleton<GameSessionManager>.inst.getCompanyManagementController();
				__challengeSystem = (!(mngCtrl != null)) ? null : mngCtrl.getChallengeSystem();
			}
			return __challengeSystem;
		}
	}
	
	protected override void onStart()
	{
		if (challengeSystem != null)
		{
			// Listeners are tied to the challenge system's own game object and are removed again
			// in onDestroy.
			Messenger<GameObject>.AddListener(MsgEvent.onChallengeStarted, challengeSystem.gameObject, onChallengeStarted);
			Messenger<GameObject>.AddListener(MsgEvent.onChallengeComplete, challengeSystem.gameObject, onChallengeCompleted);
		}
	}
	
	protected override void onDestroy()
	{
		if (challengeSystem != null)
		{
			Messenger<GameObject>.RemoveListener(MsgEvent.onChallengeStarted, challengeSystem.gameObject, onChallengeStarted);
			Messenger<GameObject>.RemoveListener(MsgEvent.onChallengeComplete, challengeSystem.gameObject, onChallengeCompleted);
		}
	}
	
	protected override void onEnable()
	{
		base.onEnable();
		bool active = challengeSystem != null && challengeSystem.isChallengeActive();
		// Visibility is set immediately on enable, so an active challenge shows without a fade.
		visualCanvas.alpha = active ? 1 : 0;
		visualCanvas.gameObject.SetActive(active);
		StartCoroutine(delayedStartup());
	}
	
	IEnumerator delayedStartup()
	{
		// Waiting one frame before filling the texts gives the challenge system a frame before it
		// is queried.
		yield return null;
		if (challengeSystem != null)
		{
			fillChallengeInfo();
		}
	}
	
	private void fillChallengeInfo()
	{
		// Starts unticked; only missionCompletedCo ticks it.
		challengeCheckbox.isOn = false;
		goalText.text = challengeSystem.getCurrChallengeDesc();
		this.reward.text = challengeSystem.getCurrChallengeReward().toCurrency();
		progressSlider.value = challengeSystem.getCurrChallengeProgress();
		// The "p" format shows the fraction as a percentage, e.g. 0.45 shows as 45 percent with
		// two decimals.
		progressText.text = challengeSystem.getCurrChallengeProgress().ToString("p");
	}
	
	private void onChallengeStarted(GameObject obj)
	{
		StartCoroutine(missionStartCo());
	}
	
	private IEnumerator missionStartCo()
	{
		visualCanvas.gameObject.SetActive(true);
		UISoundController.instance<ChallengeOverlay>(this).play(UISoundEvent.onChallengeStarted);
		fillChallengeInfo();
		for (float timer = 0f; timer < 1f; )
		{
			yield return null;
			// Halving unscaled delta time makes alpha go from 0 to 1 over about two seconds,
			// independent of Time.timeScale.
			timer += Time.unscaledDeltaTime / 2f;
			visualCanvas.alpha = timer;
		}
		// The loop can overshoot past 1, so alpha is clamped to exactly 1 afterwards.
		visualCanvas.alpha = 1f;
	}
	
	private void onChallengeCompleted(GameObject obj)
	{
		UISoundController.instance<ChallengeOverlay>(this).play(UISoundEvent.onChallengeCompleted);
		StartCoroutine(missionCompletedCo());
	}
	
	private IEnumerator missionCompletedCo()
	{
		challengeCheckbox.isOn = true;
		visualCanvas.alpha = 1f;
		// Keeps the completed state fully visible before the two-second fade-out begins.
		yield return WaitForSecondsRT(2f);
		for (float timer = 1f; timer > 0f; )
		{
			yield return null;
			timer -= Time.unscaledDeltaTime / 2f;
			visualCanvas.alpha = timer;
		}
		visualCanvas.alpha = 0f;
		visualCanvas.gameObject.SetActive(false);
	}
}
