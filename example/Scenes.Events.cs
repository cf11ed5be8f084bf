// The start's scene builder, the world of a drive (example/): the notices' room, the rain effect, the passengers' reactions,
// a kind of pedestrian and of car for the directors, the hints, the buses' door leaves and emergency lever, the
// level-of-detail system, the fun missions; in the city part the streets' ground (the bus finds the street it is on by a ray
// down) and the intersections' (where the cars turn), a road link at each street end of the intersections, the traffic light
// of one intersection, each stop's bay centre and bay ground, the garage's fun mission spot and a speed camera.
using CyriTec;
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		static partial void buildGameEvents()
		{
			GameObject passengers = s_director.GetComponentsInChildren<PassengerDirector>(true)[0].gameObject;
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
			// The traffic the traffic director spawns on the streets near the player: one kind of car.
			TrafficDirector traffic = s_director.GetComponentsInChildren<TrafficDirector>(true)[0];
			if (traffic.vehiclePool.Count == 0)
			{
				GameObject car = template("Car");
				add<Rigidbody>(car);
				GameObject carBody = obj("geo", car);
				carBody.layer = LayerMask.NameToLayer("Vehicle");
				add<BoxCollider>(carBody).size = new Vector3(1.8f, 1.5f, 4.5f);
				// Four wheels standing on the ground (their centres their radius above the car's pivot, which the motor keeps on the
				// street), each with its pivot in its place turning its mesh; the centre of mass, its motor and its sounds (the horn silent).
				VehicleNPC npc = add<VehicleNPC>(car);
				npc.centerOfMass = obj("CenterOfMass", car).transform;
				npc.wheels = new EVP.Wheel[4];
				for (int i = 0; i < 4; i++)
				{
					WheelCollider wheel = add<WheelCollider>(obj("Wheel" + i, car));
					wheel.transform.localPosition = new Vector3(i % 2 == 0 ? 0.8f : -0.8f, wheel.radius, i < 2 ? 1.4f : -1.4f);
					GameObject pivot = obj("WheelPivot" + i, car);
					pivot.transform.localPosition = wheel.transform.localPosition;
					obj("_Mesh", pivot);
					npc.wheels[i] = new EVP.Wheel { wheelCollider = wheel, wheelTransform = pivot.transform };
				}
				add<VehicleNPCMotor>(car);
				add<VehicleNPCAudio>(car);
				traffic.vehiclePool.Add(new TrafficDirector.VehicleTypeInfo { prefabs = new System.Collections.Generic.List<VehicleNPC> { npc } });
			}
			// The level-of-detail system the city's objects register with (one level: everything in full detail).
			if (s_session.GetComponentsInChildren<GARRETRALodSystemBase>(true).Length == 0) add<GARRETRALodSystemSimple>(obj("LodSystem", s_session));
			// The fun missions a driver may be offered at the garage: a bus race and a parcours; their overlays and completed dialogues.
			funMission<BusRaceController>("BusRace", new Vector3(20f, 0f, -2.5f), new Vector3(280f, 0f, -2.5f));
			funMission<ParcourDriveController>("Parcour", new Vector3(280f, 0f, 302.5f), new Vector3(20f, 0f, 302.5f));
			FunMissionOverlayController overlay = add<FunMissionOverlayController>(obj("FunMissionOverlay", s_tabletGo.transform.parent.gameObject));
			set(overlay, "busRaceOverlay", fill(add<BusRaceOverlay>(obj("BusRaceOverlay", overlay.gameObject))));
			set(overlay, "parcourDriveOverlay", fill(add<ParcourDriveOverlay>(obj("ParcourDriveOverlay", overlay.gameObject))));
			foreach (string name in new[] { "_busRaceCompletedDialogue", "_parcourDriveCompletedDialogue" })
			{
				// Wired once: the dialogues outlive the game scene, their leaderboard row prefab below an inactive holder with them.
				Component dialogue = field<Component>(s_dialogues, name);
				if (field<GameObject>(dialogue, "_entryPrefab") != null) continue;
				set(dialogue, "_entryPrefab", fill(add<UILeaderboardEntry>(obj("LeaderboardEntry", obj("(prefabs)", dialogue.gameObject, false)))).gameObject);
				fill(dialogue);
			}
			// Each bus's door leaves are solid inside the bus (the bus copies one as a jammed door's interactor), and an emergency
			// lever VehicleSetup puts above each door unlocks it.
			VehicleSetup setup = s_session.GetComponentsInChildren<VehicleSetup>(true)[0];
			setup.doorEmergencyLeverPrefabs.Add(cockpit<BusDoorJamUnlocker, BusDoorUnlockerObserver>("DoorEmergencyLever"));
			foreach (ConfigData.BusModel model in Config.data.getBusDB().Values)
				jammable(model.prefab);
		}

		/// <summary>The bus's door leaves solid inside it and the emergency lever's place above each door.</summary>
		static void jammable(GameObject bus)
		{
			foreach (Bus.DoorType type in new[] { Bus.DoorType.Front, Bus.DoorType.Mid, Bus.DoorType.Rear })
			{
				GameObject leaf = bus.transform.Find("Doors_" + type + "/Door_" + type).gameObject;
				leaf.layer = LayerMask.NameToLayer("VehicleInterior");
				// The leaf stands on the door's sill, the riders' step.
				BoxCollider solid = add<BoxCollider>(leaf);
				solid.size = new Vector3(0.1f, 2.5f, 1.2f);
				solid.center = new Vector3(0f, 1.25f, 0f);
				locator("DoorEmergencyLever_" + type, bus, leaf.transform.localPosition + new Vector3(0.3f, 2f, -0.8f));
			}
		}

		/// <summary>Ground below the object, a box of the size on the Ground layer (the wheels stand on it, the bus finds the street
		/// it is on by it).</summary>
		static Transform ground(GameObject under, Vector3 size)
		{
			GameObject go = obj("Ground", under);
			go.layer = LayerMask.NameToLayer("Ground");
			add<BoxCollider>(go).size = size;
			return go.transform;
		}

		/// <summary>A fun mission: its start, the pedestrian who offers it (a trigger, moved to the garage when picked) and its goal (a trigger).</summary>
		static void funMission<T>(string name, Vector3 start, Vector3 goal) where T : FunMissionController
		{
			GameObject go = obj("FunMission " + name, s_session);
			GameObject offerer = obj("TriggerNPC", go);
			add<CapsuleCollider>(offerer).isTrigger = true;
			add<FunMissionTrigger>(offerer);
			GameObject startAt = obj("Start", go);
			startAt.transform.position = start;
			startAt.transform.forward = goal - start;
			GameObject goalAt = obj("Goal", go);
			goalAt.transform.position = goal;
			add<BoxCollider>(goalAt).isTrigger = true;
			T mission = add<T>(go);
			set(set(mission, "startTransform", startAt.transform), "triggerNPC", offerer);
			field<System.Collections.Generic.List<BusRaceGoal>>(mission, "busRaceGoals").Add(add<BusRaceGoal>(goalAt));
			if (mission is BusRaceController) set(mission, "goalArrowPrefab", template("GoalArrow"));
		}

		static partial void buildCityEvents(string name)
		{
			if (name != "RoadNetwork") return;
			GameObject city = s_roots.Find(r => r.name == "RoadNetwork");
			// The tutorial's bus jams its doors as the company's do.
			jammable(field<GameObject>(city.GetComponentsInChildren<TutorialSequence>(true)[0], "busPrefab"));
			foreach (Street street in city.GetComponentsInChildren<Street>(true))
			{
				var nodes = street.GetComponentsInChildren<GSDSplineC>(true)[0].mNodes;
				Vector3 from = nodes[0].pos, to = nodes[nodes.Count - 1].pos;
				// On over the intersections to the corners, where the spline stops 10 m short.
				Transform under = ground(street.gameObject, new Vector3(10f, 0.2f, Vector3.Distance(from, to) + 20f));
				under.position = (from + to) * 0.5f - Vector3.up * 0.1f;
				under.rotation = Quaternion.LookRotation(to - from);
			}
			// Each intersection's ground, where the cars turn inside its corner: 1 cm below the streets', which stay the road where both lie.
			foreach (Intersection corner in city.GetComponentsInChildren<Intersection>(true))
				ground(corner.gameObject, new Vector3(20f, 0.2f, 20f)).localPosition = new Vector3(0f, -0.11f, 0f);
			// Each street's end at an intersection: its road link where the street ends, facing into the street; and
			// its lanes' links across the corner (lane 1 runs along a street, lane 0 against it): arriving along the street that
			// ends here, turn left onto the one that starts here; arriving against that one, turn right onto the other (straight on
			// where the two run on in one line).
			foreach (Intersection corner in city.GetComponentsInChildren<Intersection>(true))
				foreach (Intersection.StreetInfo info in corner.connectedStreets)
				{
					info.linkGenerator = add<RoadLinkGenerator>(obj("RoadLink " + info.street.name, corner.gameObject));
					info.linkGenerator.transform.position = info.streetStartPos;
					info.linkGenerator.transform.forward = info.streetStartDir;
					int arriving = info.outgoingForwardFactor > 0f ? 0 : 1;
					info.incomingLanes.Add(arriving);
					info.outgoingLanes.Add(1 - arriving);
					Intersection.StreetInfo other = corner.connectedStreets.Find(x => x != info);
					info.connectionsPerLane.Add(new Intersection.LaneConnections { fromLane = arriving, targets = { new Intersection.LaneTargets { toStreet = other.street,
						priorityConnection = true, turnDir = Vector3.Dot(info.streetStartDir, other.streetStartDir) < -0.9f ? Intersection.TurnDir.Straight
						: arriving == 1 ? Intersection.TurnDir.Left : Intersection.TurnDir.Right, toLanes = { arriving } } } });
				}
			// The traffic light at the second corner: the arriving street and the leaving one take turns.
			Intersection lights = city.transform.Find("Intersection1").GetComponent<Intersection>();
			IntersectionSemaphores semaphores = add<IntersectionSemaphores>(lights.gameObject);
			foreach (Intersection.StreetInfo info in lights.connectedStreets)
				semaphores.semaphoreGroups.Add(new IntersectionSemaphores.Group { memberStreets = { info.linkGenerator } });
			// Each stop's bay centre, the stop's own place, where a bus halts at it facing its way (the traffic director may put a car
			// there), and the bay's ground beyond the street's edge, 1 cm below the street's, which stays the road where both lie.
			foreach (SmartBusstop stop in city.GetComponentsInChildren<SmartBusstop>(true))
			{
				stop.busBayCenter = stop.transform;
				ground(stop.gameObject, new Vector3(2f, 0.2f, 20f)).localPosition = new Vector3(0f, -0.11f, 0f);
			}
			// Where a fun mission's offerer waits at the garage.
			CompanyGarage garage = city.GetComponentsInChildren<CompanyGarage>(true)[0];
			if (garage.funMissionTransform == null)
			{
				garage.funMissionTransform = obj("FunMissionSpot", garage.gameObject).transform;
				garage.funMissionTransform.localPosition = new Vector3(-5f, 0f, 3f);
			}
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
