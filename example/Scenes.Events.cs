// The start's scene builder, the world of a drive (example/): the notices' room, the rain effect, the passengers' reactions; in the city part the streets' ground (the bus finds the street
// it is on by a ray down), a road link at each street end of the intersections, the traffic light of one intersection and a
// speed camera.
using CyriTec;
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		static partial void buildGameEvents()
		{
			// The notices a drive shows, each type with its room (on the persistent object; set once, by whichever part comes first).
			NotificationSystem notices = s_persistent.GetComponentsInChildren<NotificationSystem>(true)[0];
			if (notices.notificationConfiguration.Count == 0)
				foreach (NotificationType type in new[] { NotificationType.Sidebar, NotificationType.Message, NotificationType.Hint })
					notices.notificationConfiguration.Add(new NotificationSystem.NotificationConfig { notificationType = type, maxDisplayableCount = type == NotificationType.Sidebar ? 4 : 1 });
			// Each weather's camera shows the rain effect (off while something above covers it).
			foreach (WeatherSystem.WeatherEntry entry in s_session.GetComponentsInChildren<WeatherSystem>(true)[0].getWeatherEntries())
				if (entry.camera.GetComponent<RainEffect>() == null) add<RainEffect>(entry.camera.gameObject);
			// The passengers' spoken reactions to the driving (a line each of praise, blame and thanks).
			GameObject passengers = s_director.GetComponentsInChildren<PassengerDirector>(true)[0].gameObject;
			if (passengers.GetComponent<NPCReactionsDirector>() == null)
			{
				NPCReactionsDirector reactions = add<NPCReactionsDirector>(passengers);
				set(reactions, "audioPrefab", field<GameObject>(passengers.GetComponent<NPCDialogueDirector>(), "audioPrefab"));
				field<System.Collections.Generic.List<GARRETRALocaKey>>(reactions, "positiveReactions").Add(BUSLocaKeys.vo_pax_react_posA);
				field<System.Collections.Generic.List<GARRETRALocaKey>>(reactions, "negativeReactions").Add(BUSLocaKeys.vo_pax_react_negA);
				field<System.Collections.Generic.List<GARRETRALocaKey>>(reactions, "thanksReactions").Add(BUSLocaKeys.vo_pax_react_posB);
			}
			// The pedestrians the passenger director spawns: one kind, a walking character (its mesh blank).
			PassengerDirector director = passengers.GetComponent<PassengerDirector>();
			if (director.passengerPool.Count == 0)
			{
				GameObject pedestrian = template("Pedestrian");
				pedestrian.layer = LayerMask.NameToLayer("CharProxy");
				add<CapsuleCollider>(pedestrian);
				add<NavMeshAgent>(pedestrian);
				add<CharMotor>(pedestrian);
				add<CharacterNPC>(pedestrian).meshChild = obj("Mesh", pedestrian);
				director.passengerPool.Add(new PassengerDirector.PassengerTypeInfo { prefabs = new System.Collections.Generic.List<Character> { pedestrian.GetComponent<CharacterNPC>() } });
			}
		}

		static partial void buildCityEvents(string name)
		{
			if (name != "RoadNetwork") return;
			GameObject city = s_roots.Find(r => r.name == "RoadNetwork");
			foreach (Street street in city.GetComponentsInChildren<Street>(true))
			{
				var nodes = street.GetComponentsInChildren<GSDSplineC>(true)[0].mNodes;
				Vector3 from = nodes[0].pos, to = nodes[nodes.Count - 1].pos;
				GameObject ground = obj("Ground", street.gameObject);
				ground.layer = LayerMask.NameToLayer("Ground");
				ground.transform.position = (from + to) * 0.5f - Vector3.up * 0.1f;
				ground.transform.rotation = Quaternion.LookRotation(to - from);
				add<BoxCollider>(ground).size = new Vector3(10f, 0.2f, Vector3.Distance(from, to));
			}
			// Each street's end at an intersection: its road link, the stop line before the crossing, facing into the street.
			foreach (Intersection corner in city.GetComponentsInChildren<Intersection>(true))
				foreach (Intersection.StreetInfo info in corner.connectedStreets)
				{
					info.linkGenerator = add<RoadLinkGenerator>(obj("RoadLink " + info.street.name, corner.gameObject));
					info.linkGenerator.transform.position = info.streetStartPos;
					info.linkGenerator.transform.forward = info.streetStartDir;
				}
			// The traffic light at the second corner: the arriving street and the leaving one take turns.
			Intersection lights = city.transform.Find("Intersection1").GetComponent<Intersection>();
			IntersectionSemaphores semaphores = add<IntersectionSemaphores>(lights.gameObject);
			foreach (Intersection.StreetInfo info in lights.connectedStreets)
				semaphores.semaphoreGroups.Add(new IntersectionSemaphores.Group { memberStreets = { info.linkGenerator } });
			// A speed camera beside the first street, facing the oncoming buses; its pole is solid.
			GameObject speedCamera = obj("SpeedCamera", city);
			speedCamera.layer = LayerMask.NameToLayer("Static");
			speedCamera.transform.position = new Vector3(60f, 0f, -8f);
			speedCamera.transform.forward = Vector3.left;
			add<BoxCollider>(speedCamera).size = new Vector3(0.5f, 4f, 0.5f);
			add<SpeedCamera>(speedCamera);
		}
	}
}
