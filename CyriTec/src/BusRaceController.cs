/*
 * Runs a timed bus race through an ordered list of goal triggers. Accepting the start dialogue
 * fades the screen out, and startFunMission, run as the fade callback, shows only the first goal,
 * attaches a pointing arrow to the camera, disables traffic, passengers and the player observer,
 * and starts the repeating timer. goalReached advances one goal at a time, and the last goal posts
 * the time and ends the race; updateTime fails the race once timeLimit seconds have passed.
 * stopMission restores what the start disabled.
 */
using UnityEngine;

public class BusRaceController : FunMissionController, GARRETRAFriendSingleton<ModManager>.Friend, GARRETRAFriendSingleton<Company>.Friend
{
	[SerializeField]
	private GameObject goalArrowPrefab;
	private GameObject _goalArrow;
	[SerializeField]
	private int timeLimit = 300;
	[SerializeField]
	private Vector3 cameraOffset = new Vector3(0f, 2f, 3f);

	protected void Update()
	{
		// The arrow and current goal only exist after startFunMission, so nothing runs before it.
		if (!_isStarted)
		{
			return;
		}
		Vector3 goal = busRaceGoals[_currentGoalIndex].transform.position - GARRETRACamera.main.transform.position;
		// Flattening the direction keeps the arrow level, so goals above or below the camera do
		// not tilt it.
		goal.y = 0f;
		_goalArrow.transform.rotation = Quaternion.LookRotation(goal, Vector.Up);
		// Recomputed every frame so a changed field of view keeps the arrow in view. Example:
		// fieldOfView 60 and z 3 give Tan(0.5236) ≈ 0.577, lifting y from 2 to about 3.73.
		_goalArrow.transform.localPosition = cameraOffset + (Vector.Up * Mathf.Tan(0.5f * 0.0174532924f * GARRETRACamera.main.fieldOfView) * cameraOffset.z);
	}
	
	public override void showStartingDialogue()
	{
		GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(this.onStartDlgResult, GeneralDialogue.DialogueMode.YesNo, Language.Get(BUSLocaKeys.dlg_busRace_startDlg_title),
		                                                       Language.Get(BUSLocaKeys.dlg_busRace_startDlg_text_, new object[] { moneyReward.toCurrency() }), null, 600);
	}
	
