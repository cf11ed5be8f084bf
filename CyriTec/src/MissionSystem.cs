/*
 * Tracks the campaign's current mission, mirroring the company data's saved mission and state
 * every 0.5 seconds and writing progress back through the company's synced operation. A mission's
 * goal and done callbacks trigger saves and broadcast messages. When a mission finishes, a switch
 * to the next mission in list order follows after 7 seconds. The saved record is authoritative:
 * each update follows it, and a save never overwrites a record that is further ahead. Completing
 * Mission07TouristCity sets the company's all-missions-done flag, which stops the update loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionSystem : GARRETRASingleInstance<MissionSystem>, GARRETRAFriendSingleton<VoiceOverSystem>.Friend, GARRETRAFriendSingleton<Company>.Friend
{
	public const float updateInterval = 0.5f;

	private Mission _currMission;

	/// <summary>
	/// List order is the campaign order; it drives the next-mission step and the ahead-of-save
	/// comparison.
	/// </summary>
	private List<Mission> _missions = new List<Mission>(0);

	/// <summary>
	/// Makes updateCurrMission return at once when called while updateMissionStatus is running.
	/// </summary>
	private bool _updatingMission;

	/// <summary>
	/// True while saveMissionState's synced operation runs; updates are skipped then, so the
	/// mission is not reloaded from the record while it is being rewritten.
	/// </summary>
	private bool _isSaving;

	private IEnumerator _slowUpdateCo;

	private IEnumerator _switchToNextMissionCo;

	public Mission getMissionInstance(GARRETRALocaKey missionLoca)
	{
		// Matches by title key; returns null when no mission has that title.
		Mission mission = _missions.Find((Mission x) => x.getTitleLoca().equals(missionLoca));
		return mission;
	}

	public Mission updateCurrentMission()
	{
		updateCurrMission();
		return _currMission;
	}

	public bool allMissionsDone()
	{
		return GARRETRAFriendSingleton<Company>.instance<MissionSystem>(this).getCompanyData().allMissionsDone;
	}

	public void cheatNextGoalDone()
	{
		if (_currMission != null)
		{
			_currMission.cheatNextGoalDone();
		}
	}

	public void cheatMissionDone()
	{
		if (_currMission != null)
		{
			_currMission.cheatMissionDone();
		}
		GARRETRAFriendSingleton<VoiceOverSystem>.instance<MissionSystem>(this).abortAllDialogs(int.MaxValue);
	}

	protected override void onAwake()
	{
		base.onAwake();
		// Only the registered single instance builds the mission list; any other copy keeps the
		// empty one.
		if (_singleInstance != this)
		{
			return;
		}
		_missions = new List<Mission>
		{
			new Mission02Startup(),
			new Mission03BusinessExpansion(),
			new Mission04PublicTransport(),
			new Mission05ImportantBusiness(),
			new Mission06HeavyMetal(),
			new Mission07TouristCity()
		};
	}

	protected override void onEnable()
	{
		// Cleared in case an earlier update was cut off; the loop is stopped and restarted so only
		// one copy runs.
		_updatingMission = false;
		if (_slowUpdateCo != null)
		{
			StopCoroutine(_slowUpdateCo);
		}
		_slowUpdateCo = slowUpdateCo();
		StartCoroutine(_slowUpdateCo);
	}

	protected override void onDisable()
	{
		// Disabling the component does not stop its coroutines, so the loop keeps running, and
		// updateCurrMission removes hints again after each update while disabled.
		Mission.removeAllHints();
	}

	private IEnumerator slowUpdateCo()
	{
		while (true)
		{
			// Runs an update every 0.5 seconds until the all-done check stops the loop.
			yield return WaitForSecondsRT(0.5f);
			updateCurrMission();
		}
	}

	private void updateCurrMission()
	{
		if (_updatingMission || _isSaving)
		{
			return;
		}
		Company company = GARRETRAFriendSingleton<Company>.instance<MissionSystem>(this);
		// When all missions are done, stops the loop and does nothing else.
		if (company.getCompanyData().allMissionsDone)
		{
			if (_slowUpdateCo != null)
			{
				StopCoroutine(_slowUpdateCo);
			}
			return;
		}
		// The current mission and its state are reloaded from the save record on every update.
		updateMissionFromSave(company.getCompanyData().savedMission);
		if (_currMission == null)
		{
			Debug.LogError("Something went wront when creating new mission!");
			return;
		}
		_updatingMission = true;
		_currMission.updateMissionStatus();
		_updatingMission = false;
		if (!base.enabled)
		{
			Mission.removeAllHints();
		}
	}

	private void updateMissionFromSave(Company.CompanyData.MissionSave save)
	{
		if (save != null)
		{
			// Switches only when the saved title differs; an unknown title leaves no current
			// mission and falls through to starting mission 02.
			if (_currMission == null || _currMission.getTitleLoca() != save.mission)
			{
				switchToMission(save.mission);
			}
			if (_currMission != null)
			{
				_currMission.setState(save.state);
				return;
			}
		}
		// With no save record, the campaign starts from BUSLocaKeys.mission_02_Title.
		startNewMission(BUSLocaKeys.mission_02_Title);
	}

	private IEnumerator saveMissionState()
	{
		if (_currMission == null)
		{
			yield break;
		}
		_isSaving = true;
		yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<MissionSystem>(this).performSyncedOperation(delegate
		{
			if (_currMission != null)
			{
				Company.CompanyData companyData = GARRETRAFriendSingleton<Company>.instance<MissionSystem>(this).getCompanyData();
				if (companyData == null)
				{
					Debug.LogError("CompanyData is null!");
					return;
				}
				// Compares by campaign index first, then by done-goal count. A saved index of 3
				// against a current index of 2 keeps the save, and on the same mission 2 saved
				// done goals against 1 current also keeps it; an unknown saved title gives index
				// -1 and is overwritten.
				bool savedProgressIsAhead = false;
				if (companyData.savedMission != null)
				{
					int currMissionIndex = _missions.FindIndex((Mission x) => x.getTitleLoca() == _currMission.getTitleLoca());
					int savedMissionIndex = _missions.FindIndex((Mission x) => x.getTitleLoca() == companyData.savedMission.mission);
					if (savedMissionIndex > currMissionIndex)
					{
						savedProgressIsAhead = true;
					}
					else if (savedMissionIndex == currMissionIndex)
					{
						int savedDoneGoals = ((companyData.savedMission.state == null) ? 0 : companyData.savedMission.state.doneGoals.Count);
						int count = _currMission.getState().doneGoals.Count;
						if (savedDoneGoals > count)
						{
							savedProgressIsAhead = true;
						}
					}
				}
				if (!savedProgressIsAhead)
				{
					companyData.savedMission = new Company.CompanyData.MissionSave
					{
						mission = _currMission.getTitleLoca(),
						state = _currMission.getState()
					};
					// Finishing Mission07TouristCity announces completion and sets the flag that
					// ends updating.
					if (_currMission != null && _currMission.isDone() && _currMission.GetType() == typeof(Mission07TouristCity))
					{
						Messenger<GameObject>.Invoke(MsgEvent.onAllMissionsCompleted, base.gameObject, base.gameObject);
						companyData.allMissionsDone = true;
					}
				}
			}
		}));
		// Cleared only after the synced operation has finished.
		_isSaving = false;
	}

	private IEnumerator switchToNextMissionCo()
	{
		yield return WaitForSecondsRT(7f);
		switchToNextMission();
		// Clearing the handle lets onMissionDone schedule a later switch.
		_switchToNextMissionCo = null;
	}

	private void switchToNextMission()
	{
		Company.CompanyData.MissionSave savedMission = GARRETRAFriendSingleton<Company>.instance<MissionSystem>(this).getCompanyData().savedMission;
		// Skips the switch if the save already names another mission, if the current one is
		// unfinished, or if all missions are done.
		if (_currMission != null && savedMission != null && _currMission.getTitleLoca() != savedMission.mission)
		{
			return;
		}
		if (_currMission != null && !_currMission.isDone())
		{
			return;
		}
		if (GARRETRAFriendSingleton<Company>.instance<MissionSystem>(this).getCompanyData().allMissionsDone)
		{
			return;
		}
		// With no current mission, FindIndex gives -1, so the first mission starts; after the last
		// entry nothing happens.
		int nextMissionIndex = _missions.FindIndex((Mission x) => x == _currMission) + 1;
		if (nextMissionIndex < _missions.Count)
		{
			startNewMission(_missions[nextMissionIndex].getTitleLoca());
		}
	}

	private void startNewMission(GARRETRALocaKey mission)
	{
		switchToMission(mission);
		if (_currMission != null)
		{
			_currMission.onMissionStart();
			StartCoroutine(saveMissionState());
			Messenger<GameObject>.Invoke(MsgEvent.onMissionStarted, base.gameObject, base.gameObject);
		}
	}

	private void switchToMission(GARRETRALocaKey mission)
	{
		if (_currMission != null)
		{
			// Callbacks move from the old mission to the new one, so only the current mission
			// reports here.
			_currMission.unregisterOnGoalAchieved(onGoalAchieved);
			_currMission.unregisterOnMissionDone(onMissionDone);
		}
		_currMission = getMissionInstance(mission);
		if (_currMission != null)
		{
			_currMission.registerOnGoalAchieved(onGoalAchieved);
			_currMission.registerOnMissionDone(onMissionDone);
		}
	}

	private void onGoalAchieved(GARRETRALocaKey goal)
	{
		StartCoroutine(saveMissionState());
		Messenger<GameObject>.Invoke(MsgEvent.onGoalAchieved, base.gameObject, base.gameObject);
	}

	private void onMissionDone(GARRETRALocaKey mission)
	{
		Company.CompanyData companyData = GARRETRAFriendSingleton<Company>.instance<MissionSystem>(this).getCompanyData();
		// Acts only when not all missions are done and the saved title equals the current one, or
		// when either of them is null.
		if (!companyData.allMissionsDone && (companyData.savedMission == null || _currMission == null || !(companyData.savedMission.mission != _currMission.getTitleLoca())))
		{
			Messenger<GameObject>.Invoke(MsgEvent.onMissionCompleted, base.gameObject, base.gameObject);
			// The last mission is saved directly, which sets the all-done flag; other missions
			// wait for the delayed switch.
			if (_currMission != null && _currMission.GetType() == typeof(Mission07TouristCity))
			{
				StartCoroutine(saveMissionState());
			}
			else if (_switchToNextMissionCo == null)
			{
				_switchToNextMissionCo = switchToNextMissionCo();
				StartCoroutine(_switchToNextMissionCo);
			}
			else
			{
				Debug.LogWarning("Cannot switch to next mission, switch already running!");
			}
		}
	}
}
