using System;
using System.IO;
using System.Linq;
using CyriTec;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[Collection("Host")]
public class WorldJobTests
{
	static Company company { get { return Object.FindObjectOfType<Company>(); } }

	/// <summary>A new company driving its first route with quick start; the test's body, then the folder is deleted.</summary>
	static void driving(string name, Action body)
	{
		string folder = Play.newData();
		try
		{
			Play.start(folder, name);
			Play.answer("dlg_tutorial", "buttonNo");
			TabletMenuStateMachine tablet = TabletMenuStateMachine.inst;
			Play.until(() => Play.state<CompanyManagementController>() != null && tablet.getCurrentState() != null, "management");
			Play.click(tablet.routeButton);
			Play.until(() => Object.FindObjectsOfType<RouteListElement>().Length == 1, "the first route");
			Play.click(Object.FindObjectOfType<RouteListElement>());
			Play.click(Object.FindObjectOfType<TabletMenuRouteState>().driveRouteButton);
			DriveDialogue dialogue = null;
			Play.until(() => (dialogue = Object.FindObjectOfType<DriveDialogue>()) != null, "the drive dialogue");
			Play.click(Scenes.field<UIToggle>(dialogue, "quickStartButton"));
			Play.click(Scenes.field<UIButton>(dialogue, "driveButton"));
			Play.until(() => Play.state<PlayerController>() != null && Registry.player.getDrivenVehicle() != null, "driving");
			if (Play.dialogue("specialEvent_Holiday") != null) Play.answer("specialEvent_Holiday", "buttonOkYes");
			Play.wait(1);
			body();
			Console.WriteLine(string.Join("\n", Play.log.FindAll(l => l.StartsWith("Exception") || l.StartsWith("Error")).ConvertAll(l => l.Substring(0, Math.Min(900, l.Length)))));
			Assert.Equal("", Play.errors());
		}
		finally
		{
			Host.reset();
			typeof(BUSLocaKeys).TypeInitializer.Invoke(null, null);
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
}
