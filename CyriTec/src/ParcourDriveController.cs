/*
 * Runs a timed obstacle-course drive. A yes/no dialogue starts it, and a fade hides the move of
 * the bus and driver to the start. The checkpoints in busRaceGoals must be reached in order. Time
 * accumulates every 0.2 seconds, plus a penalty per collision, and is pushed to the overlay as
 * formatted strings. Reaching the last checkpoint posts the time in milliseconds to a leaderboard
 * and records it for a shared online company; after the results dialogue, another fade restores
 * the normal session.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParcourDriveController : FunMissionController, GARRETRAFriendSingleton<ModManager>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend
{
	[SerializeField]
	private List<GameObject> parcourProps = new List<GameObject>();

	[SerializeField]
	private float obstacleHitMalusTime = 5f;

	[SerializeField]
	private float highlightDurationOnObstacleHit = 5f;

	private int _obstacleHitCounter;

	private bool _obstacleHit;

	private IEnumerator _obstacleHitCo;

	private CollisionDelegate _collDelegate;

	protected override void onStart()
	{
		base.onStart();
		// Course props stay hidden until a run begins.
		foreach (GameObject parcourProp in parcourProps)
		{
			parcourProp.SetActive(value: false);
		}
	}

	public override void showStartingDialogue()
	{
		GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(onStartDlgResult, GeneralDialogue.DialogueMode.YesNo, Language.Get(BUSLocaKeys.dlg_parcourDrive_startDlg_title), Language.Get(BUSLocaKeys.dlg_parcourDrive_startDlg_text_, moneyReward.toCurrency()), null, 600);
	}

	private void onStartDlgResult(DialogueResult res)
	{
		// Only BTN1 starts the run.
		if (res == DialogueResult.BTN1)
		{
			_isStarted = true;
			_currentGoalIndex = 0;
			_oldTime = Time.time;
			// Only the first checkpoint is visible at the start.
			for (int i = 0; i < busRaceGoals.Count; i++)
			{
				busRaceGoals[i].gameObject.SetActive(value: false);
			}
			if (busRaceGoals.Count > 0)
			{
				busRaceGoals[0].gameObject.SetActive(value: true);
			}
			// The player observer, route UI, and traffic and passenger AI are switched off for the
			// run and switched back on in onFadeFinished.
			GARRETRAFriendSingleton<PlayerObserver>.instance<ParcourDriveController>(this).enabled = false;
			Registry.Session.showActiveRouteUI = false;
			_aiDirector.getTrafficDirector().enabled = false;
			_aiDirector.getPassengerDirector().enabled = false;
			// startFunMission runs once the fade-out completes.
			GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(startFunMission);
			GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_OUT, 0.5f);
		}
	}

	protected override void startFunMission()
	{
		base.startFunMission();
		// Unregistered at once so that later fades do not start the run again.
		GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback(startFunMission);
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 0.5f);
		moveBusAndDriverToStart();
		Driver player = Registry.player;
		Bus bus = player.getDrivenVehicle() as Bus;
		_collDelegate = bus.GetComponent<CollisionDelegate>();
		_collDelegate.registerOnCollisionEnter(obstacleHit);
		GARRETRAFriendSingleton<FunMissionOverlayController>.instance<ParcourDriveController>(this).activateParcourDriveOverlay(true);
		// updateTime then runs every 0.2 seconds until cancelled.
		InvokeRepeating(updateTime, 0.2f);
		foreach (GameObject parcourProp in parcourProps)
		{
			parcourProp.SetActive(value: true);
		}
	}

	private void updateTime()
	{
		// Adds the time elapsed since the previous tick.
		float elapsedSinceTick = Time.time - _oldTime;
		_currentTime += elapsedSinceTick;
		// Minutes and seconds, for example 125.7 seconds gives "02:05".
		_updateValues["passedTime"] = ((int)(_currentTime / 60f)).ToString("00") + ":" + Mathf.FloorToInt(_currentTime % 60f).ToString("00");
		_updateValues["goalsState"] = _currentGoalIndex.ToString("00") + " / " + busRaceGoals.Count.ToString("00");
		_updateValues["obstaclesHit"] = _obstacleHitCounter.ToString();
		// bool.ToString yields "True" or "False", which the overlay compares against.
		_updateValues["obstacleHit"] = _obstacleHit.ToString();
		GARRETRAFriendSingleton<FunMissionOverlayController>.instance<ParcourDriveController>(this).updateOverlay(_updateValues);
		_oldTime = Time.time;
	}

	public override void goalReached(int goalIndex)
	{
		if (!_isStarted)
		{
			return;
		}
		// Checkpoints reached out of order are ignored.
		if (goalIndex == _currentGoalIndex)
		{
			if (goalIndex == busRaceGoals.Count - 1)
			{
				// Adds the time since the last tick so the final result includes it; for example,
				// 83.4567 seconds posts 83457 milliseconds.
				_currentTime += Time.time - _oldTime;
				int runTimeMs = Mathf.RoundToInt(_currentTime * 1000f);
				GARRETRASingleton<SteamManager>.inst.postScoreToLeaderboard("ParcourDrive", runTimeMs);
				if (GARRETRAFriendSingleton<Company>.instance<ParcourDriveController>(this).isSharedAndOnline())
				{
					Company company = GARRETRAFriendSingleton<Company>.instance<ParcourDriveController>(this);
					CompanyChangelog.ParcourCompleted parcourCompleted = new CompanyChangelog.ParcourCompleted();
					parcourCompleted.milliseconds = runTimeMs;
					company.addChangelogLine(parcourCompleted);
				}
				GARRETRASingleton<DialogueManager>.inst.openParcourDriveCompletedDialogue(onCloseParcourCompletedDialogue);
				CancelInvoke(updateTime);
				Messenger<GameObject>.InvokeAnonymously(MsgEvent.onBusParcourFinished, base.gameObject);
				GARRETRAFriendSingleton<FunMissionOverlayController>.instance<ParcourDriveController>(this).activateParcourDriveOverlay(activate: false);
				StartCoroutine(grantMissionReward());
				_collDelegate.unregisterOnCollisionEnter(obstacleHit);
				setPreStartState();
				stopMission();
			}
			else
			{
				// Hides the current checkpoint and shows the next one.
				busRaceGoals[_currentGoalIndex].gameObject.SetActive(value: false);
				_currentGoalIndex++;
				busRaceGoals[_currentGoalIndex].gameObject.SetActive(value: true);
			}
		}
	}

	private void onCloseParcourCompletedDialogue()
	{
		// After the dialogue closes, a 1-second fade-out comes before the restore.
		GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(onFadeFinished);
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_OUT, 1f);
	}

	private void onFadeFinished()
	{
		GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback(onFadeFinished);
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 0.1f);
		foreach (GameObject parcourProp in parcourProps)
		{
			parcourProp.SetActive(value: false);
		}
		GARRETRAFriendSingleton<PlayerObserver>.instance<ParcourDriveController>(this).enabled = true;
		Registry.Session.showActiveRouteUI = true;
		_aiDirector.getTrafficDirector().enabled = true;
		_aiDirector.getPassengerDirector().enabled = true;
		moveBusAndDriverToPreMissionPos();
	}

	public void obstacleHit()
	{
		_obstacleHitCounter++;
		// Each hit adds obstacleHitMalusTime seconds, 5 by default.
		_currentTime += obstacleHitMalusTime;
		GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_parcourDriveHitObstacle, GARRETRASingleton<NotificationSystem>.inst.symbolDB.warning, 5f, NotificationType.Sidebar, GARRETRASingleton<NotificationSystem>.inst.colorDB.warning);
		// Restarting the coroutine makes the highlight last highlightDurationOnObstacleHit seconds
		// after the latest hit.
		if (_obstacleHitCo != null)
		{
			StopCoroutine(_obstacleHitCo);
		}
		_obstacleHitCo = setObstacleHit();
		StartCoroutine(_obstacleHitCo);
	}

	private IEnumerator setObstacleHit()
	{
		_obstacleHit = true;
		yield return new WaitForSeconds(highlightDurationOnObstacleHit);
		_obstacleHit = false;
	}

	public override void stopMission()
	{
		CancelInvoke(updateTime);
		// The null check lets stopMission run when no collision hook exists, for example before a
		// run started or on a second call.
		if (_collDelegate != null)
		{
			_collDelegate.unregisterOnCollisionEnter(obstacleHit);
			_collDelegate = null;
		}
		GARRETRAFriendSingleton<FunMissionOverlayController>.instance<ParcourDriveController>(this).activateParcourDriveOverlay(activate: false);
		setPreStartState();
		base.stopMission();
	}
}
