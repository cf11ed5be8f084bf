using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyriTec;
using Example;
using UnityEngine;
using Xunit;
using Host = UnityEngine.Host;
using Object = UnityEngine.Object;
using Event = Company.TickData.Event;

// The world of a drive: the driving evaluation, in-bus events, traffic and passengers, the fun missions. Physics is
// not simulated: the host moves the bus and delivers its contacts as the engine would.
[Collection("Host")]
public class EventJobTests
{
	static Company company { get { return Object.FindObjectOfType<Company>(); } }
	static Company.TickData tick { get { return company.getTickData(); } }

	/// <summary>A new company driving its first route (quick start), the tutorial declined and a holiday's notice confirmed;
	/// the test's body with the driven bus, then the folder is deleted.</summary>
	static void driving(string name, Action<Bus> body, Action inManagement = null)
	{
		string folder = Play.newData();
		try
		{
			// The game's dice the same on every run, whatever ran before.
			UnityEngine.Random.seed = 5;
			Play.start(folder, name);
			Play.answer("dlg_tutorial", "buttonNo");
			Play.until(() => Play.state<CompanyManagementController>() != null && TabletMenuStateMachine.inst.getCurrentState() != null, "management");
			inManagement?.Invoke();
			Drive.route();
			body((Bus)Registry.player.getDrivenVehicle());
			Assert.Equal("", Play.errors());
		}
		finally
		{
			Host.reset();
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}

	/// <summary>The bus put on the first street at x (its right lane, heading along it), moved at speed (m/s) for the seconds.</summary>
	static void drive(Bus bus, float x, float speed, float seconds)
	{
		Host.moveBody(bus.GetComponent<Rigidbody>(), new Vector3(x, 0f, -2.5f), new Vector3(speed, 0f, 0f), seconds);
	}

	/// <summary>The bus driven up to the stop's bay and halted there for a second and a half.</summary>
	static void halt(Bus bus, int stopID)
	{
		Transform bay = SmartBusstop.getAllBusstops().First(s => s.getBusstopID().getID() == stopID).busFinder.transform;
		Host.moveBody(bus.GetComponent<Rigidbody>(), bay.position - bay.forward * 4f, bay.forward * 4f, 1f);
		Host.moveBody(bus.GetComponent<Rigidbody>(), bay.position, Vector3.zero, 1.5f);
	}

	/// <summary>The bus halted at the route's first stop, its doors open until its riders boarded, then closed; the bus driven on
	/// along the first street.</summary>
	static void board(Bus bus)
	{
		SmartBusstop first = Registry.Session.activeRoute.getStop(0).busstop;
		halt(bus, first.getBusstopID().getID());
		Play.until(() => first.getWaitingPassengerCount() > 0, "the first stop's passengers");
		Play.hold(KeyCode.Alpha4);
		Drive.serve(first, bus, () => first.getWaitingPassengerCount() == 0 && !bus.GetComponent<SmartBus>().isCashierBusy() && Drive.allInside(bus), "the passengers boarded");
		Play.wait(2f);
		Play.hold(KeyCode.Alpha4);
		Play.wait(2f);
		drive(bus, 120f, 8f, 2f);
	}

	static string[] notices(NotificationType type) { return NotificationSystem.inst.getAllNotifications(type).Select(n => n.text).ToArray(); }

	static string[] events() { return tick.repEvents.Select(e => e.first + "/" + e.second + " " + e.third).Concat(tick.moneyEvents.Select(e => e.first + " " + e.second)).ToArray(); }

	[Fact]
	public void theDrivingIsEvaluated()
	{
		driving("Evaluated Busses", bus =>
		{
			Play.hold(KeyCode.P);
			// A speed camera flashes once in 20 s, counted from the game's start too.
			Play.until(() => Time.time > 20f, "20 s of play");
			// Past the speed camera at 40 km/h nothing happens; at 72 km/h it flashes: a 20 fine.
			drive(bus, 40f, 0f, 1.2f);
			drive(bus, 40f, 11f, 0.5f);
			Assert.Equal(0, tick.speedingTickets);
			drive(bus, 40f, 0f, 1.2f);
			drive(bus, 40f, 20f, 0.5f);
			Assert.Equal(1, tick.speedingTickets);
			Assert.Contains(notices(NotificationType.Sidebar), t => t.StartsWith("sidebar_speedingTicket -20"));
			// Over the red light at the second corner: an 80 fine and 15 reputation lost.
			Intersection lights = Intersection.getAttachedIntersection(bus.getOnStreet(), 1f);
			drive(bus, 268f, 0f, 1.2f);
			Play.until(() => lights.hasRed(lights.connectedStreets[1], 4f), "red light");
			drive(bus, 268f, 10f, 3f);
			Assert.Equal(1, tick.jumpedRedLights);
			Assert.Contains(notices(NotificationType.Sidebar), t => t.StartsWith("sidebar_overRedLightFine -80"));
			// Into the speed camera's pole at 5 m/s (18 km/h): an accident of 4500 and 18 reputation.
			Host.moveBody(bus.GetComponent<Rigidbody>(), new Vector3(52f, 0f, -8f), Vector3.zero, 0.1f);
			Host.contact(bus.GetComponentsInChildren<BoxCollider>().First(c => c.name == "geo"), Object.FindObjectOfType<SpeedCamera>().GetComponent<Collider>(), new Vector3(5f, 0f, 0f));
			Assert.Equal(1, tick.accidentsCount);
			Assert.Equal(4500f, tick.accidentsCost);
			Assert.Contains("sidebar_accident", notices(NotificationType.Sidebar));
			// The doors opened at a stop off the route: 50 reputation lost.
			halt(bus, 4);
			Play.hold(KeyCode.Alpha1);
			Play.wait(1f);
			Assert.Contains("message_wrongBusstop", notices(NotificationType.Sidebar));
			Play.hold(KeyCode.Alpha1);
			// The route's stops reached in turn: the route is completed.
			foreach (int id in company.getCompanyData().busRoutes[0].route) halt(bus, id);
			Play.wait(1.5f);
			Assert.True(Registry.Session.routeCompleted);
			Assert.Contains("message_routeCompleted", notices(NotificationType.Message));
			// Full brakes at 36 km/h with a passenger aboard: 3 reputation lost.
			bus.GetComponent<SmartBus>().addPassenger(Object.FindObjectOfType<PassengerDirector>().spawnPassenger(bus.getPosition(), Vector3.right), 0);
			Host.setKey(KeyCode.Space, true);
			drive(bus, 120f, 10f, 0.5f);
			Host.setKey(KeyCode.Space, false);
			Assert.Contains("ui_tickevent_HarshBreaking!", notices(NotificationType.Sidebar));
			// (Halted without opening the doors, the first stop may count as skipped if people came to wait there meanwhile.)
			foreach (string e in new[] { "0/15 OverRedLight", "0/18 Accident", "0/50 WrongBusstop", "0/3 HarshBreaking", "-20 SpeedingTicket", "-80 OverRedLight", "-4500 Accident" })
				Assert.Contains(e, events());
		});
	}

	[Fact]
	public void theEvaluationsRules()
	{
		driving("Rules Busses", bus =>
		{
			Play.hold(KeyCode.P);
			Rigidbody rb = bus.GetComponent<Rigidbody>();
			Collider pole = Object.FindObjectOfType<SpeedCamera>().GetComponent<Collider>();
			// Accidents: a touch below 2 km/h and a trigger's contact are none; at 54 km/h one past 35 km/h: a fixed 8750 and all
			// 30 reputation; another while its notice shows is not charged.
			Host.moveBody(rb, new Vector3(52f, 0f, -8f), Vector3.zero, 0.1f);
			Host.contact(body(bus), pole, new Vector3(0.3f, 0f, 0f));
			Host.contact(body(bus), SmartBusstop.getAllBusstops()[0].busFinder.GetComponent<Collider>(), new Vector3(5f, 0f, 0f));
			Assert.Equal(0, tick.accidentsCount);
			Host.contact(body(bus), pole, new Vector3(15f, 0f, 0f));
			Host.contact(body(bus), pole, new Vector3(15f, 0f, 0f));
			Assert.Equal(1, tick.accidentsCount);
			// The first stop, people waiting there, passed without halting: 25 reputation.
			drive(bus, 30f, 0f, 8f);
			drive(bus, 30f, 10f, 10f);
			// Over the corner's light on green: nothing.
			Intersection lights = Intersection.getAttachedIntersection(bus.getOnStreet(), 1f);
			drive(bus, 268f, 0f, 1.2f);
			Play.until(() => lights.hasGreen(lights.connectedStreets[1]) && lights.GetComponent<IntersectionSemaphores>().getTimeUntilNextGreenChange() > 7f, "green light");
			drive(bus, 268f, 10f, 3f);
			Assert.Equal(new[] { "0/30 Accident", "0/25 SkippedBusstop", "-8750 Accident" }, events());
		});
	}

	[Fact]
	public void aJammedDoorIsUnjammedThroughItsLever()
	{
		driving("Jammed Busses", bus =>
		{
			// The developers' overlay schedules a door jam: the middle doors jam as they close.
			Play.press(KeyCode.F8);
			Host.pressGUI("DoorJam");
			Play.wait(0.2f);
			Play.hold(KeyCode.Alpha2);
			Play.wait(2f);
			Play.hold(KeyCode.Alpha2);
			Play.wait(2f);
			Assert.True(bus.areDoorsJammed(Bus.DoorType.Mid));
			Assert.Contains("message_doorJammed", notices(NotificationType.Message));
			// Out of the bus and back along it to the middle door: it does not give while its emergency lever is off; the lever
			// on, it does; the lever back off.
			Play.hold(KeyCode.X);
			Play.wait(2f);
			Host.setKey(KeyCode.S, true);
			Play.wait(9f);
			Host.setKey(KeyCode.S, false);
			Collider lever = bus.GetComponentsInChildren<BusDoorJamUnlocker>().Single(l => l.getAffectedDoors() == Bus.DoorType.Mid).GetComponent<Collider>();
			Collider door = bus.GetComponentsInChildren<BusDoorJammedInteractor>().Single(i => i.affectedDoors == Bus.DoorType.Mid).GetComponent<Collider>();
			Drive.clickAt(door);
			Assert.True(bus.areAnyDoorsJammed());
			Drive.clickAt(lever);
			Drive.clickAt(door);
			Drive.clickAt(lever);
			Assert.False(bus.areAnyDoorsJammed() || bus.isAnyDoorEmergencyLeverOn());
			Assert.Equal(new[] { "40/40 UnjammedDoor" }, events());
			Assert.DoesNotContain("message_doorJammed", notices(NotificationType.Message));
		});
	}

	[Fact]
	public void theDirectorsFillTheStreetsAndStopsWhileDrivingAndTheSpecialEventsActAndAreUndone()
	{
		AIDirector director = null;
		driving("Traffic Busses", bus =>
		{
			TrafficDirector traffic = director.getTrafficDirector();
			SmartBusstop first = SmartBusstop.getAllBusstops().First(s => s.getBusstopID().getID() == company.getCompanyData().busRoutes[0].route[0]);
			// The holiday applies: three times the passengers waiting. Cars on the streets near the bus; nobody waits at the
			// first stop until the bus comes within 75 m of it, then its minimum does (by the director's next round, 6.5 s at most).
			Assert.IsType<SpecialEventHoliday>(director.getActiveSpecialEvent());
			Play.wait(5f);
			Assert.InRange(traffic.getVehicleCount(), traffic.initialSpawnCount, traffic.maxTotalVehicleCount);
			// The cars drive (the game's own motor, their wheels on the ground), each spawned on a free spot: over 3 s most of them
			// move on along the street they are on by more than a car's length.
			Dictionary<VehicleNPC, (Street, float)> cars = Object.FindObjectsOfType<VehicleNPC>().ToDictionary(v => v, v => (v.getOnStreet(), v.getOnStreetDistance()));
			Assert.DoesNotContain(cars.Keys, a => cars.Keys.Any(b => b != a && Vector3.Distance(a.getPosition(), b.getPosition()) < 2f));
			Play.wait(3f);
			Assert.True(cars.Count(c => c.Key && c.Key.getOnStreet() == c.Value.Item1 && Mathf.Abs(c.Key.getOnStreetDistance() - c.Value.Item2) > 5f) * 2 > cars.Count);
			Assert.Equal(0, first.getWaitingPassengerCount());
			Host.moveBody(bus.GetComponent<Rigidbody>(), new Vector3(30f, 0f, -2.5f), Vector3.zero, 8f);
			Assert.True(first.getMinPassengers() >= 11);
			Assert.Equal(first.getMinPassengers(), first.getWaitingPassengerCount());
			// A car reaching the corner with the traffic light on red halts before its stop line and waits there until green, then drives on.
			Intersection lights = Object.FindObjectsOfType<Intersection>().Single(i => i.name == "Intersection1");
			VehicleIntersectionAI crossing = Scenes.field<VehicleIntersectionAI>(lights, "_vehIntersectionAI");
			VehicleIntersectionAI.VehicleInfo held = null;
			Play.until(() => (held = crossing.getVehicleInfos().FirstOrDefault(i =>
				!lights.hasGreen(i.fromStreet) && i.currDistance > 0f && i.currDistance < i.interStartLength && i.vehicle.getForwardSpeed() < 0.1f)) != null, "a car held on red", 4000);
			Play.until(() => lights.hasGreen(held.fromStreet), "green", 2500);
			Assert.InRange(held.currDistance, 0f, held.interStartLength);
			Play.wait(4f);
			Assert.True(held.currDistance > held.interStartLength);
			// Back in management the directors are off: the cars and the passengers are gone.
			Play.press(KeyCode.F2);
			Play.until(() => Play.state<CompanyManagementController>() != null, "management");
			Play.wait(1f);
			Assert.False(traffic.enabled || director.getPassengerDirector().enabled);
			Assert.Equal(0, traffic.getVehicleCount());
			Assert.Empty(Object.FindObjectsOfType<CharacterNPC>());
			// The other special events, each forced through the overlay, act on their drive and are undone in management.
			Func<SmartTrafficJam[]> jams = () => Object.FindObjectsOfType<SmartTrafficJam>();
			Func<SmartBusstop[]> closed = () => SmartBusstop.getAllBusstops().Where(st => !st.enabled).ToArray();
			List<int> route = company.getCompanyData().busRoutes[0].route;
			foreach (string name in new[] { "HeavyTraffic", "Reroute", "Constructions" })
			{
				// The developers' overlay forces the event on the next drive: its dialogue shows as the drive starts.
				Play.press(KeyCode.F8);
				Host.pressGUI(name);
				Play.wait(0.2f);
				Play.press(KeyCode.F8);
				Drive.route();
				Play.answer("specialEvent_" + name.TrimEnd('s'), "buttonOkYes");
				Assert.Equal("SpecialEvent" + name, director.getActiveSpecialEvent().GetType().Name);
				List<int> driven = Registry.Session.activeRoute.getRawRoute();
				if (name == "HeavyTraffic")
				{
					// Jams at the crossings, more cars.
					Assert.NotEmpty(jams());
					Assert.Equal(60, director.getTrafficDirector().maxTotalVehicleCount);
				}
				else if (name == "Reroute")
				{
					// One stop of three swapped for the nearest other one, the swapped one closed (on both sides of its street).
					Assert.Single(driven.Except(route));
					Assert.Equal(route.Except(driven), closed().Select(st => st.getBusstopID().getID()).Distinct());
				}
				else
				{
					// A construction site on the way, on a street without a stop.
					SmartTrafficJam site = jams().Single();
					Assert.True(site.isConstructionSite);
					Assert.DoesNotContain(SmartBusstop.getAllBusstops(), st => st.getOnStreet() == site.onStreet);
				}
				// Back in management all is undone.
				Drive.finish();
				Assert.Empty(jams());
				Assert.Empty(closed());
				Assert.Null(director.getActiveSpecialEvent());
			}
		}, () =>
		{
			// The developers' overlay schedules a holiday for the next drive.
			director = Object.FindObjectOfType<AIDirector>();
			Play.press(KeyCode.F8);
			Host.pressGUI("Holiday");
			Play.wait(0.2f);
			Play.press(KeyCode.F8);
		});
	}

	[Fact]
	public void aRidersACRequestIsAnsweredAtTheACButtonsAndTheWipersRun()
	{
		driving("AC Busses", bus =>
		{
			board(bus);
			// The developers' overlay schedules an AC request: a rider asks for a warmer or a cooler bus.
			Play.press(KeyCode.F8);
			Host.pressGUI("ACChangeRequest");
			Play.wait(2f);
			Play.press(KeyCode.F8);
			string[] asked = notices(NotificationType.Message).Where(t => t.StartsWith("message_ACRequest_")).ToArray();
			Assert.Single(asked);
			// In the first person view, the driver presses the asked way's button: the level moves by one, the request is
			// granted and its notice gone.
			bool warmer = asked[0] == "message_ACRequest_Raise";
			Play.hold(KeyCode.C);
			Play.wait(1f);
			Drive.clickAt(bus.GetComponentsInChildren<AirConditionInteractor>().Single(b => b.incrementsLevel == warmer).GetComponent<Collider>());
			Play.wait(1f);
			Assert.Equal(warmer ? 1 : -1, bus.getAirConditioningLevel());
			Assert.Contains(tick.repEvents, e => e.third == Event.PassengerRequests && e.first > 0);
			Assert.DoesNotContain(notices(NotificationType.Message), t => t.StartsWith("message_ACRequest_"));
			// The wipers' lever steps the wipers on, faster, off.
			WiperInteractor wipers = bus.GetComponentInChildren<WiperInteractor>();
			foreach (int state in new[] { 1, 2, 0 })
			{
				Drive.clickAt(wipers.GetComponent<Collider>());
				Assert.Equal(state, bus.getWindscreenWiperState());
			}
			// A request left unanswered fails after its time, and no other follows on this drive.
			Play.press(KeyCode.F8);
			Host.pressGUI("ACChangeRequest");
			Play.wait(2f);
			Play.press(KeyCode.F8);
			Assert.Contains(notices(NotificationType.Message), t => t.StartsWith("message_ACRequest_"));
			Play.until(() => !notices(NotificationType.Message).Any(t => t.StartsWith("message_ACRequest_")), "the request ignored");
			Play.wait(6f);
			Assert.DoesNotContain(notices(NotificationType.Message), t => t.StartsWith("message_ACRequest_"));
		});
	}

	[Fact]
	public void aDoorBlockerAndATroublemakerAreDealtWithThroughTheMirror()
	{
		driving("Trouble Busses", bus =>
		{
			// The developers' overlay schedules a door blocker and a troublemaker among the riders who board next.
			Play.press(KeyCode.F8);
			Host.pressGUI("TroubleMaker");
			Host.step();
			Host.pressGUI("PassengerBlocksDoor");
			Host.step();
			Play.press(KeyCode.F8);
			board(bus);
			// The last rider in at the middle door blocks it: it stays open. The driver looks into the mirror and clicks him;
			// the door closes.
			Assert.True(bus.areAnyDoorsBlocked());
			Assert.True(bus.areDoorsOpen(Bus.DoorType.Mid));
			CharacterNPC blocker = Object.FindObjectsOfType<CharacterNPC>().Single(c => c.hasBehavior<PassengerDoorBlockAI>());
			Play.hold(KeyCode.V);
			Play.wait(1f);
			Drive.clickAt(blocker.GetComponentInChildren<PassengerInteractor>().GetComponent<Collider>());
			Play.wait(1f);
			Assert.False(bus.areAnyDoorsBlocked());
			Play.hold(KeyCode.V);
			Play.hold(KeyCode.Alpha2);
			Play.wait(3f);
			Assert.False(bus.areDoorsOpen(Bus.DoorType.Mid));
			// Driving on, a rider standing near the front starts making trouble; clicked in the mirror, he calms down.
			drive(bus, 150f, 8f, 2f);
			CharacterNPC troublemaker = null;
			Play.until(() => (troublemaker = Object.FindObjectsOfType<CharacterNPC>().SingleOrDefault(c => c.hasBehavior<PassengerTroubleMakerAI>())) != null, "the troublemaker", 60 * 60);
			Func<int> requests = () => tick.repEvents.Count(e => e.third == Event.PassengerRequests && e.first > 0);
			int answered = requests();
			Play.hold(KeyCode.V);
			Play.wait(1f);
			Drive.clickAt(troublemaker.GetComponentInChildren<PassengerInteractor>().GetComponent<Collider>());
			Play.wait(1f);
			Assert.Equal(answered + 1, requests());
			Assert.False(troublemaker.hasBehavior<PassengerTroubleMakerAI>());
			Play.hold(KeyCode.V);
		});
	}

	static Collider body(Bus bus) { return bus.GetComponentsInChildren<BoxCollider>().First(c => c.name == "geo"); }

	[Fact]
	public void aFunMissionOfferedAtTheGarageIsCompletedAndRewarded()
	{
		Steamworks.SteamTestControl.reset();
		driving("Fun Busses", bus =>
		{
			// The mission picked for this drive (a bus race or a parcours) is offered at the garage.
			FunMissionController mission = Play.state<PlayerController>().getSelectedFunMission();
			bool race = mission is BusRaceController;
			string title = race ? "dlg_busRace_startDlg_title" : "dlg_parcourDrive_startDlg_title";
			long money = company.getCompanyData().money;
			// Out of the bus, the driver meets the one who offers it (the bus touching him offers nothing); Yes starts it.
			Play.hold(KeyCode.X);
			Play.wait(1f);
			Collider offerer = mission.getTriggerNPC().GetComponent<Collider>();
			Host.trigger(offerer, body(bus));
			Play.wait(0.5f);
			Assert.Null(Play.dialogue(title));
			Host.trigger(offerer, Registry.player.GetComponent<Collider>());
			Play.answer(title, "buttonOkYes");
			Play.until(() => mission.isStarted() && Registry.player.isDriving(), "the mission started");
			// The goal reached after 3 s: the time posted, the finished message heard (its achievement stored), the reward paid.
			Play.wait(3f);
			Host.trigger(mission.GetComponentInChildren<BusRaceGoal>().GetComponent<Collider>(), body(bus));
			Play.until(() => Steamworks.SteamTestControl.isStored(race ? "busRace" : "busParcour"), "the finished mission's achievement");
			Assert.Equal(money + 20000, company.getCompanyData().money);
			Assert.InRange(Drive.myScore(race ? "BusRace" : "ParcourDrive"), 3000, 4000);
		}, () => Object.FindObjectOfType<PlayerController>().funMissionProbability = 1f);
	}
}
