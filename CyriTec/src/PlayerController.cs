using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Rewired;

public class PlayerController : GameMainState, GARRETRAFriendSingleton<VoiceOverSystem>.Friend, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<CoroutineExecutor>.Friend
{
	public Driver driverPrefab;
	public AIDirector aiDirector;
	[Tooltip("References the allEnvironmentSounds folder. It is turned off while not ingame.")]
	public GameObject allEnvironmentSounds; //references the allEnvironmentSounds-folder. It is turned off while not ingame.


	private InputBehavior _mainInputBehavior;
	private Puppet _currentInputTarget;
	private InputBehavior _lastFirstBehavior;

	private Driver _driver;
	private bool _activeState;
	private bool _ghostCam;
	private bool _lastFrameOverlayOpen;
	private float _timeRouteCompleted;

	//This stores all streets that are within the TrafficDirector's player proximity distance.
	//It contains all streets we are close to, grouped by their intersection distance to the players street.
	private PlayerController.StreetNodesCloseToPlayer _playerCloseNodes;

	private List<AudioSource> _ambientAudio = new List<AudioSource>();

	private List<FunMissionController> _funMissions = new List<FunMissionController>();
	private FunMissionController _selectedFunMission;
	public float funMissionProbability = 0.3f;

	/// <summary>
	/// Shared by all instances. fetchInputDrivingBehavior always returns the single entry.
	/// </summary>
	private static List<VehicleInputBehavior> _drivingBehaviors = new List<VehicleInputBehavior>() {
			new VehicleInputBehavior()
	};
	static InputBehavior _characterBehavior = new DriverInputBehavior();

	public static VehicleInputBehavior fetchInputDrivingBehavior()
	{
		return _drivingBehaviors[0];
	}

	public static InputBehavior getCharacterBehavior()
	{
		return _characterBehavior;
	}

	public Vector3 getPlayerPosition()
	{
		return _driver.getPosition();
	}

	// bind to main player input and let him swtichh inbetween seats and characters
	public void setInputTarget(Puppet p, InputBehavior behavior)
	{
		// Re-targeting the same puppet does nothing, even if a different behavior is passed.
		if (_currentInputTarget == p)
			return;

		// The old target loses its behavior before the switch. Passing null leaves no input
		// target, and _mainInputBehavior keeps its last value.
		if (_currentInputTarget != null)
			_currentInputTarget.removeBehavior(_mainInputBehavior);

		_currentInputTarget = p;

		if (_currentInputTarget != null)
		{
			_mainInputBehavior = behavior;
			_currentInputTarget.addBehavior(_mainInputBehavior);
		}
	}

	//Used by TimeBasedCharacterControl
	public InputBehavior getLeadingInputBehavior()
	{
		if (_currentInputTarget == null)
			return null;

		return _currentInputTarget.getFirstBehavior() as InputBehavior;
	}

	private void enableDriverAudioListener(bool enable)
	{
		if (enable)
			QuadaTixListener.setParent(_driver.headTransform);
		else if (GARRETRASingleton<QuadaTixListener>.inst)
			QuadaTixListener.unparent();
	}

	//Used by TrafficDirector
	public void playerStreetChanged(Street street, float onStreetForwardFactor)
	{
		_playerCloseNodes.updateNodes(street,onStreetForwardFactor);
	}//END public void playerStreetChanged(street, onStreetForwardFactor)

	public bool hasPlayerCloseNodes() { return _playerCloseNodes.hasNodes(); }
	public IList<List<SpawnNode>> getPlayerCloseNodes() { return _playerCloseNodes.getAllNodes(); }
	public IList<List<Street>> getPlayerCloseStreets() { return _playerCloseNodes.getAllStreets(); }

	//-----------------------------------------------------------
	//PUBLIC MEMBER FUNCTIONS -even inherited - IN ORDER OF USE:
	//-----------------------------------------------------------

