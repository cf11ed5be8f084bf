using System;
using System.Collections.Generic;
using System.Linq;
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

	/// <summary>Holds the right mouse button (the cursor freed), points it at the collider and clicks the left one.</summary>
	public static void clickAt(Collider target)
	{
		Host.setMouseButton(1, true);
		Play.wait(0.1f);
		Host.mousePosition = GARRETRACamera.main.WorldToScreenPoint(target.bounds.center);
		Play.wait(0.1f);
		Host.setMouseButton(0, true);
		Play.wait(0.1f);
		Host.setMouseButton(0, false);
		Host.setMouseButton(1, false);
		Play.wait(0.1f);
	}

	/// <summary>The driver sells what the passenger at the cashier asks for (shown in the message): takes the cashier's seat
	/// (its key), presses a wrong ticket first if told to, then the asked ticket as often as asked, prints, and gives the
	/// change back coin by coin, clicking the tray's coins with the cursor; then back to the wheel.</summary>
	public static void sell(Bus bus, bool wrongFirst = false)
	{
		CashierBehavior cashier = bus.GetComponentInChildren<CashierBehavior>();
		Play.until(() => Scenes.field<int>(cashier, "_desiredTicketAmount") > 0, "a ticket request");
		Play.hold(KeyCode.T);
		Play.wait(0.5f);
		TicketType type = Scenes.field<TicketType>(cashier, "_desiredTicketType");
		TicketPriceClass fare = Scenes.field<TicketPriceClass>(cashier, "_desiredTicketPriceClass");
		var buttons = Scenes.field<List<UITicketButton>>(bus.GetComponentInChildren<UICashier>(), "ticketButtons");
		UIButton print = Scenes.field<UIButton>(bus.GetComponentInChildren<UICashier>(), "printButton");
		if (wrongFirst)
		{
			Play.click(buttons.First(b => b.getTicketType() != type));
			Play.click(print);
		}
		for (int i = Scenes.field<int>(cashier, "_desiredTicketAmount"); i > 0; i--) Play.click(buttons.Single(b => b.getTicketType() == type && b.getPriceClass() == fare));
		Play.click(print);
		Play.until(() => cashier.allowedToReturnMoney(), "the passenger's money");
		float change = Scenes.field<float>(cashier, "_moneyReceived") - cashier.getTicketPrice();
		foreach (CashierCoinButtonInteractor coin in bus.GetComponentsInChildren<CashierCoinButtonInteractor>().OrderByDescending(c => c.coinValue))
			while (change >= coin.coinValue - 0.001f)
			{
				clickAt(coin.GetComponent<Collider>());
				change -= coin.coinValue;
			}
		Play.until(() => bus.GetComponent<SmartBus>().getCashierPassenger() == null, "the passenger served");
		Play.hold(KeyCode.T);
	}

	/// <summary>Every rider who boarded is inside the bus (none still walking up to its doors).</summary>
	public static bool allInside(Bus bus)
	{
		return bus.GetComponentsInChildren<CharacterNPC>().Count(c => c.hasBehavior<BusPassengerAI>()) == bus.GetComponent<SmartBus>().getPassengerCount();
	}

	/// <summary>The bus serves the stop until the condition holds: its waiting passengers walk to the doors (as the navigation
	/// walks them), the ramp goes out when a wheelchair user asks for it and a ticket buyer at the cashier is served.</summary>
	public static void serve(SmartBusstop stop, Bus bus, Func<bool> until, string what)
	{
		Play.until(() =>
		{
			foreach (Character c in stop.getWaitingPassengers().ToArray()) Host.arrive(c.GetComponent<NavMeshAgent>());
			if (bus.isRampRequestedByPassenger() && !bus.getRampShouldExtend()) Play.hold(KeyCode.Alpha5);
			if (bus.GetComponent<SmartBus>().isCashierBusy()) sell(bus);
			Play.wait(0.5f);
			return until();
		}, what, 120);
	}
}
