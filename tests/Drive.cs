using CyriTec;
using Example;
using UnityEngine;
using Object = UnityEngine.Object;

// A drive as the player makes one, shared by the job tests that need one: the route page's first route, the drive dialogue's
// Drive, and the end through the developer shortcut F2 (the route counted as completed, the drive ended), after which
// management's entry runs its company tick (CompanyManagementController.executeCompanyTick).
public static class Drive
{
	/// <summary>On the route page: the first route picked, Drive pressed; the drive dialogue.</summary>
	public static DriveDialogue openDialogue()
	{
		Play.click(TabletMenuStateMachine.inst.routeButton);
		Play.until(() => Object.FindObjectsOfType<RouteListElement>().Length == 1, "the first route");
		Play.click(Object.FindObjectOfType<RouteListElement>());
		Play.click(Object.FindObjectOfType<TabletMenuRouteState>().driveRouteButton);
		return dialogue();
	}

	/// <summary>The open drive dialogue.</summary>
	public static DriveDialogue dialogue()
	{
		DriveDialogue dialogue = null;
		Play.until(() => (dialogue = Object.FindObjectOfType<DriveDialogue>()) != null, "the drive dialogue");
		return dialogue;
	}

	/// <summary>In the drive dialogue: quick start ticked, Drive pressed, until the player drives the bus; a holiday's notice is confirmed.</summary>
	public static void start(DriveDialogue dialogue)
	{
		if (!Registry.Session.quickStart) Play.click(Scenes.field<UIToggle>(dialogue, "quickStartButton"));
		Play.click(Scenes.field<UIButton>(dialogue, "driveButton"));
		Play.until(() => Play.state<PlayerController>() != null && Registry.player.getDrivenVehicle() != null, "driving");
		if (Play.dialogue("specialEvent_Holiday") != null) Play.answer("specialEvent_Holiday", "buttonOkYes");
	}

	/// <summary>From management: the first route driven, quick start ticked.</summary>
	public static void route() { start(openDialogue()); }

	/// <summary>While driving: F2 completes the route (one point of ten of reputation) and ends the drive; until management has ticked it.</summary>
	public static void finish()
	{
		Play.press(KeyCode.F2);
		Play.until(() => Play.state<CompanyManagementController>() != null && !Registry.Session.routeCompleted, "the drive ticked");
	}

	/// <summary>The local player's score on a Steam leaderboard, as the game reads it (0 when none was posted).</summary>
	public static int myScore(string board)
	{
		int? score = null;
		System.Action<int, int> read = (rank, value) => score = value;
		SteamManager.inst.registerScoreDownloadedCallback(read);
		SteamManager.inst.getMyScore(board);
		Play.until(() => score != null, "the score on " + board, 20000);
		SteamManager.inst.unregisterScoreDownloadedCallback(read);
		return score.Value;
	}
}