	private void onStartDlgResult(DialogueResult res)
	{
		if (res == DialogueResult.Yes)
		{
			_currentGoalIndex = 0;
			// Timing starts at acceptance, so the fade-out before startFunMission counts toward
			// the race time.
			_oldTime = Time.time;
			GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(startFunMission);
			GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_OUT, 0.5f);
		}
	}
	
	protected override void startFunMission()
	{
		base.startFunMission();
		// Unregistering here makes startFunMission run once for this fade instead of on every
		// later fade.
		GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback(startFunMission);
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 0.5f);
		// Hides every goal and shows only the first, so only the current goal's trigger can be
		// hit.
		for (int n = 0; n < busRaceGoals.Count; n++)
		{
			busRaceGoals[n].gameObject.SetActive(false);
		}
		if (busRaceGoals.Count > 0)
		{
			busRaceGoals[0].gameObject.SetActive(true);
		}
		_goalArrow = ObjectPoolController.Instantiate(goalArrowPrefab);
		_goalArrow.transform.parent = GARRETRACamera.main.transform;
		_goalArrow.transform.localPosition = cameraOffset + (Vector.Up * Mathf.Tan(0.5f * 0.0174532924f * GARRETRACamera.main.fieldOfView) * cameraOffset.z);
		FunMissionOverlayController.instance<BusRaceController>(this).activateBusRaceOverlay(true);
		PlayerObserver.instance<BusRaceController>(this).enabled = false;
		Registry.Session.showActiveRouteUI = false;
		_aiDirector.getTrafficDirector().enabled = false;
		_aiDirector.getPassengerDirector().enabled = false;
		moveBusAndDriverToStart();
		_isStarted = true;
		// Starts the repeating updateTime ticks that accumulate _currentTime and refresh the
		// overlay.
		InvokeRepeating(this.updateTime, 0.2f);
	}
	
	/// <summary>
	/// Callback from collider for indicating that goal has been reached.
	/// </summary>
	/// <param name="goalIndex">Goal index.</param>
	public override void goalReached(int goalIndex)
	{
		if (!_isStarted)
		{
			return;
		}
		// Goals hit out of order or hit again are ignored, because only the current index is
		// accepted.
		if (goalIndex == _currentGoalIndex)
		{
			// reached last goal -> mission ended
			if (goalIndex == busRaceGoals.Count - 1)
			{
				destroyArrow();
				// Adds the time since the last updateTime tick, so the final time is not cut to
				// the last tick.
				_currentTime += Time.time - _oldTime;
				// Converts seconds to whole milliseconds for the leaderboard and changelog, e.g.
				// 83.2417 s becomes 83242.
				var time = Mathf.RoundToInt(_currentTime * 1000f);
				GARRETRASingleton<SteamManager>.inst.postScoreToLeaderboard("BusRace", time);
				// The changelog entry is only written for a company that is shared and online.
				if (Company.instance<BusRaceController>(this).isSharedAndOnline())
				{
					CompanyChangelog.BusRaceCompleted busRaceEntry = new CompanyChangelog.BusRaceCompleted();
					busRaceEntry.milliseconds = time;
					Company.instance<BusRaceController>(this).addChangelogLine(busRaceEntry);
				}
				// When this dialogue closes, onBusRaceCompletedDlgClosed fades out and
				// onFadeFinished then calls stopMission.
				GARRETRASingleton<DialogueManager>.inst.openBusRaceCompletedDialogue(this.onBusRaceCompletedDlgClosed);
				CancelInvoke(this.updateTime);
				Messenger<GameObject>.InvokeAnonymously(MsgEvent.onBusRaceFinished, this.gameObject);
				FunMissionOverlayController.instance<BusRaceController>(this).activateBusRaceOverlay(false);
				StartCoroutine(grantMissionReward());
				PlayerObserver.instance<BusRaceController>(this).enabled = true;
				setPreStartState();
			}
			// reached goal which is not the last -> show next goal
			else
			{
				// Switches the visible trigger to the next goal in list order.
				busRaceGoals[_currentGoalIndex].gameObject.SetActive(false);
				_currentGoalIndex++;
				busRaceGoals[_currentGoalIndex].gameObject.SetActive(true);
			}
		}
	}
	
	private void onBusRaceCompletedDlgClosed()
	{
		// onFadeFinished runs once the one-second fade-out ends and unregisters itself there.
		GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(onFadeFinished);
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_OUT, 1f);
	}
	
	private void onFadeFinished()
	{
		GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback(onFadeFinished);
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 1f);
		stopMission();
	}
	
	private void updateTime()
	{
		// Adds only the time since the previous tick, then resets _oldTime at the end, so ticks
		// never double-count.
		float delta = Time.time - _oldTime;
		_currentTime += delta;
		// timer exceeded time limit -> fail
		if (_currentTime > timeLimit)
		{
			destroyArrow();
			GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(onFailedDialogueResult, GeneralDialogue.DialogueMode.Ok, BUSLocaKeys.dlg_busRace_failDlg_title, BUSLocaKeys.dlg_busRace_failDlg_text, null, 600);
			_isStarted = false;
			CancelInvoke(this.updateTime);
		}
		// Formats as minutes:seconds. Example: 125.4 s gives 2 minutes and 5.4 rounded to 5, i.e.
		// "02:05", and the remaining 174.6 s gives "02:55".
		_updateValues["passedTime"] = ((int)(this._currentTime / 60f)).ToString("00") + ":" + Mathf.RoundToInt(this._currentTime % 60f).ToString("00");
		float remainingTime = timeLimit - _currentTime;
		_updateValues["remainingTime"] = ((int)(remainingTime / 60f)).ToString("00") + ":" + Mathf.RoundToInt(remainingTime % 60f).ToString("00");
		// The index counts goals already passed, e.g. after the first of five goals it shows "01 /
		// 05".
		_updateValues["goalsState"] = _currentGoalIndex.ToString("00") + " / " + busRaceGoals.Count.ToString("00");
		FunMissionOverlayController.instance<BusRaceController>(this).updateOverlay(_updateValues);
		_oldTime = Time.time;
	}
	
	private void onFailedDialogueResult(DialogueResult res)
	{
		FunMissionOverlayController.instance<BusRaceController>(this).activateBusRaceOverlay(false);
		PlayerObserver.instance<BusRaceController>(this).enabled = true;
		Registry.Session.showActiveRouteUI = true;
		setPreStartState();
		stopMission();
	}
	
	private void destroyArrow()
	{
		if (_goalArrow != null)
		{
			ObjectPoolController.Destroy(_goalArrow);
			_goalArrow = null;
		}
	}
	
	public override void stopMission()
	{
		// Undoes what startFunMission changed, so it also serves as the exit path after failure or
		// completion.
		FunMissionOverlayController.instance<BusRaceController>(this).activateBusRaceOverlay(false);
		CancelInvoke(this.updateTime);
		destroyArrow();
		setPreStartState();
		_aiDirector.getTrafficDirector().enabled = true;
		_aiDirector.getPassengerDirector().enabled = true;
		Registry.Session.showActiveRouteUI = true;
		base.stopMission();
	}
}