	protected override void onAwake()//The "first" Awake - it's different from FSM's onAwake() which gets called when you enter!
	{
		_driver = UnityEngine.Object.Instantiate(driverPrefab);
		Registry.player = _driver;
		enableDriverAudioListener(false);

		_ambientAudio.AddRange(UnityEngine.Object.FindObjectsOfType<AudioSource>());
		// Sources tagged AudioAlwaysActive are dropped so muting never touches them. The i--
		// re-checks the element that RemoveAt shifted into slot i.
		for (int i = 0; i < _ambientAudio.Count; i++)
			if (_ambientAudio[i].tag == "AudioAlwaysActive")
				_ambientAudio.RemoveAt(i--);
		muteAmbientAudio(true);

		_playerCloseNodes = new PlayerController.StreetNodesCloseToPlayer(aiDirector);

		_funMissions.AddRange(UnityEngine.Object.FindObjectsOfType<FunMissionController>());
	}//END protected override void onAwake()

	public override void onEntry(IGarretraFSMState from)
	{
		// workaround for not yet perfected cleanup - more memory usage, lower framerates
		Resources.UnloadUnusedAssets();
		GC.Collect();

		CameraEffects.clearAllEffects();

		Registry.inManagementMode = false;
		_activeState = true;
		_timeRouteCompleted = 0f;

		Registry.player = _driver;
		enableDriverAudioListener(true);
		setInputTarget(_driver, _characterBehavior);
		muteAmbientAudio(false);
		// During the tutorial the quick start, the notepad camera reset and the fun mission setup
		// are all skipped.
		if (Registry.Tutorial.doingTutorial)
			return;

		//use only first time
		if (Registry.Session.quickStart && !(from is NotepadStateController))
		{
			quickStart();
		}

		//if coming from the notepad, reset everything that was tread by the notepad.
		if (from is NotepadStateController)
		{
			// Snaps the smoothed camera pivots so the view does not drift in from where it was
			// before the notepad opened.
			_characterBehavior.resetCameraTransition();
			((DriverInputBehavior)_characterBehavior).updateSmoothedPivotNow(_driver);

			fetchInputDrivingBehavior().resetCameraTransition();

			if (_driver.getDrivenVehicle() != null)
				fetchInputDrivingBehavior().updateSmoothedPivotNow(_driver.getDrivenVehicle());
		}

		// Reset the Fun Missions
		if (from is CompanyManagementController)
		{
			// All trigger NPCs are hidden first, then one is picked at random and moved to the
			// garage's spot. It is shown with funMissionProbability; at 0.3 that is a 30% chance.
			// The int Range excludes Count, so the index stays valid.
			foreach (FunMissionController fmc in _funMissions)
				fmc.getTriggerNPC().SetActive(false);
			CompanyGarage currentGarage = Registry.Session.activeRoute.getStartingGarage();
			if (_funMissions.Count > 0)
			{
				_selectedFunMission = _funMissions[UnityEngine.Random.Range(0, _funMissions.Count)];
				_selectedFunMission.getTriggerNPC().transform.position = currentGarage.funMissionTransform.position;
				_selectedFunMission.getTriggerNPC().transform.rotation = currentGarage.funMissionTransform.rotation;
				if (UnityEngine.Random.Range(0f, 1f) < funMissionProbability)
					_selectedFunMission.getTriggerNPC().SetActive(true);
			}
		}
	}//END public override void onEntry(IGarretraFSMState from)

	public void quickStart()
	{
		// Needs at least one spawned bus and always takes the first.
		StartCoroutine(quickStartProcessCo(Registry.spawnedBusses[0]));
	}//END public void quickStart()

