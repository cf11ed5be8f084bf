/*
 * Flashes when the player speeds toward the camera on its street. On start, the camera snaps to
 * the nearest street node, records its distance along the spline and the direction it faces. Four
 * times a second, slowUpdate filters by street, direction, cooldown, distance window and speed
 * before calling flash.
 */
using UnityEngine;

public class SpeedCamera : GARRETRAMonoBehaviour, IOnStreetObject, IOnStreetObjectDirected {
    #region private
    /// <summary>
    /// This field is static, so one flash silences every camera for 20 seconds.
    /// </summary>
    private static float _lastFlashTime = -1.0f;
    #endregion 

    public GameObject flashPrefab;
    public Transform flashInstanceParent;

    private Street _onStreet;
    private float _onStreetDistance;
    private Transform _trans;

    public Vector2 minMaxDistance = new Vector2(10.0f, 25.0f);

    float _onStreetForwardFactor = 1.0f;

    #region public functions
    public Vector3 getPosition() {
        return _trans.position;
    }

    public Street getOnStreet() {
        return _onStreet;
    }

    public float getOnStreetDistance() {
        return _onStreetDistance;
    }

    public float getOnStreetForwardFactor() {
        return _onStreetForwardFactor;
    }
    #endregion

    protected override void onAwake() {
        base.onAwake();

        _trans = transform;
    }

    protected override void onEnable() {
        base.onEnable();

        // A random first delay staggers cameras so they do not all poll on the same frame.
        InvokeRepeating(slowUpdate, Random.Range(0.0f, 0.25f), 0.25f);
    }

    protected override void onStart() {
        base.onStart();

        StreetNode node = GARRETRASingleton<StreetSystem>.inst.getClosestStreetNode(getPosition());

        _onStreet = GARRETRASingleton<StreetSystem>.inst.getStreet(node.streetID);
        _onStreetDistance = _onStreet.projOntoSpline(getPosition(), node.nodeID);
        
        float dot = Vector3.Dot(_trans.forward, _onStreet.sampleTangent(_onStreetDistance));

        // Gives +1 when the camera faces along the street's tangent, else -1. For example, a dot
        // of -0.3 gives -1.
        _onStreetForwardFactor = dot > 0 ? 1.0f : -1.0f; 
    }

    private void slowUpdate() {
        if(getOnStreet() == null)
            return;

        if(Registry.player == null)
            return;

        if(!Registry.player.isDriving())
            return;

        Vehicle playerVehicle = Registry.player.getDrivenVehicle();

        if(playerVehicle.getOnStreet() != getOnStreet())
            return;

        // Only a vehicle whose forward factor has the opposite sign to the camera's, driving
        // toward its face, passes this check.
        if((playerVehicle.getOnStreetForwardFactor() * getOnStreetForwardFactor()) > 0)
            return;

        if((_lastFlashTime + 20.0f) > Time.time)
            return;

        // For example, a camera at 100 with factor 1 and a player at 118 gives 18, inside the
        // default 10–25 window. With factor -1, a player at 85 gives 15.
        float distanceToCamera = (playerVehicle.getOnStreetDistance() - getOnStreetDistance()) * getOnStreetForwardFactor();
        
        if(distanceToCamera < minMaxDistance.x || distanceToCamera > minMaxDistance.y)
            return;

        // The default 50 km/h limit gives (50+5)/3.6 ≈ 15.3 m/s.
        if(HelperFunctions.abs(playerVehicle.getForwardSpeed()) < (getOnStreet().getSpeedLimitPlusTolerance())) 
            return;

        flash();
    }

    private void flash() {
        Messenger<GameObject>.InvokeAnonymously(MsgEvent.onSpeedCameraFlash, gameObject);
        _lastFlashTime = Time.time;

        if(flashPrefab != null) {
            // The flash appears at flashInstanceParent if it is set, otherwise at the camera.
            ObjectPoolController.Instantiate(flashPrefab, flashInstanceParent != null ? flashInstanceParent.position : getPosition(), 
                flashInstanceParent != null ? flashInstanceParent.rotation : _trans.rotation);
        }
    }
}
