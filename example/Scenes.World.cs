// The start's scene builder, the world of a drive (example/): what a drive's world needs beyond the drive's own part: the
// notices' configuration on the persistent NotificationSystem, the buses' mirrors and the interior the driver walks into;
// in the city part a stop's waiting passengers, the coffee machine and a building door.
using System;
using CyriTec;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
	public static partial class Scenes
	{
		static partial void buildGameWorld()
		{
			// The driver's animations (drinking coffee among them) play through its mecanim controller.
			GameObject driver = s_player.driverPrefab.gameObject;
			if (driver.GetComponent<DriverMecanimController>() == null)
			{
				add<Animator>(driver);
				add<DriverMecanimController>(driver);
			}

			// The notices shown while driving: how many of each kind the screen holds (the system outlives the game scene).
			NotificationSystem notices = s_persistent.GetComponentInChildren<NotificationSystem>();
			if (notices.notificationConfiguration.Count == 0)
				foreach (NotificationType type in Enum.GetValues(typeof(NotificationType)))
					notices.notificationConfiguration.Add(new NotificationSystem.NotificationConfig { notificationType = type, maxDisplayableCount = 3 });

			// Each weather's camera carries the rain's screen effect, which the rain particles turn on and off.
			foreach (WeatherSystem.WeatherEntry entry in s_session.GetComponentsInChildren<WeatherSystem>(true)[0].getWeatherEntries())
				if (entry.camera.GetComponent<RainEffect>() == null) add<RainEffect>(entry.camera.gameObject);

			// The mirrors VehicleSetup puts at a bus model's mirror locators, each shown by the camera of its side.
			VehicleSetup setup = s_session.GetComponentsInChildren<VehicleSetup>(true)[0];
			if (setup.mirrorMeshPrefab == null) setup.mirrorMeshPrefab = add<VehicleMirrorMesh>(template("MirrorMesh"));
			foreach (ConfigData.BusModel model in Config.data.getBusDB().Values)
			{
				GameObject bus = model.prefab;
				float length = bus.GetComponentsInChildren<BoxCollider>(true)[0].size.z;
				if (bus.GetComponent<VehicleMirrorSystem>() == null)
				{
					VehicleMirrorSystem mirrors = add<VehicleMirrorSystem>(bus);
					foreach (string side in new[] { "Left", "Right" })
					{
						GameObject cam = template("MirrorCamera" + side);
						add<Camera>(cam);
						set(mirrors, side == "Left" ? "leftCenterMirror" : "rightMirror", add<VehicleMirror>(cam));
						MeshRenderer glass = add<MeshRenderer>(locator("Mirror_" + side, bus, new Vector3(side == "Left" ? -1.5f : 1.5f, 2f, length * 0.5f)).gameObject);
						glass.sharedMaterial = new Material((Shader)null) { name = "(blank mirror)" };
					}
				}
				// The interior: a trigger whose volume puts the player who walks in into first person and near the bus's controls.
				if (bus.GetComponentsInChildren<FirstPersonCamVolume>(true).Length == 0)
				{
					GameObject interior = obj("Interior", bus);
					interior.transform.localPosition = new Vector3(0f, 1.5f, 0f);
					add<BoxCollider>(interior).size = new Vector3(2.3f, 2.5f, length - 0.5f);
					interior.GetComponent<BoxCollider>().isTrigger = true;
					add<FirstPersonCamVolume>(interior).registerObjectOnTrigger = add<TriggerDelegate>(interior);
				}
			}
		}

		// The city part: in the company garage the coffee machine and the gate out of it, beyond the bus's place.
		static partial void buildCityWorld(string name)
		{
			if (name != "RoadNetwork") return;
			GameObject garage = s_roots.Find(r => r.name == "RoadNetwork").GetComponentsInChildren<CompanyGarage>(true)[0].gameObject;
			// The coffee machine: its cup, where the driver stands to drink and where the camera watches from.
			GameObject machine = obj("CoffeeMachine", garage);
			machine.transform.localPosition = new Vector3(10f, 1f, -4f);
			machine.transform.forward = Vector3.left;
			DrinkCoffeeInteractor coffee = interactor<DrinkCoffeeInteractor>(machine);
			GameObject cup = obj("Cup", machine);
			set(coffee, "cupHandle", cup.transform);
			set(coffee, "fullCoffeeLevel", obj("Coffee", cup));
			Transform stand = obj("DriverTarget", machine).transform;
			stand.localPosition = new Vector3(0f, -1f, 1.2f);
			stand.forward = Vector3.right;
			set(coffee, "driverTarget", stand);
			Transform watch = obj("CamTarget", machine).transform;
			watch.localPosition = new Vector3(-2f, 0.7f, 3f);
			set(coffee, "sequenceCamTarget", watch);
			// The gate: a door its animator opens and closes (resting, idle), held while something stands in it, and its handle.
			GameObject gate = obj("Gate", garage);
			gate.transform.localPosition = new Vector3(14f, 0f, -3f);
			gate.transform.forward = Vector3.left;
			add<Animator>(gate).SetFloat("isIdle", 1f);
			add<BoxCollider>(gate).isTrigger = true;
			add<ColliderFinder>(gate).registerObjectOnTrigger = add<TriggerDelegate>(gate);
			add<AnimatedDoor>(gate);
			GameObject handle = obj("Handle", gate);
			handle.transform.localPosition = new Vector3(0f, 1.2f, 0f);
			interactor<DoorInteractor>(handle);
		}
	}
}
