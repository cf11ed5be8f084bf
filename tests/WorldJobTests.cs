using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyriTec;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The world of a drive from the start: driving the bus, on foot, passengers at the stops and the cashier. What
// physics and navigation would do (a moved bus, a contact, a passenger's walk) the host delivers.
[Collection("Host")]
public class WorldJobTests
{
	static Company company { get { return Object.FindObjectOfType<Company>(); } }

	/// <summary>A new company driving its first route with quick start; the test's body, then the folder is deleted.</summary>
	static void driving(string name, Action body, bool quickStart = true, int seed = 2)
	{
		string folder = Play.newData();
		try
		{
			// The game's dice (weather, events, passengers) are seeded, so a run repeats (these seeds bring no in-bus
			// troublemaker or door blocker, which the jobs here don't deal with).
			UnityEngine.Random.seed = seed;
			Play.start(folder, name);
			Play.answer("dlg_tutorial", "buttonNo");
			TabletMenuStateMachine tablet = TabletMenuStateMachine.inst;
			Play.until(() => Play.state<CompanyManagementController>() != null && tablet.getCurrentState() != null, "management");
			DriveDialogue dialogue = Drive.openDialogue();
			if (quickStart) Play.click(Scenes.field<UIToggle>(dialogue, "quickStartButton"));
			Play.click(Scenes.field<UIButton>(dialogue, "driveButton"));
			Play.until(() => Play.state<PlayerController>() != null && (!quickStart || Registry.player.getDrivenVehicle() != null), "driving");
			if (Play.dialogue("specialEvent_Holiday") != null) Play.answer("specialEvent_Holiday", "buttonOkYes");
			Play.wait(1);
			body();
			Assert.Equal("", Play.errors());
		}
		finally
		{
			Host.reset();
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void theBusIsDrivenByItsAxesAndButtons()
	{
		driving("Axes Busses", () =>
		{
			Bus bus = (Bus)Registry.player.getDrivenVehicle();
			EVP.VehicleController car = bus.getCarControl();
			// The stop brake (on after the quick start) holds the bus: the pedal gives no throttle.
			Host.setKey(KeyCode.W, true);
			Play.wait(0.2f);
			Assert.Equal(0f, car.throttleInput);
			Play.hold(KeyCode.P);
			Host.setKey(KeyCode.D, true);
			Play.wait(0.2f);
			Assert.Equal(1f, car.throttleInput);
			Assert.True(car.steerInput > 0f);
			Host.setKey(KeyCode.W, false);
			Host.setKey(KeyCode.D, false);
			// Standing, the pedal back selects reverse; the hand brake holds.
			Host.setKey(KeyCode.S, true);
			Host.setKey(KeyCode.Space, true);
			Play.wait(0.2f);
			Assert.Equal(-1, bus.getGearInput());
			Assert.Equal(1f, car.handbrakeInput);
			Host.setKey(KeyCode.S, false);
			Host.setKey(KeyCode.Space, false);
			// The other indicator only switches the first one off.
			Play.hold(KeyCode.Comma);
			Assert.Equal(-1, bus.getIndicatorState());
			Play.hold(KeyCode.Period);
			Assert.Equal(0, bus.getIndicatorState());
			// The camera mode toggles; in first person the driver looks into the left mirror.
			CustomSettings.Settings.CameraMode mode = CustomSettings.data.cameraMode;
			Play.hold(KeyCode.C);
			Assert.NotEqual(mode, CustomSettings.data.cameraMode);
			Assert.Equal(CustomSettings.Settings.CameraMode.FirstPerson, CustomSettings.data.cameraMode);
			Host.setKey(KeyCode.LeftBracket, true);
			Play.wait(1);
			Assert.True(Vector3.Dot(GARRETRACamera.main.transform.forward, -bus.transform.right) > 0.2f);
			Host.setKey(KeyCode.LeftBracket, false);
			// 100 m driven in ten seconds, as physics moves the bus.
			Host.move(bus.GetComponent<Rigidbody>(), bus.getPosition() + bus.getForwardDirection() * 100f, 10f);
			Play.wait(11);
			Assert.InRange(company.getTickData().distanceDriven, 98f, 102f);
		});
	}

	[Fact]
	public void theDriverGetsOnAndOffWalksDrinksCoffeeOnceAndOpensTheGate()
	{
		driving("Foot Busses", () =>
		{
			Bus bus = Registry.spawnedBusses[0];
			Driver player = Registry.player;
			// Standing in the bus at the garage, the player takes the seat.
			Assert.False(player.isDriving());
			Host.trigger(bus.GetComponentInChildren<FirstPersonCamVolume>().GetComponent<Collider>(), player.GetComponent<CharacterController>());
			Play.hold(KeyCode.X);
			Assert.Same(bus, player.getDrivenVehicle());
			// Without the parking brake the driver may not get off; with it he does.
			Play.hold(KeyCode.G);
			Play.hold(KeyCode.X);
			Assert.Same(bus, player.getDrivenVehicle());
			Play.hold(KeyCode.G);
			Play.hold(KeyCode.X);
			Assert.Null(player.getDrivenVehicle());
			Vector3 at = player.getPosition();
			Host.setKey(KeyCode.W, true);
			Play.wait(1);
			Host.setKey(KeyCode.W, false);
			Assert.InRange(Vector3.Distance(player.getPosition(), at), 2f, 3f);
			// A coffee at the machine: the driver walks to it and drinks; the cup is empty for the rest of the drive.
			Collider machine = Object.FindObjectOfType<DrinkCoffeeInteractor>().GetComponent<Collider>();
			Drive.clickAt(machine);
			Play.wait(5);
			Drive.clickAt(machine);
			Play.wait(5);
			Assert.Equal(1, company.getTickData().coffeesConsumed);
			Assert.Single(company.getTickData().repEvents, e => e.third == Company.TickData.Event.DrunkCoffee);
			// A few steps on, the garage's gate opens.
			Host.setKey(KeyCode.W, true);
			Play.wait(1);
			Host.setKey(KeyCode.W, false);
			AnimatedDoor gate = Object.FindObjectOfType<AnimatedDoor>();
			Assert.False(gate.isDoorOpen());
			Drive.clickAt(gate.GetComponentInChildren<DoorInteractor>().GetComponent<Collider>());
			Assert.True(gate.isDoorOpen());
		}, false);
	}

	/// <summary>The bus driven as physics moves it: to the given distance before the stop (0: into its bay), facing the
	/// stop's way, where it comes to rest.</summary>
	static void driveTo(SmartBusstop stop, float before = 0f)
	{
		Vector3 way = stop.busFinder.transform.forward;
		Host.move(Registry.player.getDrivenVehicle().GetComponent<Rigidbody>(), stop.getPosition() - way * before, 5f, way);
		Play.wait(6);
	}

	[Fact]
	public void passengersBoardAndLeaveAtTheStopsAskForTheRampRunLateAndRequestStops()
	{
		driving("Stop Busses", () =>
		{
			Bus bus = (Bus)Registry.player.getDrivenVehicle();
			SmartBus smart = bus.GetComponent<SmartBus>();
			Company.TickData tick = company.getTickData();
			BusRouteRuntime route = Registry.Session.activeRoute;
			SmartBusstop first = route.getStop(0).busstop, second = route.getStop(1).busstop;
			// Near the first stop its passengers wait; the developers' overlay puts a wheelchair user there and sends a late runner.
			driveTo(first, 40f);
			Play.until(() => first.getWaitingPassengerCount() > 0, "the first stop's passengers");
			Play.press(KeyCode.F8);
			Host.pressGUI("Spawn Wheelchair @ Next Stop");
			Host.step();
			Host.pressGUI("LateRunningPassenger");
			Host.step();
			Play.press(KeyCode.F8);
			int waiting = first.getWaitingPassengerCount();
			Assert.Single(first.getWaitingPassengers(), c => c is WheelChairNPC);
			// In the bay with the doors open they board, the wheelchair last, over the ramp; then the late runner comes.
			driveTo(first);
			Play.hold(KeyCode.Alpha4);
			Drive.serve(first, bus, () => first.getWaitingPassengerCount() == 0, "the passengers boarded");
			// It runs to a free point of the waiting area; each lies in its reach of the front door (7 m), so it joins and boards.
			Drive.serve(first, bus, () => Object.FindObjectsOfType<CharacterNPC>().Any(c => c.hasBehavior<PassengerLateRunningAI>()), "the late runner");
			CharacterNPC runner = Object.FindObjectsOfType<CharacterNPC>().Single(c => c.hasBehavior<PassengerLateRunningAI>());
			Host.arrive(runner.GetComponent<NavMeshAgent>());
			Play.wait(1);
			Drive.serve(first, bus, () => smart.getAllPassengers().Contains(runner) && Drive.allInside(bus), "the late runner boarded");
			Play.wait(3);
			Assert.Equal(waiting + 1, tick.passengersTransported);
			Assert.Equal(waiting + 1, smart.getPassengerCount());
			Assert.Equal(1, tick.busStopStops);
			Assert.Equal(2, tick.repEvents.Count(e => e.third == Company.TickData.Event.PassengerRequests && e.first > 0));
			Assert.Single(tick.repEvents, e => e.third == Company.TickData.Event.PerfectBusStop && e.first > 0);
			// Off again with the doors closed: a rider asks for the next stop.
			Play.hold(KeyCode.Alpha4);
			Play.hold(KeyCode.Alpha5);
			driveTo(second, 60f);
			Play.until(() => bus.isBusstopSignalOn(), "a stop request", 40 * 60);
			// Late at the next stop (the delay counts, the timing earns less) riders get off.
			Play.until(() => route.getScheduleTimeToStop(1) < -20f, "the schedule's time at the next stop", 120 * 60);
			var riders = smart.getAllPassengers().ToList();
			driveTo(second);
			Play.hold(KeyCode.Alpha4);
			Drive.serve(second, bus, () => riders.Any(r => !smart.getAllPassengers().Contains(r)), "riders got off");
			Assert.Equal(2, tick.busStopStops);
			Assert.True(tick.accumulatedScheduleDelays > 20f);
			Assert.True(tick.repEvents.Last(e => e.third == Company.TickData.Event.WrongBusstop).first < 12);
		}, seed: 4);
	}

	[Fact]
	public void aTicketBuyerIsSoldHisTicketAndChangeAtTheCashier()
	{
		driving("Cash Busses", () =>
		{
			Bus bus = (Bus)Registry.player.getDrivenVehicle();
			SmartBus smart = bus.GetComponent<SmartBus>();
			Company.TickData tick = company.getTickData();
			SmartBusstop first = Registry.Session.activeRoute.getStop(0).busstop;
			driveTo(first, 40f);
			Play.until(() => first.getWaitingPassengerCount() > 0, "the first stop's passengers");
			driveTo(first);
			Play.hold(KeyCode.Alpha4);
			// A passenger boarding at the front asks the cashier for tickets.
			Play.until(() =>
			{
				foreach (Character c in first.getWaitingPassengers().ToArray()) Host.arrive(c.GetComponent<NavMeshAgent>());
				Play.wait(0.5f);
				return smart.isCashierBusy();
			}, "a ticket buyer", 200);
			CashierBehavior cashier = smart.getCashier();
			Play.until(() => Scenes.field<int>(cashier, "_desiredTicketAmount") > 0, "a ticket request");
			float price = Config.data.getTicketPrice(Scenes.field<TicketType>(cashier, "_desiredTicketType"), Scenes.field<TicketPriceClass>(cashier, "_desiredTicketPriceClass"))
				* Scenes.field<int>(cashier, "_desiredTicketAmount");
			// A wrong ticket first (refused), then the right one, the change given back: the ticket's money, and a fifth less reputation.
			Drive.sell(bus, true);
			Assert.Contains(tick.moneyEvents, e => e.second == Company.TickData.Event.Ticket && Math.Abs(e.first - price) < 0.001f);
			Assert.Equal(5, tick.repEvents.Single(e => e.third == Company.TickData.Event.CashierHandling).first);
			Assert.False(Registry.player.inCashierMode());
		});
	}

	[Fact]
	public void theCashiersReputationFallsPerWrongTicketAndWithSlowServiceAndItsMoneyIsWhatStaysInTheTill()
	{
		driving("Till Busses", () =>
		{
			SmartBus smart = Registry.player.getDrivenVehicle().GetComponent<SmartBus>();
			CashierBehavior cashier = smart.getCashier();
			Company.TickData tick = company.getTickData();
			CharacterNPC buyer = (CharacterNPC)Object.FindObjectOfType<PassengerDirector>().spawnPassenger(smart.getCashierPos(), Vector3.left, true);
			float price = Config.data.getTicketPrice(TicketType.Day, TicketPriceClass.Student);
			// One sale as the passenger's AI drives the cashier: asked, printed (wrong ones first), paid, change given, taken.
			Action<int, float, float, float> sale = (wrong, seconds, paid, change) =>
			{
				cashier.setDesiredTicket(buyer, TicketType.Day, TicketPriceClass.Student, 2);
				for (int i = 0; i < wrong; i++) Assert.False(cashier.setPrintedTicket(TicketType.Week, TicketPriceClass.Student, 2, 1f));
				Assert.True(cashier.setPrintedTicket(TicketType.Day, TicketPriceClass.Student, 2, price));
				Play.wait(seconds);
				cashier.setMoneyGiven(paid);
				cashier.addReturnMoney(change);
				cashier.passengerTookMoney(buyer);
				Play.wait(0.1f);
			};
			sale(0, 1f, 10f, 10f - 2 * price);
			sale(2, 1f, 10f, 10f - 2 * price);
			sale(5, 1f, 10f, 10f - 2 * price);
			sale(0, 18f, 10f, 10f - 2 * price);
			sale(0, 1f, 10f, 3f);
			sale(0, 1f, 10f, 12f);
			Assert.Equal(new[] { 6, 4, 1, 3, 6, 6 }, tick.repEvents.Where(e => e.third == Company.TickData.Event.CashierHandling).Select(e => e.first));
			Assert.Equal(new[] { 2 * price, 2 * price, 2 * price, 2 * price, 7f, -2f }, tick.moneyEvents.Where(e => e.second == Company.TickData.Event.Ticket).Select(e => e.first));
			Assert.Equal(2f, tick.moneyLoss);
		});
	}
}
