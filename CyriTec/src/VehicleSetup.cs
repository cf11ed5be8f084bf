/*
 * Walks a vehicle's transform hierarchy breadth-first and sends each active node, picked by name
 * prefix or by contained text, to a handler that registers doors, builds colliders, fits wheel
 * colliders, records exterior meshes or instantiates prefabs at locators. The walk fills
 * _bendyBusLoc and _unprocessedWheels, and processBendyBus consumes both after the walk and before
 * processStickers. Locator handlers live in a dictionary that is built on first use and keyed by
 * name prefix, so one locator can fire several handlers. Whether or not parsing runs, setup then
 * computes dimensions, configures a nav mesh obstacle, strips mesh filters that have no mesh, and
 * calls postVehicleSetup last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Holds the naming conventions and prefab lists that setup reads; a locator picks its prefab from
/// a list by a "_varN_" tag in its name.
/// </summary>
public class VehicleSetup : GARRETRAFriendSingleton<VehicleSetup> {

	/// <summary>
	/// Matched with StartsWith, and also combined with each Bus.DoorType name to decide which door
	/// group a node registers.
	/// </summary>
	public string doorsPrefix = "Doors_";
	public string colliderPrefix = "Collider_";
	public string locatorPrefix = "Locator_";
	public string wheelNamePrefix = "Wheel_";
	/// <summary>
	/// Unlike the other prefixes, this one is matched case-insensitively with Contains, and only
	/// against direct children of the vehicle root.
	/// </summary>
	public string stickersPrefix = "_stickersProps"; // can hold multiple sticker props in one object (eg. pancake, bavarian passenger bus)

	/// <summary>
	/// Every list below is indexed by createElementAtLocator: index N when the locator name
	/// contains "_varN_", otherwise index 0; an empty list logs an error and yields null.
	/// </summary>
	public List<GameObject> cruiseControlPrefabs = new List<GameObject>();
	public List<GameObject> doorOpenerPrefabs = new List<GameObject>();
	public List<GameObject> doorEmergencyLeverPrefabs = new List<GameObject>();
	public List<GameObject> busstopBrakeTogglePrefab = new List<GameObject>();
	public List<GameObject> hornSoundTogglePrefab = new List<GameObject>();
	public List<GameObject> engineTogglePrefabs = new List<GameObject>();
	public List<GameObject> ignitionPrefabs = new List<GameObject>();
	public List<GameObject> vehicleEnterPrefabs = new List<GameObject>();
	public List<GameObject> kneelingTogglePrefabs = new List<GameObject>();
	public List<GameObject> gearShiftPrefabs = new List<GameObject>();
	public List<GameObject> gearShiftButtonRPrefabs = new List<GameObject>();
	public List<GameObject> gearShiftButtonNPrefabs = new List<GameObject>();
	public List<GameObject> gearShiftButtonDPrefabs = new List<GameObject>();
	public List<GameObject> handbrakePrefabs = new List<GameObject>();
	public List<GameObject> lightSwitchPrefabs = new List<GameObject>();
	public List<GameObject> lightTogglePrefabs = new List<GameObject>();
	public List<GameObject> passengerLightPrefabs = new List<GameObject>();
	public List<GameObject> cockpitLightPrefabs = new List<GameObject>();
	public List<GameObject> cashierLightPrefabs = new List<GameObject>();
	public List<GameObject> spotLightPrefabs = new List<GameObject>();
    public List<GameObject> sideLightPrefabs = new List<GameObject>();
	public List<GameObject> brakeLightPrefabs = new List<GameObject>();
	public List<GameObject> reverseLightPrefabs = new List<GameObject>();
	public List<GameObject> indicatorLightPrefabs = new List<GameObject>();
	public List<GameObject> indicatorLeverPrefabs = new List<GameObject>();
	public List<GameObject> warningLightButtonPrefabs = new List<GameObject>();
	public List<GameObject> speedMeterPrefabs = new List<GameObject>();
	public List<GameObject> rpmMeterPrefabs = new List<GameObject>();
	public List<GameObject> tabletPrefabs = new List<GameObject>();
	public List<GameObject> controlLightPrefabs = new List<GameObject>();
	public List<GameObject> airConditionPrefabs = new List<GameObject>();
	public List<GameObject> wiperLeverPrefabs = new List<GameObject>();
	public List<GameObject> rampTogglePrefabs = new List<GameObject>();
	public List<GameObject> busRadioPrefabs = new List<GameObject>();
	public List<GameObject> cashierPrefabs = new List<GameObject>();
	public List<GameObject> ledMatrixPanelPrefabs = new List<GameObject>();


	/// <summary>
	/// Optional extra prefab placed at every brake light locator, in addition to the
	/// brakeLightPrefabs entry.
	/// </summary>
	[SerializeField]
	private GameObject rearSideLightOnBrakeLights = null;

	/// <summary>
	/// locator_mirror instantiates this prefab's game object for each mirror, and adds
	/// mirrorInteractor as well when the locator name contains "_Interactible".
	/// </summary>
	public VehicleMirrorMesh mirrorMeshPrefab = null;
	public GameObject mirrorInteractor = null;

	/// <summary>
	/// Given to non-trigger colliders whose name's second token matches no entry in
	/// possiblePhysicMaterials, which is searched by lower-cased name.
	/// </summary>
	public PhysicMaterial defaultColliderMaterial = null;
	public List<PhysicMaterial> possiblePhysicMaterials = new List<PhysicMaterial>();

	/// <summary>
	/// When this is null, processBendyBus returns at once, so no rear section is built even if a
	/// BendyBusRear locator exists.
	/// </summary>
	public GameObject bendyBusTemplate = null;
	public Shader bendyBusCentralPieceShader = null;
	public Vector3 bendyWheelOffset = Vector.Zero;

    /// <summary>
    /// Null until the first processLocator call builds it; it maps a name prefix to the handler run
    /// for matching locators.
    /// </summary>
    private Dictionary<string, Action<Vehicle, Transform>> _locatorProcessors;
    /// <summary>
    /// Collected by the BendyBusRear handler during the walk; cleared at the start of each parse
    /// and after processBendyBus.
    /// </summary>
    private List<Transform> _bendyBusLoc = new List<Transform>();
    /// <summary>
    /// Wheel nodes whose names match none of FL/FR/RL/RR; processBendyBus consumes up to two of
    /// them as the rear axle.
    /// </summary>
    private List<Transform> _unprocessedWheels = new List<Transform>();

    /// <summary>
    /// With parseAndSetup false the hierarchy is not walked and stickers are not touched, but
    /// dimensions, the nav obstacle, mesh filter cleanup and postVehicleSetup still run. isModded
    /// only affects processStickers.
    /// </summary>
    public void  setup(Vehicle veh, bool parseAndSetup, bool isModded) {
		Bus b = veh as Bus;

		if (parseAndSetup) {
            // Both lists are cleared here so entries from an earlier call cannot leak into this
            // vehicle.
            _bendyBusLoc.Clear();
            _unprocessedWheels.Clear();
            if (b != null) {
				// processDoors registers the doors again during the walk, so the old list must be
				// emptied first.
				b.clearDoorsList();
			}
			
			Transform curr = veh.transform;
			// Breadth-first queue, which guarantees that a node's parent is expanded before the
			// node itself is handled.
			var que = new Queue<Transform> ();
			que.Enqueue (veh.transform);

			while (que.Count > 0) {
				curr = que.Dequeue();
				
				// An inactive node is skipped together with its whole subtree, because its
				// children are never enqueued.
				if(!curr.gameObject.activeInHierarchy)
					continue;
				
				var parseChildren = true;
				
				// The first matching branch wins. A node named "Locator_X" that also contains
				// "Exterior_Main" is handled only as a locator. Each handler returns whether to
				// descend; wheels, and colliders that actually received a collider, return false.
				if (curr.name.StartsWith(doorsPrefix)) {
					parseChildren = processDoors(b, curr);
				} else if (curr.name.StartsWith(locatorPrefix)) {
					parseChildren = processLocator(veh, curr);
				} else if(curr.name.StartsWith(colliderPrefix)) {
					parseChildren = processCollider(veh, curr);
				} else if (curr.name.StartsWith(wheelNamePrefix)) {
					parseChildren = processWheels(veh, curr);
				} else if(curr.name.Contains("Exterior_Main")) {
                    parseChildren = processMainMesh(veh, curr);
                } else if(curr.name.Contains("Exterior_BendyBus")) {
                    parseChildren = processBendyMainMesh(veh, curr);
                }
				
				// New instances placed at a locator are parented to that locator's
				// already-expanded parent, so the walk does not visit them.
				if(parseChildren) {
					foreach(Transform child in curr) {
						que.Enqueue(child);
					}
				}
			}

            // process bendy bus before stickers, so the stickers on the rear can be parented to the bendy bus pivot
            processBendyBus(veh); 

            processStickers(veh, isModded);
		}

		// Runs after the walk and after the bendy rear is built, so added parts are included in
		// the dimensions.
		veh.calcVehicleDimensions();
		autoSetupNavMeshObstacles(veh);

		// destroy mesh filters (and their renderers) when there's no sharedmesh
		var meshfilters = GetComponentsInChildren<MeshFilter>();
        // The renderer is removed together with its filter, since a MeshRenderer with no mesh has
        // nothing to draw.
        for (int i = 0; i < meshfilters.Length; ++i)
        {
            var mf = meshfilters[i];
            if (mf != null && mf.sharedMesh == null) {
				var r = mf.GetComponent<MeshRenderer>();
				if(r != null) {
					Destroy(r);
				}
				Destroy(mf);
			}
		}

		// Called last, once parsing, obstacle setup and cleanup are done.
		veh.postVehicleSetup();
	}

	/// <summary>
	/// Only direct children of the vehicle root are checked. Modded vehicles lose every sticker
	/// object. Otherwise, on a bendy bus, a sticker child whose name contains "_rear" in any letter
	/// case is moved under the rear section.
	/// </summary>
	private void processStickers(Vehicle veh, bool isModded) {
		Bus b = veh as Bus;

		// remove modded stickers if they are modded
		foreach(Transform child in veh.transform) {
			// Both sides are lower-cased, so "_StickersProps" and "_stickersprops" both match.
			if(!child.name.ToLower().Contains(stickersPrefix.ToLower())) {
				continue;
			}

			if(isModded) {
				GameObject.Destroy(child.gameObject);
			} else if(b != null && b.isBendyBus() && child.name.ToLower().Contains("_Rear".ToLower())) {
				// parent to rear of bendy bus
				child.parent = b.getBendyBusRear();
			}
		}
	}

	/// <summary>
	/// Stores the node's MeshRenderer, which is null if the node has none, and lets the walk
	/// continue into its children.
	/// </summary>
	private bool processMainMesh(Vehicle veh, Transform mesh) {
        veh.mainExteriorMesh = mesh.GetComponent<MeshRenderer>();

        return true;
    }

    /// <summary>
    /// Same as processMainMesh, but the renderer fills the bendy exterior slot.
    /// </summary>
    private bool processBendyMainMesh(Vehicle veh, Transform mesh) {
        veh.bendyExteriorMesh = mesh.GetComponent<MeshRenderer>();

        return true;
    }

    /// <summary>
    /// Builds the rear section of an articulated bus from the first BendyBusRear locator. The
    /// template is inserted between the locator and its parent, the "_Socket" child is handed to
    /// the ball-socket joint, two leftover wheels become the rear axle, and the bus is told about
    /// the rear and the socket.
    /// </summary>
    private void processBendyBus(Vehicle veh) {
        // return if there is no template set. Just serves as simple safeguard
        if(bendyBusTemplate == null) {
            return;
        }

        // return if no bendy bus part is found 
        if(_bendyBusLoc.Count <= 0) {
            return;
        }

        // arbitrarily take the first locator
        if(_bendyBusLoc.Count > 1) {
            Debug.LogWarning("Found multiple bendy bus rear locator. Only one is supported! Ignoring all but one!", gameObject);
        }

        var loc = _bendyBusLoc[0];
        // The rear is spawned at the locator's position but with the vehicle's rotation, so it
        // lines up with the bus body.
        var bendyPart = Instantiate(bendyBusTemplate, loc.position, veh.transform.rotation) as GameObject;
        // The order matters here: the new part must take the locator's old parent before the
        // locator is moved under the part.
        bendyPart.transform.parent = loc.parent;
        loc.parent = bendyPart.transform;
        bendyPart.name = veh.name + "_" + bendyPart.name;

		var socket = HelperFunctions.findChildWithSuffix("_Socket", loc);
		if(socket != null && bendyPart.GetComponentInChildren<BallSocketJoint>() != null) {
			bendyPart.GetComponentInChildren<BallSocketJoint>().setSocketTransform(socket);
			// After the joint has the socket, the socket is moved beside the rear part instead of
			// under it.
			socket.parent = bendyPart.transform.parent;
		} else {
			// This branch is also taken when the template has no BallSocketJoint, even if a socket
			// was found.
			Debug.LogError("No child with suffix '_Socket' could be found. Bendybus won't work properly!");
		}

        // add wheels
        var visual = bendyPart.GetComponentInChildren<VehicleWheelVisual>();
        var antiRoll = bendyPart.GetComponent<CarAntiRollBar>();
        // Exactly two wheels are used; any more stay in the list until the next parse clears it.
        // antiRoll must exist on the template root whenever this branch runs.
        if(2 <= _unprocessedWheels.Count) {
            Transform pivot = null;
            Transform mesh = null;

            // left
            int leftIndex = _unprocessedWheels.FindIndex(x => x.name.Contains("Left"));
            if (leftIndex < 0) {
                leftIndex = 0; // there is no wheel with 'Left' in its name! just use the first then
            }
            // pivot and mesh are output slots reused for both wheels; each WheelData is built
            // right after its setWheel call.
            setWheel(ref pivot, ref mesh, antiRoll.WheelL, _unprocessedWheels[leftIndex], true);
            if (visual != null) {
                visual.wheels.Add(new VehicleWheelVisual.WheelData(mesh, pivot, antiRoll.WheelL));
            }
            _unprocessedWheels.RemoveAt(leftIndex);

            // right
            int rightIndex = _unprocessedWheels.FindIndex(x => x.name.Contains("Right"));
            if (rightIndex < 0) {
                rightIndex = 0; // there is no wheel with 'Right' in its name! just use the first then
            }
            setWheel(ref pivot, ref mesh, antiRoll.WheelR, _unprocessedWheels[rightIndex], true);
            if(visual != null) {
                visual.wheels.Add(new VehicleWheelVisual.WheelData(mesh, pivot, antiRoll.WheelR));
            }
            _unprocessedWheels.RemoveAt(rightIndex);
        }

        // set the bus' values
        var bus = veh as Bus;
        if (bus != null) {
            // The central piece is optional; when it is missing, null is passed as the renderer
            // below.
            var bendyBusCenterLoc = HelperFunctions.FindChildRecursive(veh.transform, "Locator_BendyCentralPiece");
            if (bendyBusCenterLoc == null) {
                Debug.LogWarning("Bendy Bus detected, but it lacks the central bendy piece. Proceeding without", gameObject);
            }

            bus.setBendyBusRear(bendyPart.transform, bendyBusCenterLoc == null ? null : bendyBusCenterLoc.GetComponent<MeshRenderer>(), bendyBusCentralPieceShader);
            bus.setBendyBusSocket(socket);
		}

        // Cleared so a later call cannot build a rear from a stale locator.
        _bendyBusLoc.Clear();
    }

	/// <summary>
	/// Example: "Wheel_FL_1" fills wheel slot FL, while "Wheel_Rear2_Left" matches no slot and is
	/// kept for processBendyBus. Returning false keeps the walk out of the wheel's children.
	/// </summary>
	private bool processWheels(Vehicle veh, Transform curr) {
		if		(curr.name.StartsWith(wheelNamePrefix + "FL")) setWheel(veh, WheelIndex.FL, curr);
		else if (curr.name.StartsWith(wheelNamePrefix + "FR")) setWheel(veh, WheelIndex.FR, curr);
		else if (curr.name.StartsWith(wheelNamePrefix + "RL")) setWheel(veh, WheelIndex.RL, curr);
		else if (curr.name.StartsWith(wheelNamePrefix + "RR")) setWheel(veh, WheelIndex.RR, curr);
        else // unknown wheel positions! save them and try to find it later! probably a bendy bus wheel
            _unprocessedWheels.Add(curr);

        // do not parse wheel children
        return false;
	}
	
	/// <summary>
	/// Writes the found pivot straight into veh.wheels[it].wheelTransform through ref; the mesh
	/// output is thrown away.
	/// </summary>
	private void setWheel(Vehicle veh, WheelIndex it, Transform curr) {
        // mesh is unused this call
        Transform mesh = null;
        setWheel(ref veh.wheels[(int)it].wheelTransform, ref mesh, veh.wheels[(int)it].wheelCollider, curr);
    }

    /// <summary>
    /// Sets the pivot to the wheel node, finds the "_Mesh" and "_WheelPosition" children, and fits
    /// the collider and its radius to them.
    /// </summary>
    private void setWheel(ref Transform pivot, ref Transform mesh, WheelCollider wheel, Transform curr, bool isBendyWheel = false) {
		pivot = curr;
		mesh = HelperFunctions.findChildWithPrefix("_Mesh", curr);
		var posMarker = HelperFunctions.findChildWithPrefix("_WheelPosition", curr);
		
		if(posMarker) {
			wheel.transform.position = posMarker.position;
			// Example: pivot at y=0 and marker at y=-1 gives diff y=-0.5; the collider goes to
			// y=-0.5, the mesh is shifted by +0.5, and the pivot then moves to y=-0.5, which
			// carries its mesh child back to its original world spot.
			var diff = Vector3.Lerp(pivot.position, posMarker.position, 0.5f) - pivot.position;
			wheel.transform.position = pivot.position + diff;
			
			if(mesh != null) {
				mesh.transform.position -= diff;
			}
			pivot.position = wheel.transform.position;
		}
		
		if(wheel != null && wheel.transform.localScale != Vector.One) {
			Debug.LogWarning("WheelColliders should never be scaled!", wheel);
		}

		var r = (mesh) ? mesh.GetComponentInChildren<MeshRenderer>() : null;
		if( r != null ) { // scaled by their size
			// The radius is the absolute vertical half-extent of the mesh's world bounds; extents
			// (0.2, 0.45, 0.45) give 0.45.
			wheel.radius = Mathf.Abs(Vector3.Dot(Vector.Up, r.bounds.extents));
		} else {
			Debug.LogWarning("No wheel/mesh renderer could be found and thus no radius extracted for the wheel: " + curr.name, curr.gameObject);
		}
	}
	
	/// <summary>
	/// Only the first NavMeshObstacle under the vehicle is configured: a unit, non-carving box with
	/// ScaleToMatchVehicle added once, so repeated setups don't stack the component.
	/// </summary>
	private void autoSetupNavMeshObstacles(Vehicle veh) {
		var obstacle = veh.GetComponentInChildren<NavMeshObstacle>();
		if(obstacle) {
			obstacle.shape = NavMeshObstacleShape.Box;
			obstacle.size = Vector.One;
			obstacle.carving = false;
			
			if(obstacle.GetComponent<ScaleToMatchVehicle>() == null) {
				obstacle.gameObject.AddComponent<ScaleToMatchVehicle>();
			}
		}
	}
	
	/// <summary>
	/// Non-bus vehicles just descend. A node registers under every DoorType whose name it starts
	/// with after the prefix, so it can match more than one type when one type name is a prefix of
	/// another. Returning true still walks the door children.
	/// </summary>
	private bool processDoors(Bus bus, Transform parent) {
		if (bus == null)
			return true;
		
		var values = Enum.GetValues(typeof(Bus.DoorType)) as Bus.DoorType[];
		foreach(var type in values) {
			if(parent.name.StartsWith(doorsPrefix + type.ToString())) {
				registerDoors(bus, parent, type);
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Each direct child is one door. Its "_Open" child marks the open pose; when that is missing
	/// the child itself is used and a warning is logged.
	/// </summary>
	private void registerDoors(Bus bus, Transform parent, Bus.DoorType type) {
		foreach(Transform child in parent) {
			Transform openmarker = HelperFunctions.findChildWithSuffix("_Open", child);
			
			if(openmarker == null) {
				openmarker = child;
				Debug.LogWarning(name + ": Door " + child.name + " has no open position specified (wrong name?)", gameObject);
			}
			
			// add rigidbodies to doors as rigidpart so we don't get huge fps drops using mesh colliders
			var rb = child.gameObject.GetComponent<Rigidbody>();
			if (rb == null)
				rb = child.gameObject.AddComponent<Rigidbody>();
			
			// make kinematic so the mesh collider does not move with the door rigidbody
			rb.isKinematic = true;
			
			bus.registerDoor(child, parent, openmarker, type);
		}
	}

    /// <summary>
    /// Keys are prefixes of the locator name without "Locator_". Every matching key runs, so
    /// "Locator_DoorEmergencyLever" fires both the "Door" and the "DoorEmergencyLever" handlers.
    /// </summary>
    private void registerAllLocatorProcessors() {
        _locatorProcessors = new Dictionary<string, Action<Vehicle, Transform>>(){
            {"CruiseControl",(veh,loc) => createElementAtLocator(cruiseControlPrefabs, loc)},
            {"EngineToggle", (veh,loc) => createElementAtLocator(engineTogglePrefabs, loc)},
            {"Ignition", (veh,loc) => createElementAtLocator(ignitionPrefabs, loc)},
            {"DriverSeat", (veh,loc) => {veh.driverSeatCenter = loc;}},
            {"CenterOfMass", (veh,loc) => {veh.centerOfMass = loc;}},
            {"Door", locator_doors},
            {"DoorEmergencyLever", (veh,loc) => createElementAtLocator(doorEmergencyLeverPrefabs, loc)},
            {"BusstopBrakes", (veh,loc) => createElementAtLocator(busstopBrakeTogglePrefab, loc)},
            {"VehicleEnter",locator_vehicleEnter},
            {"SteeringWheel", locator_steeringWheel},
		    {"KneelingToggle", (veh,loc) => createElementAtLocator(kneelingTogglePrefabs, loc)},
		    {"GearShift", locator_gearShift},
		    {"LightToggle", locator_lightToggle},
		    {"LightSource", locator_lightSource},
		    {"Handbrake", (veh,loc) => createElementAtLocator(handbrakePrefabs, loc)},
		    {"LightSwitch", (veh,loc) => createElementAtLocator(lightSwitchPrefabs, loc)},
		    {"SpotLight", locator_spotlight},
		    {"SideLight_Light", (veh,loc) => createElementAtLocator(sideLightPrefabs, loc)},
		    {"ReverseLight_Light", (veh,loc) => createElementAtLocator(reverseLightPrefabs, loc)},
		    {"BrakeLight", locator_brakeLight},
            {"IndicatorLight", locator_indicatorLight},
            {"IndicatorLever", (veh,loc) => createElementAtLocator(indicatorLeverPrefabs, loc)},
            {"SpeedObserver", (veh,loc) => createElementAtLocator(speedMeterPrefabs, loc)},
            {"RPMObserver", (veh,loc) => createElementAtLocator(rpmMeterPrefabs, loc)},
		    {"PassengerMoveTree", locator_passengerMoveTree},
            {"WarningLight", (veh,loc) => createElementAtLocator(warningLightButtonPrefabs, loc)},
            {"Mirror", locator_mirror},
		    {"Tablet", (veh,loc) => createElementAtLocator(tabletPrefabs, loc)},
		    {"ControlLight", (veh,loc) => createElementAtLocator(controlLightPrefabs, loc)},
		    {"AirCondition", (veh,loc) => createElementAtLocator(airConditionPrefabs, loc)},
		    {"WiperLever", (veh,loc) => createElementAtLocator(wiperLeverPrefabs, loc)},
		    {"WindscreenWiper", locator_windscreenWiper},
		    {"RampToggle", locator_rampToggle},
		    {"BusRamp", locator_ramp},
		    {"BusRadio", (veh,loc) => createElementAtLocator(busRadioPrefabs, loc)},
            {"Cashier", (veh,loc) => createElementAtLocator(cashierPrefabs, loc)},
            {"LedMatrixPanel", (veh,loc) => createElementAtLocator(ledMatrixPanelPrefabs, loc)},
            {"PassengerCashierPos", (veh,loc) => {
                // Only buses keep a cashier position; other vehicles ignore this locator.
                Bus b = veh as Bus;
                if (b != null) {
                    b.setCashierTransform(loc);
                }
            }},
            {"BendyBusRear", (veh,loc) => _bendyBusLoc.Add(loc)}
        };
    }

    /// <summary>
    /// Replace strips every occurrence of the prefix, not only the leading one. Each handler runs
    /// in its own try block, so one that throws, for example on a null instance, is logged and the
    /// rest still run.
    /// </summary>
    private bool processLocator(Vehicle veh, Transform loc) {
        if (_locatorProcessors == null) {
            registerAllLocatorProcessors();
        }

        string name = loc.name.Replace(locatorPrefix, string.Empty);
        foreach(var item in _locatorProcessors) {
            // An empty key would match every name through StartsWith, so it is skipped.
            if(item.Key == string.Empty) {
                continue;
            }

            try {
                // this will return all elements in the dictionary which keys the location starts with
                // e.g. 'Locator_KneelingTogglePitch' will return all with key 'KneelingToggle'
                if (name.StartsWith(item.Key)) {
                    item.Value(veh, loc);
                }
            } catch(Exception e) {
                Debug.LogError("Exception when processing locator " + loc.name + ": " + e.Message + " | \n" + e.StackTrace, loc);
            }
        }

        return true;
    }
    
    /// <summary>
    /// The spotlight prefab is always created; a "_Light" marker in the name decides whether its
    /// observer drives a real light.
    /// </summary>
    private void locator_spotlight(Vehicle veh, Transform loc) {
        // create light with spotlight observer. Check _Light to find out if it is a lightsource
        var obj = createElementAtLocator(spotLightPrefabs, loc);
        VehLightObserver obs = obj.GetComponent<VehLightObserver>();
        obs.useLight(loc.name.Contains("_Light"));
    }
	
	/// <summary>
	/// The optional rear side light is added first, and the brake light's observer is then told to
	/// use a light when the name contains "_Light".
	/// </summary>
	private void locator_brakeLight(Vehicle veh, Transform loc) {
		GameObject instance = createElementAtLocator(brakeLightPrefabs, loc);
		if(rearSideLightOnBrakeLights != null) {
			createElementAtLocator (rearSideLightOnBrakeLights, loc);
		}

		// check if this is a lightsource and attach the observer
		VehBrakeLightObserver obs = instance.GetComponent<VehBrakeLightObserver>();
		obs.useLight(loc.name.Contains("_Light"));     
		
	}

	/// <summary>
	/// Along with the steering wheel, this locator also gets a horn toggle from
	/// hornSoundTogglePrefab.
	/// </summary>
	void locator_steeringWheel (Vehicle veh, Transform loc){
		VehicleExtraVisuals v = veh.getCarVisuals();
		v.setSteeringWheel(loc); 
		createElementAtLocator(hornSoundTogglePrefab, loc);
	}

	/// <summary>
	/// Adds the observer to the locator itself, not to a prefab; it needs "_Lever" and "_Target"
	/// children, and an error is logged if either is missing.
	/// </summary>
	void locator_windscreenWiper(Vehicle veh, Transform loc){
		var w = loc.gameObject.AddComponent<WindowWiperObserver>();
		w.lever = HelperFunctions.findChildWithPrefix("_Lever", loc);
		w.maxPos = HelperFunctions.findChildWithPrefix("_Target", loc);
		
		if( w.lever == null || w.maxPos == null ) {
			Debug.LogError(loc + ": Vehicle has a windscreen wiper locator, but not the necessary '_Lever' and '_Target' children!", veh.gameObject);
		}
	}

	/// <summary>
	/// Built like the wiper: the observer is added to the locator, which needs "_Lever" and
	/// "_Target" children.
	/// </summary>
	void locator_ramp(Vehicle veh, Transform loc){
		var ramp = loc.gameObject.AddComponent<BusRampObserver>();
		ramp.lever = HelperFunctions.findChildWithPrefix("_Lever", loc);
		ramp.maxPos = HelperFunctions.findChildWithPrefix("_Target", loc);
		
		if( ramp.lever == null || ramp.maxPos  == null ) {
			Debug.LogError(loc + ": Vehicle has a ramp locator, but not the necessary '_Lever' and '_Target' children!", veh.gameObject);
		}
	}

	/// <summary>
	/// Driver and camera targets are found by suffix under the locator; a prefab without
	/// BusRampFloorInteractor is left as it is.
	/// </summary>
	void locator_rampToggle(Vehicle veh, Transform loc) {
		var inst = createElementAtLocator(rampTogglePrefabs, loc);
		if ( inst != null) {
			var r = inst.GetComponentInChildren<BusRampFloorInteractor>();
			if(r) {
				r.setDriverTarget(HelperFunctions.findChildWithSuffix("_DriverTarget", loc));
				r.setCamTarget(HelperFunctions.findChildWithSuffix("_CameraTarget", loc));
			}
		}
	}
	
	/// <summary>
	/// Example: "Locator_GearShift_N_var1_" uses gearShiftButtonNPrefabs[1];
	/// "Locator_GearShift_var1_" falls through to gearShiftPrefabs[1].
	/// </summary>
	void locator_gearShift(Vehicle veh, Transform loc){
		string name = loc.name.Replace(locatorPrefix, string.Empty);
		if (name.StartsWith ("GearShift_R")) {
			createElementAtLocator (gearShiftButtonRPrefabs, loc);
		} else if (name.StartsWith ("GearShift_N")) {
			createElementAtLocator (gearShiftButtonNPrefabs, loc);
		} else if (name.StartsWith ("GearShift_D")) {
			createElementAtLocator (gearShiftButtonDPrefabs, loc);
		} else {
			createElementAtLocator (gearShiftPrefabs, loc);
		}	
	}

    /// <summary>
    /// Example: "Locator_LightToggle_Passenger" leaves "_Passenger" and picks Passenger. The last
    /// enum value that matches wins, and None creates no switch.
    /// </summary>
    void locator_lightToggle(Vehicle veh, Transform loc) {
        string name = loc.name.Replace(locatorPrefix + "LightToggle", string.Empty);
        Bus.LightGroup group = Bus.LightGroup.None;
        var values = Enum.GetValues(typeof(Bus.LightGroup)) as Bus.LightGroup[];
        foreach (var val in values) {
            if (name.StartsWith("_" + val.ToString())) {
                group = val;
            }
        }

        if (group != Bus.LightGroup.None) { // create a switch
            GameObject inst = createElementAtLocator(lightTogglePrefabs, loc);
            var inter = inst.GetComponent<LightToggleInteractor>();
            if (inter != null) {
                inter.affectedLightGroup = group;
            }
        }
    }

    /// <summary>
    /// Parsed like locator_lightToggle, but only Cashier, Passenger and Cockpit produce a light;
    /// any other group creates nothing.
    /// </summary>
    void locator_lightSource(Vehicle veh, Transform loc) {
        string name = loc.name.Replace(locatorPrefix + "LightSource", string.Empty);
        Bus.LightGroup group = Bus.LightGroup.None;
        var values = Enum.GetValues(typeof(Bus.LightGroup)) as Bus.LightGroup[];
        foreach (var val in values) {
            if (name.StartsWith("_" + val.ToString())) {
                group = val;
            }
        }
        
        if (group != Bus.LightGroup.None) { // create a light source
            switch (group) {
            case Bus.LightGroup.Cashier:
                createElementAtLocator(cashierLightPrefabs, loc);
                break;
            case Bus.LightGroup.Passenger:
                createElementAtLocator(passengerLightPrefabs, loc);
                break;
            case Bus.LightGroup.Cockpit:
                createElementAtLocator(cockpitLightPrefabs, loc);
                break;
            default:
                break;
            }
        }
    }

	/// <summary>
	/// The "_Target" child becomes the driver's exit point. The warning is also logged when the
	/// prefab has no EnterVehicleInteractor.
	/// </summary>
	void locator_vehicleEnter(Vehicle veh, Transform loc){
		var enter = createElementAtLocator(vehicleEnterPrefabs, loc);
		var inter = enter.GetComponent<EnterVehicleInteractor>();
		var exit = HelperFunctions.findChildWithPrefix("_Target", loc);
		if (inter != null && exit != null) {
			inter.driverExitPoint = exit;
		} else {
			Debug.LogWarning (loc.name + " has no child with name '_Target' which specifies the exit position", loc.gameObject);
		}
	}

    /// <summary>
    /// Looks for "Door" followed by a DoorType name, with the last match winning; None creates no
    /// opener.
    /// </summary>
    void locator_doors(Vehicle veh, Transform loc) {
        string name = loc.name.Replace(locatorPrefix, string.Empty);
        // test if we have a complete door with door opener and open trigger
        Bus.DoorType type = Bus.DoorType.None;
        var values = Enum.GetValues(typeof(Bus.DoorType)) as Bus.DoorType[];
        foreach (var val in values) {
            if (name.StartsWith("Door" + val.ToString())) {
                type = val;
            }
        }

        if (type != Bus.DoorType.None) { // create a door opener
            GameObject inst = createElementAtLocator(doorOpenerPrefabs, loc);
            var dopen = inst.GetComponent<BusDoorInteractor>();
            if (dopen != null) {
                dopen.affectedDoors = type;
            }
        }
    }

	/// <summary>
	/// Example: "Locator_IndicatorLight_Left_Light" gives a left indicator with a light. A name
	/// with both "_Left" and "_Right", or with neither, is skipped.
	/// </summary>
	void locator_indicatorLight(Vehicle veh, Transform loc){
		var bRight = loc.name.Contains("_Right");
		var bLeft = loc.name.Contains("_Left");
		
		if (bRight == bLeft)
			return; // this indicator is not on the left OR right side
		
		GameObject inst = createElementAtLocator(indicatorLightPrefabs, loc);
		var obs = inst.GetComponent<IndicatorLightObserver>();
		obs.leftIndicator = bLeft;
		obs.setMesh(inst.transform);
        obs.useLight(loc.name.Contains("_Light"));
    }

    /// <summary>
    /// Non-bus vehicles ignore passenger move trees.
    /// </summary>
    private void locator_passengerMoveTree(Vehicle veh, Transform loc) {
        var bus = veh as Bus;
        if (bus) {
            bus.addPassengerMoveTree(loc);
        }
    }

    /// <summary>
    /// Only locators with their own MeshRenderer get a mirror. "Left" is checked before "Right",
    /// and a name with neither becomes MIDDLE. The interactor is parented to the locator, which now
    /// sits under the mirror instance.
    /// </summary>
    private void locator_mirror(Vehicle veh, Transform loc) {
        var r = loc.GetComponent<MeshRenderer>();
        if (r == null) {
            return;
        }

        var mesh = createElementAtLocator(mirrorMeshPrefab.gameObject, loc);
        var mirror = mesh.GetComponent<VehicleMirrorMesh>();
        mirror.init(r, loc.name.Contains("Left") ? MirrorType.LEFT : (loc.name.Contains("Right") ? MirrorType.RIGHT : MirrorType.MIDDLE));

        if (loc.name.Contains("_Interactible")) { // make interactible with areaInteractor
            var areaInteractor = Instantiate(mirrorInteractor, mirror.transform.position, mirror.transform.rotation) as GameObject;
            areaInteractor.transform.parent = loc.transform;
        }
    }

	/// <summary>
	/// Scans "_var0_", "_var1_" and so on up to Count-1, and the first index found wins. Example:
	/// "Locator_Handbrake_var2_" with three prefabs picks index 2, but with two prefabs index 2 is
	/// never tested, so index 0 is used. The trailing underscore keeps "_var1_" from matching
	/// "_var10_".
	/// </summary>
	private GameObject createElementAtLocator(List<GameObject> prefabs, Transform loc){
		var ind = 0;
		for (int i = 0; i < prefabs.Count; i++) {
			string val = "_var" + i + "_";
			if(loc.name.Contains(val)){
				ind = i;
				break;
			}		
		}
		
		if ( prefabs.Count <= ind || ind < 0) {
			Debug.LogError("Was unable to instantiate prefab with index " + ind + " at locator "+loc.name);
			return null;
		}
		return createElementAtLocator(prefabs[ind], loc);
	}

	/// <summary>
	/// Example: locator scale (2,1,1) and prefab scale (0.5,0.5,0.5) give (1,0.5,0.5). The instance
	/// takes the locator's old parent and the locator becomes its child, so later lookups under the
	/// locator still work.
	/// </summary>
	private GameObject createElementAtLocator(GameObject prefab, Transform loc){
		GameObject instance = Instantiate(prefab, loc.position, loc.rotation) as GameObject;
		var scale = instance.transform.localScale;
		for (int i = 0; i < 3; i++) {
			scale[i] *= loc.localScale[i];
		}
		instance.transform.localScale = scale;
		instance.transform.parent = loc.parent;
		loc.parent = instance.transform;
		
		return instance;
    }

    /// <summary>
    /// The name after "Collider_" is split on '_': token 0 is a layer name, token 1 a physic
    /// material name, and later tokens are attributes. Example: "Collider_Default_metal_box" gets
    /// layer Default, material "metal" and a box collider. A node without a MeshFilter, or with an
    /// unknown layer, is left untouched and walked into.
    /// </summary>
    private bool processCollider(Vehicle veh, Transform coll) {
        var orgMesh = coll.GetComponent<MeshFilter>();
        if (orgMesh == null) return true;
        
        var info = coll.name.Replace(colliderPrefix, string.Empty).Split('_');
        var layer = LayerMask.NameToLayer(info[0]);
        if (layer < 0)
            return true;

        coll.gameObject.layer = layer;
        Collider newColl = null;
		if (hasAttribute(info, "box")) { // has box attribute
			newColl = coll.gameObject.GetComponent<BoxCollider>();
			if (newColl == null)
				newColl = coll.gameObject.AddComponent<BoxCollider>();
        } else {
            var mesh = coll.gameObject.GetComponent<MeshCollider>();
            if (mesh == null)
                mesh = coll.gameObject.AddComponent<MeshCollider>();
            
            mesh.sharedMesh = orgMesh.sharedMesh;
            newColl = mesh;
            // The mesh collider is made convex.
            mesh.convex = true;
        }

		var lmask = Layers.Start();
		// Colliders on interactible layers become triggers, which also exempts them from the
		// default material below.
		if ( lmask.AddInteractibles().contains(layer) ) {
			newColl.isTrigger = true;
		}
		
        if (info.Length > 1) {
            // lower case it just to be sure!
            info[1] = info[1].ToLower();
            // info[1] is lower-cased above, so both sides compare in lower case and "Metal" finds
            // a material named "metal".
            PhysicMaterial m = possiblePhysicMaterials.Find(x => { return x.name.ToLower() == info[1]; });
            if (m != null)
                newColl.sharedMaterial = m;
        }

        if (newColl.sharedMaterial == null && !newColl.isTrigger) {
            newColl.sharedMaterial = defaultColliderMaterial;
            Debug.LogWarning(newColl.name + " has no valid information about what material to use! Please add that information to its name!", newColl.gameObject);
        }

        // The collider node is only a shape source, so its renderer is hidden rather than
        // destroyed.
        if (coll.GetComponent<Renderer>())
            coll.GetComponent<Renderer>().enabled = false;

        veh.registerVehicleCollider(newColl);

        // Returning false stops the walk from descending into a node that now has a collider.
        return false;
    }

    /// <summary>
    /// Starts at index 2, so the layer and material tokens never count as attributes, and the
    /// comparison ignores case.
    /// </summary>
    private bool hasAttribute(string[] info, string attr) {
        for(int i = 2; i < info.Length; ++i) {
            // case-insensitive string comparison
            if(info[i].Equals(attr, StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
        }

        return false;
    }
}
