/*
 * Receives Animator events on a character and turns them into audio: footstep prefabs spawned at a
 * foot, and phone ringing and typing sound messages. For characters that are not a Driver, a
 * repeating LOD check marks the character as far from the main camera, and all three handlers then
 * return early. Footsteps are throttled to one per 0.1 s. The footstep prefab type depends on
 * whether the character is a Driver, on what it stands on, and on its behavior.
 */
using System.Collections.Generic;
using DORNENIA;
using UnityEngine;

public class CharMecanimEventListener : GARRETRAMonoBehaviour
{
    // Minimum time between two footsteps.
    private const float minTimeBetweenFootstets = 0.1f;
    private          bool              _farAway;
    private          Character         _char;
    private          bool              _isDriver;

    [SerializeField]
    private          List<Transform>   feetTransforms = new List<Transform>();

    /// <summary>
    /// Both masks are built once on first use and cached in statics shared by all instances. A
    /// value of 0 means the mask has not been built yet.
    /// </summary>
    private static   int               _layersFootsteps;
    private static   int               _vehicleLayers;
    private          float             _lastFootstep   = -1;

    private static int layersFootsteps
    {
        get
        {
            if (_layersFootsteps == 0)
            {
                _layersFootsteps = (int) Layers.Start().AddAllStatics().AddVehicles().AddVehicleInteriors();
            }
            return _layersFootsteps;
        }
    }

    private static int layersVehicles
    {
        get
        {
            if (_vehicleLayers == 0)
            {
                _vehicleLayers = (int) Layers.Start().AddVehicles().AddVehicleInteriors();
            }
            return _vehicleLayers;
        }
    }


    protected override void onAwake()
    {
        base.onAwake();
        _char        = GetComponentInParent<Character>();
        _isDriver    = _char is Driver;
    }


    protected override void onEnable()
    {
        base.onEnable();

        //  Update the Level of Detail for the NPCs
        if (!(_char is Driver))
        {
            // lodUpdate is the only writer of _farAway. Drivers never schedule it, so _farAway
            // stays false for them and their sounds are never culled by distance.
            InvokeRepeating(lodUpdate, 1);
        }
    }


    private void lodUpdate()
    {
        Camera camera = GARRETRACamera.main;
        if (camera != null)
        {
            // The distance is compared as a squared value against npcAudioLodDistanceSqr, which
            // avoids a square root.
            _farAway    = (transform.position - camera.transform.position).sqrMagnitude > Config.data.npcAudioLodDistanceSqr;
        }
    }

    // called in the right animation event
    [UsedImplicitly]
    private void onFootStep(int leftOrRight)
    {
        if (_farAway)
        {
            // Don't care about play footsteps if we are far away.
            return;
        }

        float footStedTime = Time.time;
        // Example: a step at 2.00 s blocks further steps until 2.10 s. A call at 2.05 s is
        // ignored, while a call at 2.12 s plays and becomes the new reference time.
        if (footStedTime < _lastFootstep + minTimeBetweenFootstets)
        {
            // Minimal time has not permittede since last footstep.
            return;
        }
        _lastFootstep = footStedTime;

        Transform footToUse         = transform;
        // An index that fails this check falls back to the listener's own transform.
        if (leftOrRight > 0 && leftOrRight < feetTransforms.Count)
        {
            footToUse               = feetTransforms[leftOrRight];
        }

        FootstepPrefabDatabase.Type fType = FootstepPrefabDatabase.Type.Default;
        if (_isDriver)
        {
            RaycastHit hitinfo;
            // Casts from Vector.Up above the character's position, along Vector.Down for 2 units,
            // against statics, vehicles and vehicle interiors. A miss keeps the Default type.
            if (Physics.Raycast(_char.getPosition() + Vector.Up, Vector.Down, out hitinfo, 2.0f, layersFootsteps))
            {
                // A collider on a vehicle or vehicle-interior layer selects DriverInBus. Any other
                // hit, such as static ground, selects DriverOnRoad.
                if (MaskHelper.maskContainsIndex(layersVehicles, hitinfo.collider.gameObject.layer))
                {
                    // Hit a vehicle
                    fType               = FootstepPrefabDatabase.Type.DriverInBus;
                }
                else
                {
                    fType               = FootstepPrefabDatabase.Type.DriverOnRoad;
                }
            }
        }
        else
        {
            // The BusPassengerAI behavior selects the FemalePassengers set. Every other non-driver
            // character uses MalePassengers.
            fType                       = _char.hasBehavior<BusPassengerAI>()
                                              ? FootstepPrefabDatabase.Type.FemalePassengers
                                              : FootstepPrefabDatabase.Type.MalePassengers;
        }

        GameObject footstepPrefab = FootstepPrefabDatabase.inst.getFootstepPrefab(fType);
        if (footstepPrefab != null)
        {
            // The pooled instance is parented to the chosen foot, so it follows that foot after
            // spawning.
            GameObject godDamnFootstep = ObjectPoolController.Instantiate(footstepPrefab, footToUse.position, footToUse.rotation);
            if (godDamnFootstep != null)
            {
                godDamnFootstep.transform.parent = footToUse;
            }
        }
    }


    [UsedImplicitly]
    private void onPhoneRinging()
    {
        if (_farAway)
        {
            // Don't care about playing sounds if we are far away.
            return;
        }

        // Like onTexting, this only posts a sound event carrying this gameObject. Which sound
        // plays is decided by the listeners of that event.
        Messenger<GameObject>.Invoke(SoundEvent.onPhoneRinging, gameObject, gameObject);
    }


    [UsedImplicitly]
    private void onTexting()
    {
        if (_farAway)
        {
            // Don't care about playing sounds if we are far away.
            return;
        }

        Messenger<GameObject>.Invoke(SoundEvent.onPhoneTyping, gameObject, gameObject);
    }
}
