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
	}
}