	IEnumerator quickStartProcessCo(Bus bus)
	{
		// Boarding and the bus setup happen on the next frame, not in the caller's frame.
		yield return null; // aaaand wait

		_driver.boardVehicle(bus, _driver.getDrivingBehavior());
		bus.setIgnitionState(bus.getIgnitionMaxState());
		bus.setEngineRunning(true);
		bus.setVehicleLightState(Bus.LightState.TakingControlLights);
		bus.setPermaHandbrakeInput(0);
		bus.setBusstopBrake(true);
		bus.setGear(Vehicle.Gears.D);
		bus.turnLightsOn(Bus.LightGroup.Cashier,true);
		bus.turnLightsOn(Bus.LightGroup.Cockpit,true);
		bus.turnLightsOn(Bus.LightGroup.Passenger,true);

		// The camera transition starts 1.5 units above the driver seat, looking along the bus.
		_mainInputBehavior.setCameraTransitionData(bus.getDriverSeatPosition() + 1.5f * Vector.Up, bus.getForwardDirection());
	}

	public override void onUpdate()
	{
		if (InputSetup.GetButtonDown("Change Camera-Mode"))
		{
			// Only toggles between first and third person. Any other mode is left as it is.
			switch (CustomSettings.data.cameraMode)
			{
				case CustomSettings.Settings.CameraMode.FirstPerson:
					CustomSettings.data.cameraMode = CustomSettings.Settings.CameraMode.ThirdPerson;
					break;
				case CustomSettings.Settings.CameraMode.ThirdPerson:
					CustomSettings.data.cameraMode = CustomSettings.Settings.CameraMode.FirstPerson;
					break;
			}
		}

		if (Registry.Session.routeCompleted)
		{
			_timeRouteCompleted += Time.deltaTime;

			// Confirm ends a finished route outside the tutorial. The demo also ends it
			// automatically 7 seconds after completion.
			if ((!Registry.Tutorial.doingTutorial && InputSetup.GetButtonDown("Confirm")) || (Config.data.isDemoVersion && _timeRouteCompleted > 7f))
			{
				quickEnd();
			}
		}

		if (Config.data.enableDevShortcuts)
		{
			if (Input.GetKeyDown(KeyCode.F12))
			{
				_ghostCam = !_ghostCam;
			}

			// Runs every frame while dev shortcuts are enabled, not only when F12 is pressed.
			if (_ghostCam)
			{
				if (!Registry.TrailerOptions.ghostCamControls)
					setInputTarget(null, null);
				QuadaTixListener.setParent(GARRETRACamera.main);
			}
			else
			{
				setInputTarget(_driver, _characterBehavior);
				enableDriverAudioListener(true);
			}

			if (Input.GetKeyDown(KeyCode.F3))
			{
				quickStart();
			}

			if (Input.GetKeyDown(KeyCode.F6))
			{
				Bus currentBus = Registry.player.getDrivenVehicle() as Bus;
				if ( currentBus != null && Registry.Session.activeRoute != null && Registry.Session.activeRoute.isNextStopAvailable())
				{
					BusRouteRuntime.RouteStop nextStop = Registry.Session.activeRoute.getNextStop();
					// Places the bus 35 units before the stop, against the stop's forward factor.
					// For a stop at 200 with factor 1 that gives 165; with factor -1 it gives 235.
					float desiredOnStreetDistance = nextStop.busstop.getOnStreetDistance() - nextStop.busstop.getOnStreetForwardFactor() * 35f;
					currentBus.setPosition(nextStop.busstop.getOnStreet().samplePosition(desiredOnStreetDistance),nextStop.busstop.getOnStreet().sampleTangent(desiredOnStreetDistance));
					// Called after setPosition so the bus is re-aligned to the street at its new
					// position.
					currentBus.resetToStreet();
				}
			}
		}

		if (GARRETRASingleton<DialogueManager>.inst.isDialogActive())
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;

			// Edge detection with _lastFrameOverlayOpen: input is released only on the frame a
			// dialog opens and restored only on the frame it closes.
			if (!_lastFrameOverlayOpen)
			{
				// set main driver input target at the beginning of overlay writing to control banner & notepad
				setInputTarget(null, null);
			}
		}
		else if (_lastFrameOverlayOpen)
		{
			// set main driver input target back when overlay is off
			setInputTarget(_driver, _characterBehavior);
		}

