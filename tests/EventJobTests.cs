using System;
using System.IO;
using System.Linq;
using CyriTec;
using Example;
using UnityEngine;
using Xunit;
using Host = UnityEngine.Host;
using Object = UnityEngine.Object;
using Event = Company.TickData.Event;

// The world of a drive (issue 14): the driving evaluation, in-bus events, traffic and passengers, the fun missions. Physics is
// not simulated: the host moves the bus and delivers its contacts as the engine would.
[Collection("Host")]
public class EventJobTests
{
	static Company company { get { return Object.FindObjectOfType<Company>(); } }
	static Company.TickData tick { get { return company.getTickData(); } }

	/// <summary>A new company driving its first route (quick start), the tutorial declined and a holiday's notice confirmed;
	/// the test's body with the driven bus, then the folder is deleted.</summary>
	static void driving(string name, Action<Bus> body)
	{
		string folder = Play.newData();
		try
		{
			Play.start(folder, name);
			Play.answer("dlg_tutorial", "buttonNo");
			Play.until(() => Play.state<CompanyManagementController>() != null && TabletMenuStateMachine.inst.getCurrentState() != null, "management");
			Play.click(TabletMenuStateMachine.inst.routeButton);
			Play.until(() => Object.FindObjectsOfType<RouteListElement>().Length == 1, "the first route");
			Play.click(Object.FindObjectOfType<RouteListElement>());
			Play.click(Object.FindObjectOfType<TabletMenuRouteState>().driveRouteButton);
			DriveDialogue dialogue = null;
			Play.until(() => (dialogue = Object.FindObjectOfType<DriveDialogue>()) != null, "the drive dialogue");
			Play.click((Component)Scenes.field<UIToggle>(dialogue, "quickStartButton"));
			Play.click(Scenes.field<UIButton>(dialogue, "driveButton"));
			Play.until(() => Play.state<PlayerController>() != null && Registry.player.getDrivenVehicle() != null, "driving");
			if (Play.dialogue("specialEvent_Holiday") != null) Play.answer("specialEvent_Holiday", "buttonOkYes");
			body((Bus)Registry.player.getDrivenVehicle());
			Console.WriteLine(string.Join("\n", Play.log.FindAll(l => l.StartsWith("Exception")).ConvertAll(l => l.Substring(0, Math.Min(900, l.Length)))));
			Assert.Equal("", Play.errors());
		}
		finally
		{
			Host.reset();
			typeof(BUSLocaKeys).TypeInitializer.Invoke(null, null);
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}

	/// <summary>The bus put on the first street at x (its right lane, heading along it), moved at speed (m/s) for the seconds.</summary>
	static void drive(Bus bus, float x, float speed, float seconds)
	{
		Host.moveBody(bus.GetComponent<Rigidbody>(), new Vector3(x, 0f, -2.5f), new Vector3(speed, 0f, 0f), seconds);
	}

	static string[] sidebar() { return NotificationSystem.inst.getAllNotifications(NotificationType.Sidebar).Select(n => n.text).ToArray(); }

	[Fact]
	public void theDrivingIsEvaluated()
	{
		driving("Evaluated Busses", bus =>
		{
			Application.logMessageReceived += (m, t, ty) => { if (ty == LogType.Exception) Console.WriteLine("TRACE " + m + "\n" + t); };
			Play.hold(KeyCode.P);
			// A speed camera flashes once in 20 s, counted from the game's start too.
			Play.until(() => Time.time > 20f, "20 s of play");
			// Past the speed camera at 40 km/h nothing happens; at 72 km/h it flashes: a 20 fine.
			drive(bus, 40f, 0f, 1.2f);
			Console.WriteLine("DBG0 " + bus.getOnStreetDistance());
			drive(bus, 40f, 11f, 0.5f);
			Assert.Equal(0, tick.speedingTickets);
			drive(bus, 40f, 0f, 1.2f);
			drive(bus, 40f, 20f, 0.5f);
			SpeedCamera cam = Object.FindObjectOfType<SpeedCamera>();
			Console.WriteLine("DBG bus " + bus.getPosition() + " street " + bus.getOnStreet() + " d " + bus.getOnStreetDistance() + " ff " + bus.getOnStreetForwardFactor() + " v " + bus.getForwardSpeed() + " cam " + cam.getOnStreet() + " " + cam.getOnStreetDistance() + " " + cam.getOnStreetForwardFactor() + " driving " + Registry.player.isDriving() + " t " + Time.time);
			Console.WriteLine(string.Join("\n", Play.log.FindAll(l => l.StartsWith("Exception")).ConvertAll(l => l.Substring(0, Math.Min(1900, l.Length))).Take(2)));
			Assert.Equal(1, tick.speedingTickets);
			Assert.Contains(tick.moneyEvents, e => e.first == -20 && e.second == Event.SpeedingTicket);
			Console.WriteLine(string.Join("|", sidebar()));
			// Over the red light at the second corner: an 80 fine and 15 reputation lost.
			Intersection lights = Intersection.getAttachedIntersection(bus.getOnStreet(), 1f);
			drive(bus, 268f, 0f, 1.2f);
			Play.until(() => lights.hasRed(lights.connectedStreets[1], 4f), "red light");
			drive(bus, 268f, 10f, 3f);
			Console.WriteLine("DBG2 " + bus.getPosition() + " " + bus.getOnStreet() + " " + bus.getOnStreetForwardFactor() + " " + lights + " " + Object.FindObjectOfType<PlayerObserver>().getPlayerIntersection());
			Console.WriteLine(string.Join("\n", Play.log.FindAll(l => l.StartsWith("Exception")).ConvertAll(l => l.Substring(0, Math.Min(1900, l.Length))).Take(2)));
			Assert.Equal(1, tick.jumpedRedLights);
			Assert.Contains(tick.moneyEvents, e => e.first == -80 && e.second == Event.OverRedLight);
			Assert.Contains(tick.repEvents, e => e.first == 0 && e.second == 15 && e.third == Event.OverRedLight);
			// Into the speed camera's pole at 5 m/s: an accident of 18 km/h, 4500 and 18 reputation.
			Host.moveBody(bus.GetComponent<Rigidbody>(), new Vector3(52f, 0f, -8f), Vector3.zero, 0.1f);
			Host.contact(bus.GetComponentsInChildren<BoxCollider>().First(c => c.name == "geo"), Object.FindObjectOfType<SpeedCamera>().GetComponent<Collider>(), new Vector3(5f, 0f, 0f));
			Assert.Equal(1, tick.accidentsCount);
			Assert.Equal(4500f, tick.accidentsCost);
			Assert.Contains(tick.repEvents, e => e.second == 18 && e.third == Event.Accident);
			Console.WriteLine(string.Join("|", sidebar()));
		});
	}
}
