/*
 * Turns NPC vehicles that pass through a trigger area into a traffic jam and reports it on the
 * tablet map. The RigidbodyFinder's enter and exit callbacks add or remove one shared VehicleJamAI
 * behavior on VehicleNPCs heading the same way as the transform. Reaching minVehiclesForJam starts
 * the jam with a map icon, a notification and a sound, and falling to half of it stops the jam.
 * While below size and with a trafficDirector set, a slow update spawns extra vehicles on upstream
 * street nodes collected in onStart. onStreet and isConstructionSite must be set before onStart
 * for those nodes and the construction warning icon to appear.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SmartTrafficJam : GARRETRAMonoBehaviour
{
    [Tooltip("The probability that an entering car will get the jam behavior.")]
    [SerializeField]
    private float recrutionProbability = 1f;
    public float maxSpeedMultiplier = 0.25f;
    public int minVehiclesForJam = 5;

    /// <summary>
    /// Vehicles that currently carry _jamBehavior; the same VehicleJamAI instance is added to each
    /// of them.
    /// </summary>
    private HashSet<VehicleNPC> _addedVehicles = new HashSet<VehicleNPC>();
    [SerializeField]
    private RigidbodyFinder _vehFinder;
    public Transform speedReductionStartPoint;
    public Transform firstObstaclePoint;

    public Transform npcPositionsParent;
    private List<GameObject> _npcs = new List<GameObject>();
    public GameObject jamSoundPrefab;
    private VehicleJamAI _jamBehavior;

    private Vector3 _pos;

    //used to determine vehicles to include into the jam
    private Vector3 _fwd;

    //no private for automatic setup
    [HideInInspector]
    public Street onStreet;
    [HideInInspector]
    public bool isConstructionSite = false;

    [HideInInspector]
    public TrafficDirector trafficDirector;

    //an instance of the jam sound
    private GameObject _jamSoundInstance;
    /// <summary>
    /// -1 means no icon; the construction warning and the jam icon are never shown together.
    /// </summary>
    private int _uiTrafficWarningID = -1;
    private int _uiTrafficJamID = -1;

    public Vector3 getPosition() {
        return _pos;
    }
    public int getVehicleCount() {
        return _addedVehicles.Count;
    }
    public Transform getNpcPositionsParent() {
        return npcPositionsParent;
    }

    //contains all street nodes used to spawn vehicles flowing into the jam
    private List<IncomingStreetNode> _incomingNodes = new List<IncomingStreetNode>();
    private List<IncomingStreetNode> getIncomingNodes() {
        return _incomingNodes;
    }

    protected override void onAwake() {
        //init members
        _jamBehavior = new VehicleJamAI(this);
        // Position and forward are cached once, so later moves of the object do not change spawn
        // checks or which vehicles are recruited.
        _pos = transform.position;
        _fwd = transform.forward;
        if(_vehFinder) {
            _vehFinder.registerRigidbodyAddCallback(onRBEnter);
            _vehFinder.registerRigidbodyRemoveCallback(onRBExit);
        }

        _incomingNodes.Clear();

        // Starts in the stopped state, which adds the construction warning if the flag is already
        // set.
        jamStopped();
        foreach(GameObject npc in _npcs) {
            if(npc)
                ObjectPoolController.Destroy(npc);
        }
        _npcs.Clear();
    }

    protected override void onEnable() {
        base.onEnable();
        // A random first delay of 1 to 3 s spreads jams apart; after that the check runs every 3
        // s.
        InvokeRepeating(slowUpdate, UnityEngine.Random.Range(1f, 3f), 3f);
    }

    protected override void onStart() {
        base.onStart();
        if(onStreet != null) {
            int onStreetID = GARRETRASingleton<StreetSystem>.inst.getStreetID(onStreet);
            for(int nodeID = 0; nodeID < onStreet.getNodeCount(); nodeID++) {
                Vector3 targetNodePos = onStreet.getNode(nodeID);
                //only use nodes, which are more distant than ~2 cars, in the jam
                if(HelperFunctions.dot(targetNodePos - getPosition(), -transform.forward) < 10f)
                    continue;

                IncomingStreetNode isn = new IncomingStreetNode { nodeID = nodeID, streetID = onStreetID };
                // +1 when the street tangent at the node points along the jam's forward, else -1;
                // passed as fwdToPlayer when spawning.
                isn.incomingForwardFactor = HelperFunctions.dot(isn.getTangent(), transform.forward) > 0f ? 1f : -1f;
                _incomingNodes.Add(isn);
            }
        }

        // Also needed here because onAwake ran before isConstructionSite could be set from
        // outside.
        createConstructionSiteIndicator();
    }

    /// <summary>
    /// Undoes all setup: callbacks, the behavior on surviving vehicles, the sound and both map
    /// icons.
    /// </summary>
    protected override void onDestroy() {
        if(_vehFinder) {
            _vehFinder.unregisterRigidbodyAddCallback(onRBEnter);
            _vehFinder.unregisterRigidbodyRemoveCallback(onRBExit);
        }
        foreach(VehicleNPC veh in _addedVehicles) {
            if(veh != null)
                veh.removeBehavior(_jamBehavior);
        }
        _addedVehicles.Clear();
        jamStopped();
        //kill indication icon
        if(_uiTrafficWarningID != -1) {
            TabletMenuMapState.removeTrafficIndication(_uiTrafficWarningID);
        }
        if(_uiTrafficJamID != -1) {
            TabletMenuMapState.removeTrafficIndication(_uiTrafficJamID);
        }
        _uiTrafficWarningID = -1;
        _uiTrafficJamID = -1;
    }

    private void slowUpdate() {
        List<IncomingStreetNode> incomingNodes = getIncomingNodes();
        if(!trafficDirector || incomingNodes == null || incomingNodes.Count == 0) {
            // With no director or no upstream nodes the polling stops until onEnable schedules it
            // again.
            CancelInvoke(slowUpdate);
            return;
        }

        //try to add some vehicles into the jam, if it's too small
        if(_addedVehicles.Count < minVehiclesForJam) {
            Vector3 currPlayerPos = Registry.player.getPosition();
            Vector3 currPlayerHead = Registry.player.getHeadDirection();

            // Up to five random nodes per check, skipping those the player can see; the first
            // successful spawn ends the loop, so at most one vehicle is added every 3 s.
            for(int numOfTries = 0; numOfTries < 5; numOfTries++) {

                IncomingStreetNode isn = incomingNodes.getRandom(true);
                if(isn == null)
                    continue;

                //don't spawn vehicle into players viewing area
                if(trafficDirector.posVisibleByViewer(isn.getPosition(), currPlayerPos, currPlayerHead))
                    continue;

                //try to spawn on current node
                if(trafficDirector.spawnVehicle(new SpawnNode { streetID = isn.streetID, nodeID = isn.nodeID, fwdToPlayer = isn.incomingForwardFactor }))
                    break;
            }
        }
    }

    private void onRBEnter(Rigidbody rb) {
        if(UnityEngine.Random.value > recrutionProbability)
            return;

        VehicleNPC foundVeh = rb != null ? rb.GetComponent<VehicleNPC>() : null;
        // Only vehicles moving roughly along _fwd (positive dot) that are not yet in the set join
        // the jam.
        if(foundVeh != null && HelperFunctions.dot(foundVeh.getForwardDirection(), _fwd) > 0f && _addedVehicles.Contains(foundVeh) == false) {
            foundVeh.addBehavior(_jamBehavior);
            _addedVehicles.Add(foundVeh);
            if(_addedVehicles.Count >= minVehiclesForJam) {
                // Runs again for each extra vehicle at or above the minimum; the checks in
                // jamStarted keep the icon, notification and sound from being duplicated.
                jamStarted();
            }

        }

    }

    private void onRBExit(Rigidbody rb) {
        VehicleNPC foundVeh = rb != null ? rb.GetComponent<VehicleNPC>() : null;
        if(foundVeh != null && _addedVehicles.Contains(foundVeh) == true) {
            foundVeh.removeBehavior(_jamBehavior);
            _addedVehicles.Remove(foundVeh);
            // Gap between start and stop: with minimum 5, the jam starts at 5 vehicles and stops
            // once 2 or fewer remain (≤ 2.5).
            if(_addedVehicles.Count <= 0.5f * minVehiclesForJam) {
                jamStopped();
            }
        }

    }

    private void jamStarted() {
        //remove construction site indicator
        if(_uiTrafficWarningID != -1) {
            // The construction warning gives way to the jam icon.
            TabletMenuMapState.removeTrafficIndication(_uiTrafficWarningID);
            _uiTrafficWarningID = -1;
        }
        //add new indicator
        if(_uiTrafficWarningID == -1 && _uiTrafficJamID == -1) {
            // addTrafficIndication may return -1; the notification is still sent in that case.
            _uiTrafficJamID = TabletMenuMapState.addTrafficIndication(Config.data.trafficIndicationIcons.trafficJam, transform.position, Config.data.trafficJamTooltipKey);
            if(_uiTrafficJamID == -1) {
                Debug.LogWarning("TrafficIndication could not be added on map!");
            }
            GARRETRASingleton<NotificationSystem>.inst.addNotification(BUSLocaKeys.sidebar_trafficJam, NotificationSystem.symbols.warning, NotificationSystem.defaultNotificationDuration, NotificationType.Sidebar, NotificationSystem.colors.warning);
        }

        //create a jam sound instance
        if(_jamSoundInstance == null && jamSoundPrefab) {
            _jamSoundInstance = ObjectPoolController.Instantiate(jamSoundPrefab);
            if(_jamSoundInstance != null)
                _jamSoundInstance.transform.SetParent(transform, false);
        }
    }

    private void jamStopped() {
        //remove jam indicator
        if(_uiTrafficJamID != -1) {
            TabletMenuMapState.removeTrafficIndication(_uiTrafficJamID);
            _uiTrafficJamID = -1;
        }

        // Brings back the construction warning once the jam icon is gone.
        createConstructionSiteIndicator();

        //destroy sound instance
        if(_jamSoundInstance != null) {
            ObjectPoolController.Destroy(_jamSoundInstance);
            _jamSoundInstance = null;
        }
    }

    private void createConstructionSiteIndicator() {
        //create new construction site indicator
        if(isConstructionSite && _uiTrafficWarningID == -1 && _uiTrafficJamID == -1) {
            _uiTrafficWarningID = TabletMenuMapState.addTrafficIndication(Config.data.trafficIndicationIcons.warning, transform.position, Config.data.constructionSiteTooltipKey);
        }
    }

    public class IncomingStreetNode : StreetNode
    {
        /// <summary>
        /// +1 or -1 as set in onStart.
        /// </summary>
        public float incomingForwardFactor = 1f;
    }
}