		_lastFrameOverlayOpen = GARRETRASingleton<DialogueManager>.inst.isDialogActive();
	}//END public override void onUpdate()

	public override void onExit()
	{
		_activeState = false;
		enableDriverAudioListener(false);
		setInputTarget(null, null);
		muteAmbientAudio(true);
		DriverInputBehavior.updateInteractibleHints(false, null, 1f);
	}//END public override void onExit()

	private void quickEnd()
	{
		_timeRouteCompleted = 0f;

		Registry.Session.quickEnd = true;
		if (!Config.data.isDemoVersion)
		{
			GARRETRASingleton<GameSessionManager>.inst.switchToCompanyManagement();
		}
		else
		{
			// The demo silences all voice-over before switching to the notepad.
			GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).abortAllDialogs(int.MaxValue);
			GARRETRASingleton<GameSessionManager>.inst.switchToNotepad(NotepadStateController.Tab.CurrentRun);
		}
	}//END private void quickEnd()

	//--------------------------
	// Drawing debug information
	private void OnDrawGizmosSelected()
	{
		if (_playerCloseNodes == null)
			return;

		// One colour per search depth: 0 green, 1 yellow, deeper gray.
		for (int i = 0; i < _playerCloseNodes.getAllNodes().Count; i++)
		{
			switch (i)
			{
				case 0: Gizmos.color = Color.green; break;
				case 1: Gizmos.color = Color.yellow; break;
				default: Gizmos.color = Color.gray; break;
			}

			List<SpawnNode> streetNodes = _playerCloseNodes.getAllNodes()[i];

			foreach (SpawnNode nd in streetNodes)
			{
				Vector3 nodeWorldPosition = GARRETRASingleton<StreetSystem>.inst.getStreetNode(nd.streetID, nd.nodeID);
				Vector3 nodeWorldTangent = GARRETRASingleton<StreetSystem>.inst.getStreetNodeTangent(nd.streetID, nd.nodeID);

				Gizmos.DrawSphere(nodeWorldPosition, 3f);
				nodeWorldPosition.y = nodeWorldPosition.y + 3f;
				// The line points along the tangent times fwdToPlayer, so a node with factor 0
				// draws no visible line.
				Gizmos.DrawLine(nodeWorldPosition, nodeWorldPosition + (5f * nodeWorldTangent * nd.fwdToPlayer));
			}
		}
	}//END private void OnDrawGizmosSelected()

	//--------------------------
	protected void FixedUpdate()
	{
		// In first person the camera is also updated at the physics rate, in addition to
		// LateUpdate.
		if (CustomSettings.data.cameraMode == CustomSettings.Settings.CameraMode.FirstPerson)
			updatePlayerCamera(_currentInputTarget != null ? _currentInputTarget.getFirstBehavior() as InputBehavior : null);
	}

	//---------------------------------------------------
	//UPDATES GAME CAMERA TO LOOK AT PLAYER AT CORRECT TIME:
	protected void LateUpdate()
	{
		if (!_activeState)
			return;

		InputBehavior firstBehavior = (_currentInputTarget != null ? _currentInputTarget.getFirstBehavior() as InputBehavior : null);

		// if the first behavior changed in this frame, the camera transition data of the current behavior needs to be set to the ones of the previous behavior
		if (_lastFirstBehavior != firstBehavior && firstBehavior != null && _lastFirstBehavior != null)
			firstBehavior.setCameraTransitionData(_lastFirstBehavior.getCameraPosition(), _lastFirstBehavior.getCameraDirection());

		_lastFirstBehavior = firstBehavior;
		// Interaction hints are hidden whenever the leading behavior is not the walking driver.
		if (!(firstBehavior is DriverInputBehavior))
			DriverInputBehavior.updateInteractibleHints(false, null, 1f);

		updatePlayerCamera(firstBehavior);
	}//END protected void LateUpdate()

	private void updatePlayerCamera(InputBehavior firstPlayerBehavior)
	{
		// controls cinematic smoothed camera transition specifically for bus, which already drives a cinematic smoothed goal behind it when moving
		// this function should always be called on update frames, even when not having a player control it (ghost cam), to avoid the data filling up completely and beginning again at camera switch

		if (firstPlayerBehavior != null)
			firstPlayerBehavior.updateCameraFor(_currentInputTarget);

		Camera ourCamera = GARRETRACamera.main;
		// With the ghost cam the camera transform is left to ghostCamControls. updateCameraFor
		// above still runs, as the comment above it requires.
		if (!_ghostCam)
		{
			if (ourCamera != null && firstPlayerBehavior != null && _currentInputTarget != null)
			{
				Transform camTransform = ourCamera.transform;
				camTransform.position = firstPlayerBehavior.getCameraPosition();

				camTransform.forward = firstPlayerBehavior.getCameraDirection();
			}
		}
		else
		{
			ghostCamControls(ourCamera);
		}
	}

	private void muteAmbientAudio(bool mute)
	{
		for (int i = 0; i < _ambientAudio.Count; i++)
		{
			// Destroyed sources are pruned here. i-- re-checks the shifted element.
			if (_ambientAudio[i] == null)
				_ambientAudio.RemoveAt(i--);
			else
				_ambientAudio[i].enabled = !mute;
		}
		if (allEnvironmentSounds) allEnvironmentSounds.SetActive(!mute); //root folder of the environment sounds. turn off if not ingame.
	}

	//---------------------------------
	private void ghostCamControls(Camera cam)
	{
		if (cam == null)
			return;

		if (!_ghostCam)
			return;

		float forwardInput = InputSetup.getExponentialAxis(InputSetup.ExpAxis.lateral);
		HelperFunctions.ghostCamControls(
				cam,
				new Vector2(
					InputSetup.GetAxis("LookX"),
					InputSetup.GetAxis("LookY")
					),
				InputSetup.GetAxis("Scroll"),
				InputSetup.getExponentialAxis(InputSetup.ExpAxis.forward),
				forwardInput,
				InputSetup.GetButton("Right Indicator") ?
				 1f : InputSetup.GetButton("Left Indicator") ? -1f : 0f,
				InputSetup.GetButton("Action Cam"),
				-1f
				);

		// Space moves the driven vehicle, or the walking driver, to the camera, facing its
		// horizontal direction. A camera looking straight down gives a zero direction.
		if (Input.GetKeyDown(KeyCode.Space))
		{
			Vector3 dir = cam.transform.forward;
			dir.y = 0f;
			if (_driver.isDriving())
			{
				_driver.getDrivenVehicle().setPosition(cam.transform.position, dir.normalized);
			}
			else
			{
				_driver.setPosition(cam.transform.position);
				_driver.setForwardDirection(dir.normalized);
			}
		}
	}

	// -----------------------------
	// getter functions:
	public bool isGhostCamActive()
	{
		return _ghostCam;
	}

	public void disableFunMission()
	{
		// disable fun mission
		if (_selectedFunMission != null)
			_selectedFunMission.getTriggerNPC().SetActive(false);
	}

	public void abortFunMission()
	{
		if (_selectedFunMission != null)
			_selectedFunMission.stopMission();
	}

	public FunMissionController getSelectedFunMission()
	{
		return _selectedFunMission;
	}

	// holds and maintains all streets within a certain distance to the player
	public class StreetNodesCloseToPlayer
	{
		// assigned in class instantiation:
		public const int closeToPlayerSearchLevels = 3;
		public const int closeBehindPlayerSearchLevels = 2;
		private AIDirector _aiDirector;
		private bool _hasNodes;

		// assigned per update:
		private Vector3 _playerPos;
		private float _maxDistSqr;

		// read-only:
		private List<List<SpawnNode>> _nodes = new List<List<SpawnNode>>(closeToPlayerSearchLevels);
		private List<List<Street>> _streets = new List<List<Street>>(closeToPlayerSearchLevels);

		private class StreetStackElement
		{
			public Street street;
			public int depth;
			public float fwdToPlayer;
			public bool behindPlayer;

			public StreetStackElement(Street street, int depth, float fwdToPlayer, bool behindPlayer)
			{
				this.street = street; this.depth = depth; this.fwdToPlayer = fwdToPlayer; this.behindPlayer = behindPlayer;
			}

		}

		public StreetNodesCloseToPlayer(AIDirector aiDirector)
		{
			for (int i = 0; i < closeToPlayerSearchLevels; i++)
			{
				// Initial capacities only. Level i gets (1+i)*48 nodes and 1+6i streets, e.g. 144
				// and 13 at level 2.
				_nodes.Add(new List<SpawnNode>((1 + i) * 6 * 8));
				_streets.Add(new List<Street>(1 + i * 6));
			}
			_aiDirector = aiDirector;
			if (_aiDirector == null)
				Debug.LogWarning("AIDirector passed to StreetNodesCloseToPlayer was null!");
		}

		// instantiate once, reuse "readonly" for proformance:
		private static List<Street> _processedStreets = new List<Street>(32);
		private static Stack<StreetStackElement> _bfsStack = new Stack<StreetStackElement>(32);

		//--------------------------
		// STREET NODES CLOSE TO PLAYER:

		public bool hasNodes() { return _hasNodes; }
		public IList<List<SpawnNode>> getAllNodes() { return _nodes.AsReadOnly(); }
		public IList<List<Street>> getAllStreets() { return _streets.AsReadOnly(); }

		/// <summary>
		/// Updates the _nodes - list of all street nodes within broadphase range with street distance to player.
		/// it works by breadth-first-search with "cutoff" for backwards traveling
		/// </summary>
		/// <param name="street">The street the player is currently on.</param>
		/// <param name="onStreetForwardFactor">The forward factor the player has on this street (-1...1)</param>
		public void updateNodes(Street playerStreet, float onStreetForwardFactor)
		{
			// Cleared before the null check, so a null street leaves every level empty and
			// hasNodes false.
			foreach (List<SpawnNode> streetNodeList in _nodes)
			{
				streetNodeList.Clear();
			}
			_hasNodes = false;
			foreach (List<Street> streetList in _streets)
			{
				streetList.Clear();
			}
			if (playerStreet == null)
				return;

			_processedStreets.Clear();

			_playerPos = Registry.player.getPosition();
			// Comparing squared distances avoids a square root per node.
			_maxDistSqr = HelperFunctions.squared(_aiDirector.getTrafficDirector().playerProximityRadius);

			bfsStreetsAndCollectNodes(playerStreet, onStreetForwardFactor);

		}//END public void updateNodes(street,onStreetForwardFactor)

		private void bfsStreetsAndCollectNodes(Street playerStreet, float playerForwardFactor)
		{
			// BFS - STEP 1: initialize queue/stack

			_bfsStack.Clear();
			// The player's street starts at depth 0, with direction factor 0, and counts as not
			// behind.
			_bfsStack.Push(new StreetStackElement(playerStreet, 0, 0.0f, false));

			//This runs as long as there are still streets on the stack, AKA we are still within 3 intersections away from the player
			while (_bfsStack.Count > 0)
			{
				// BFS-STEP 2: fetch element
				// (street and depth of position are on stack)
				StreetStackElement current = _bfsStack.Pop();

				// BFS-STEP 3: check wether current street was already visited
				if (_processedStreets.Contains(current.street))
				{
					continue; // already visited, fetch next
				}
				// street not visited:
				_processedStreets.Add(current.street);

				// BFS-STEP 4: collect data/process street
				if (addNodesToSet(current))
				{
					_streets[current.depth].Add(current.street);
				}
				else
				{
					// Streets with no node in range are not expanded, which bounds the search by
					// the proximity radius.
					continue; // no node close to the player, fetch next
				}

				// BFS-STEP 5: end loop or add connected streets with depth to process:
				int searchDepth = current.depth + 1;
				if (searchDepth >= closeToPlayerSearchLevels)
				{
					continue; // fetch next
				}

				// ... add connected streets:
				Intersection intersection = Intersection.getAttachedIntersection(current.street, 1.0f);
				// On the player's own street, an end counts as behind depending on the sign of the
				// player's forward factor. Streets found further out inherit their parent's flag.
				addStreetsToStack(intersection, searchDepth, current.depth == 0 ? playerForwardFactor < 0 : current.behindPlayer);

				intersection = Intersection.getAttachedIntersection(current.street, -1.0f);
				addStreetsToStack(intersection, searchDepth, current.depth == 0 ? playerForwardFactor > 0 : current.behindPlayer);

			} // streets empty
		}//END private void bfsStreetsAndCollectNodes(street)

		private void addStreetsToStack(Intersection inter, int depth, bool behindPlayer)
		{
			// With closeBehindPlayerSearchLevels at 2, streets behind the player are only added at
			// depth 1.
			if (behindPlayer && (depth >= closeBehindPlayerSearchLevels))
			{
				return;
			}
			if (inter)
			{
				if (inter.connectedStreets == null)
					Debug.LogError("for some reason streets in intersection are not loaded:" + inter + " at depth:" + depth);

				foreach (Intersection.StreetInfo s in inter.connectedStreets)
				{
					// Skips streets that are already visited or already waiting on the stack. Both
					// checks scan linearly.
					if (!_processedStreets.Contains(s.street) && !HelperFunctions.Contains(_bfsStack,
							item => item.street == s.street
							)
					)
					{
						_bfsStack.Push(new StreetStackElement(
									s.street,
									depth,
									-s.outgoingForwardFactor, //We are searching backwards here. Add the correct values!
									behindPlayer
						));
					}
				}
			}
		}//END private void addStreetsToStack(intersection, depth)

		private bool addNodesToSet(StreetStackElement info)
		{
			// ignore oneways in wrong direction
			if (info.street.isOneWay())
			{
				// A one-way street pointing the other way adds no nodes but still returns true, so
				// it is listed and its neighbours are searched.
				if (info.fwdToPlayer * info.street.getOneWayForwardFactor() < 0)
					return true;

				// Factor 0 (the player's street) takes the one-way street's own direction.
				if (info.fwdToPlayer == 0)
				{
					info.fwdToPlayer = info.street.getOneWayForwardFactor();
				}
			}

			List<SpawnNode> nodesAtDepth = _nodes[info.depth];

			int streetID = GARRETRASingleton<StreetSystem>.inst.getStreetID(info.street);

			int nodeIndex = 0;
			// nodeCount is the last valid index; the loop includes it.
			int nodeCount = info.street.getNodeCount() - 1;
			bool distanceCheck = false;
			for (int i = nodeIndex; i <= nodeCount; i++)
			{
				float distSq = (GARRETRASingleton<StreetSystem>.inst.getStreetNode(streetID, i) - _playerPos).sqrMagnitude;
				bool nodeInRange = distSq < _maxDistSqr;
				distanceCheck |= nodeInRange;
				if (nodeInRange)
					nodesAtDepth.Add(new SpawnNode { streetID = streetID, nodeID = i, fwdToPlayer = info.fwdToPlayer});
				_hasNodes = true;
			}

			return distanceCheck;
		}//END private void addNodesToSet(info)
	}//END public class StreetNodesCloseToPlayer
}//END public class PlayerController : GameMainState
