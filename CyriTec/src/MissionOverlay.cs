/*
 * Shows the current mission from the session's mission system as a collapsible panel with a title,
 * description, reward and one checklist line per goal. Messages from the mission system (started,
 * goal achieved, completed, all completed) drive sounds, auto-expansion and timed fades. The icon
 * toggle, the expanded title and tablet menu state changes expand or collapse the panel. Content
 * is pulled only when expanding or after a completion, through updateOverlay, which rebuilds
 * pooled goal lines when the mission or its goal count changes.
 */
using CyriTec;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionOverlay : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<UISoundController>.Friend
{
	private const float _fadeDuration = 2f;

	[SerializeField]
	private CanvasGroup visualCanvas;

	[Tooltip("The icon to click on to expand/collapse the overlay.")]
	[SerializeField]
	private UIToggle toggle;

	[SerializeField]
	[Tooltip("The expanded title to click on to collapse the overlay.")]
	private UIButton expandedTitleButton;

	[SerializeField]
	private GameObject expanded;

	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text descriptionText;

	[SerializeField]
	private RectTransform goalParent;

	[SerializeField]
	private GameObject goalPrefab;

	[SerializeField]
	[Tooltip("The reward text will go here.")]
	private Text reward;

	private Image _toggleIcon;

	/// <summary>
	/// Pooled goal line instances, one per goal of _displayedMission; updateOverlay fills them by
	/// index.
	/// </summary>
	private List<UIMissionGoal> _goalLines = new List<UIMissionGoal>();

	/// <summary>
	/// Shared empty list used as the done-goals list when a mission has no state, so no list is
	/// allocated on each refresh.
	/// </summary>
	private readonly List<GARRETRALocaKey> _emptyGoalsList = new List<GARRETRALocaKey>(0);

	private TabletMenuStateMachine _tabletMenu;

	/// <summary>
	/// Cleared by expandManually so toggle changes made in code play no click sound in
	/// onIconClicked.
	/// </summary>
	private bool _playToggleSounds = true;

	private MissionSystem __missionSystem;

	private Mission _displayedMission;

	private MissionSystem _missionSystem
	{
		get
		{
			// Only a found system is cached; while the session manager or its company controller
			// is missing, the lookup is repeated on every access.
			if (__missionSystem == null)
			{
				if (GARRETRASingleton<GameSessionManager>.inst == null)
				{
					return null;
				}
				CompanyManagementController companyManagementController = GARRETRASingleton<GameSessionManager>.inst.getCompanyManagementController();
				__missionSystem = ((!(companyManagementController != null)) ? null : companyManagementController.getMissionSystem());
			}
			return __missionSystem;
		}
	}

	protected override void onAwake()
	{
		_tabletMenu = this.getComponentInParents<TabletMenuStateMachine>();
	}

	protected override void onStart()
	{
		// Message listeners live from start to destroy and are keyed to the mission system's game
		// object, while input and tablet callbacks follow enable and disable instead.
		if (_missionSystem != null)
		{
			Messenger<GameObject>.AddListener(MsgEvent.onMissionStarted, _missionSystem.gameObject, onMissionStarted);
			Messenger<GameObject>.AddListener(MsgEvent.onGoalAchieved, _missionSystem.gameObject, onGoalAchieved);
			Messenger<GameObject>.AddListener(MsgEvent.onMissionCompleted, _missionSystem.gameObject, onMissionCompleted);
			Messenger<GameObject>.AddListener(MsgEvent.onAllMissionsCompleted, _missionSystem.gameObject, onAllMissionsCompleted);
		}
	}

	protected override void onEnable()
	{
		// Once every mission is done, the overlay switches itself off instead of registering
		// anything.
		if ((bool)_missionSystem && _missionSystem.allMissionsDone())
		{
			base.gameObject.SetActive(false);
			return;
		}
		if ((bool)toggle)
		{
			toggle.registerOnInput(onIconClicked);
			_toggleIcon = toggle.GetComponent<Image>();
		}
		if ((bool)expandedTitleButton)
		{
			expandedTitleButton.registerOnInput(onExpandedTitlePressed);
		}
		if ((bool)_tabletMenu)
		{
			_tabletMenu.registerOnStateSwitch(onTabletStateSwitch);
		}
		// Every enable starts with the panel collapsed.
		collapse();
	}

	protected override void onDisable()
	{
		if ((bool)toggle)
		{
			toggle.unregisterOnInput(onIconClicked);
		}
		if ((bool)_tabletMenu)
		{
			_tabletMenu.unregisterOnStateSwitch(onTabletStateSwitch);
		}
	}

	protected override void onDestroy()
	{
		if (_missionSystem != null)
		{
			Messenger<GameObject>.RemoveListener(MsgEvent.onMissionStarted, _missionSystem.gameObject, onMissionStarted);
			Messenger<GameObject>.RemoveListener(MsgEvent.onGoalAchieved, _missionSystem.gameObject, onGoalAchieved);
			Messenger<GameObject>.RemoveListener(MsgEvent.onMissionCompleted, _missionSystem.gameObject, onMissionCompleted);
			Messenger<GameObject>.RemoveListener(MsgEvent.onAllMissionsCompleted, _missionSystem.gameObject, onAllMissionsCompleted);
		}
	}

	private void expandManually(bool expand = true)
	{
		// The toggle's selected state means collapsed, so expanding passes false; the flag is
		// restored right after, so any click sound this change would trigger is skipped.
		_playToggleSounds = false;
		toggle.setSelected(!expand, true);
		_playToggleSounds = true;
	}

	private void onTabletStateSwitch(StateContainer newstatecontainer)
	{
		// Expands only for the route state; any other state, or a null container, collapses the
		// panel.
		expandManually(newstatecontainer != null && newstatecontainer.getStateType() == typeof(TabletMenuRouteState));
	}

	private void onGoalAchieved(GameObject obj)
	{
		GARRETRAFriendSingleton<UISoundController>.instance<MissionOverlay>(this).play(UISoundEvent.onMissionGoalAchieved);
		// Goal progress expands the panel unless the tablet currently shows the money state.
		if (SingletonMenuStateMachine<TabletMenuStateMachine>.inst.getCurrentStateContainer().getStateType() != typeof(TabletMenuMoneyState))
		{
			expandManually();
		}
	}

	private void onMissionCompleted(GameObject obj)
	{
		GARRETRAFriendSingleton<UISoundController>.instance<MissionOverlay>(this).play(UISoundEvent.onMissionCompleted);
		StartCoroutine(missionCompletedCo());
	}

	private IEnumerator missionCompletedCo()
	{
		// Waits 2 seconds, fades out, reloads the content while collapsed, waits 3 more seconds
		// and fades back in.
		yield return WaitForSecondsRT(2f);
		yield return StartCoroutine(fade(false));
		collapse();
		updateOverlay();
		yield return WaitForSecondsRT(3f);
		yield return StartCoroutine(fade(true));
	}

	private IEnumerator fade(bool targetState)
	{
		float alpha = visualCanvas.alpha;
		float targetAlpha = (!targetState) ? 0f : 1f;
		// Alpha moves 0.5 per second, so a full fade between 0 and 1 lasts 2 seconds.
		float alphaPerSecond = ((!targetState) ? (-1f) : 1f) / 2f;
		// Loops while alpha is still short of the target. Fading out from 1 gives (1 - 0) * -0.5 =
		// -0.5, and the product turns non-negative once alpha reaches or passes 0; a canvas
		// already at the target runs no frame.
		while ((alpha - targetAlpha) * alphaPerSecond < 0f)
		{
			yield return null;
			// Unscaled time keeps the fade running even when the time scale is changed or zero.
			alpha += Time.unscaledDeltaTime * alphaPerSecond;
			visualCanvas.alpha = alpha;
			// Holds the panel expanded on every frame of the fade.
			expandManually();
		}
		// Snaps to the exact target, because the last step can overshoot it.
		visualCanvas.alpha = targetAlpha;
		expandManually();
	}

	private void onMissionStarted(GameObject go)
	{
		GARRETRAFriendSingleton<UISoundController>.instance<MissionOverlay>(this).play(UISoundEvent.onMissionStarted);
	}

	private void onAllMissionsCompleted(GameObject go)
	{
		StartCoroutine(fadeOutAndDieCo());
	}

	private IEnumerator fadeOutAndDieCo()
	{
		// After the final mission the panel lingers for 5 seconds, fades out and deactivates.
		yield return WaitForSecondsRT(5f);
		yield return StartCoroutine(fade(false));
		base.gameObject.SetActive(false);
	}

	private void onExpandedTitlePressed(byte value)
	{
		// Collapses directly and marks the toggle selected, so the icon and the panel agree.
		collapse();
		toggle.setSelected(true, false);
	}

	private void onIconClicked(bool collapse)
	{
		// The toggle's selected value arrives here as the collapse flag.
		this.collapse(collapse);
		if (_playToggleSounds)
		{
			GARRETRAFriendSingleton<UISoundController>.instance<MissionOverlay>(this).play(UISoundEvent.onButtonClicked);
		}
	}

	private void collapse(bool collapse = true)
	{
		if (!collapse)
		{
			// Content is refreshed only when expanding.
			updateOverlay();
		}
		expanded.SetActive(!collapse);
		// The icon is visible only while the panel is collapsed.
		_toggleIcon.enabled = collapse;
	}

	private void updateOverlay()
	{
		// Also runs the mission system's own update before reading its current mission, which may
		// be null.
		Mission mission = _missionSystem.updateCurrentMission();
		// Rebuilds when the mission changed or its goal count no longer matches the lines, for
		// example a mission with 3 goals but only 2 lines.
		if (_displayedMission != mission || (_displayedMission != null && _displayedMission.getGoals().Count != _goalLines.Count))
		{
			_displayedMission = mission;
			fillGoalEntries();
		}
		// With no mission, fillGoalEntries has already emptied the lines, and the texts keep their
		// previous values.
		if (_displayedMission == null)
		{
			return;
		}
		titleText.text = _displayedMission.getTitleLoca().localized;
		descriptionText.text = _displayedMission.getDescriptionLoca().localized;
		reward.text = _displayedMission.getRewardLoca().localized;
		if (_displayedMission.getGoals() == null)
		{
			return;
		}
		List<GARRETRALocaKey> list = ((_displayedMission.getState() == null) ? _emptyGoalsList : _displayedMission.getState().doneGoals);
		int goalLineIndex = 0;
		foreach (GARRETRALocaKey item in _displayedMission.getGoals())
		{
			// Goals beyond the built lines are skipped.
			if (goalLineIndex >= _goalLines.Count)
			{
				break;
			}
			UIMissionGoal uIMissionGoal = _goalLines[goalLineIndex++];
			if ((bool)uIMissionGoal.text)
			{
				uIMissionGoal.text.text = _displayedMission.localizeGoal(item);
			}
			if ((bool)uIMissionGoal.toggle)
			{
				// A goal is ticked when its key is in the mission state's done goals.
				uIMissionGoal.toggle.isOn = list.Contains(item);
			}
			uIMissionGoal.transform.SetParent(goalParent, false);
		}
	}

	private void fillGoalEntries()
	{
		foreach (UIMissionGoal goalLine in _goalLines)
		{
			// Old lines are released through the object pool controller; null entries are skipped.
			if (goalLine != null)
			{
				ObjectPoolController.Destroy(goalLine.gameObject);
			}
		}
		_goalLines.Clear();
		if (_displayedMission == null)
		{
			return;
		}
		for (int i = 0; i < _displayedMission.getGoals().Count; i++)
		{
			// Creates one pooled line per goal, parented under goalParent without keeping its
			// world position.
			GameObject gameObject = ObjectPoolController.Instantiate(goalPrefab.gameObject);
			gameObject.transform.SetParent(goalParent, false);
			_goalLines.Add(gameObject.GetComponent<UIMissionGoal>());
		}
	}
}
