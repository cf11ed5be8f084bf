/*
 * Moves a character through a NavMeshAgent or a CharacterController found on the same object, and
 * reports its velocity, radius and ground collider. onAwake uses the agent if one exists and
 * otherwise the controller. Without a controller, FixedUpdate builds a smoothed velocity from the
 * change in local position. A repeating ground check stores the collider below. The _enabled flag
 * is shared state: setEnabled passes it on to the controller, the agent and the collider.
 */
using Rewired;
using UnityEngine;

public class CharMotor : GARRETRAMonoBehaviour
{
    private CharacterController _charController;
    private UnityEngine.NavMeshAgent _agent;

    private bool _enabled = true;
    private bool _colliderLodEnabled = true;
    private float _radius = 1;

    private void updateColliderState()
    {
        // The collider is on only while both flags are true.
        if (_coll)
            _coll.enabled = _enabled && _colliderLodEnabled;
    }

    /// <summary>
    /// Returns the velocity in m/s.
    /// </summary>
    public Vector3 getVelocity()
    {
        // Without a controller, for example when the agent is used, the velocity is the smoothed
        // estimate from FixedUpdate, measured in the parent's local space.
        if (!_charController)
            return _realVel;

        return _charController.velocity;
    }

    /// <summary>
    /// Returns whether the character controller is currently active.
    /// </summary>
    public bool isEnabled()
    {
        return _enabled;
    }

    /// <summary>
    /// Sets whether the character controller is active.
    /// </summary>
    public void setEnabled(bool enable)
    {
        // A repeated value returns early, so the components are not toggled again.
        if (_enabled == enable)
            return;

        _enabled = enable;

        if (_charController)
            _charController.enabled = enable;
        if (_agent)
            _agent.enabled = enable;
        updateColliderState();
    }

    /// <summary>
    /// Returns the Collider that is directly underneath this puppet.
    /// </summary>
    public Collider getGroundCollider()
    {
        return _groundCollider;
    }

    /// <summary>
    /// Gets the radius of the Character's physical model.
    /// </summary>
    public float getRadius()
    {
        return _radius;
    }

    /// <summary>
    /// Returns the character controller, if there is any.
    /// </summary>
    public CharacterController getCharacterController()
    {
        return _charController;
    }


    protected override void onAwake()
    {
        _trans = transform;
        _realVel = new Smoother.Value<Vector3>(Vector.Zero, false);
        _lastLocalPos = _trans.localPosition;
        _lastParent = _trans.parent;
        _agent = GetComponent<UnityEngine.NavMeshAgent>();
        // The agent wins if both components exist. In that case _charController stays null, so the
        // velocity comes from the estimate and moveNonAgent moves nothing.
        if (_agent)
        {
            // The agent moves the transform but leaves rotation to other code.
            _agent.updateRotation = false;
            _agent.updatePosition = true;
            _radius = _agent.radius;
        }
        else
        {
            _charController = GetComponent<CharacterController>();
            if (_charController)
            {
                _radius = _charController.radius;
            }
            else
            {
                Debug.LogError("CharMotor needs either a NavMeshAgent or a CharacterController!" + name, gameObject);
            }
        }
        _coll = GetComponent<Collider>();
        // Ground checks hit only static layers.
        _groundLayers = (int)Layers.Start().AddAllStatics();
        _enabled = true;

        InvokeRepeating(performGroundChecks, 0.2f);
    }

    protected void FixedUpdate()
    {
        if (!_charController)
        {
            Vector3 currLocalPos = _trans.localPosition;
            // After a reparent, such as parenting onto a vehicle, local coordinates jump.
            // Resetting the last position stops that jump from showing up as a velocity spike.
            if (_lastParent != _trans.parent)
            {
                _lastParent = _trans.parent;
                _lastLocalPos = currLocalPos;
            }

            // For example, a move of 0.05 m in a 0.02 s step gives a 2.5 m/s sample, which is then
            // smoothed with the factor 0.2.
            Smoother.exponential(ref _realVel, (currLocalPos - _lastLocalPos) / Time.fixedDeltaTime, 0.2f);
            _lastLocalPos = currLocalPos;
        }
    }

    public void moveNonAgent(Vector3 vel)
    {
        // A disabled motor ignores movement requests.
        if (!_enabled)
            return;

        // SimpleMove takes the velocity in m/s, ignores its y part and applies gravity itself.
        if (_charController)
            _charController.SimpleMove(vel);
        else if (_agent)
            Debug.LogWarning("moveNonAgent was called for a NavMeshAgent, that's not necessary!");
    }

    private void performGroundChecks()
    {
        // The line runs from 2 m above the pivot to 0.5 m below it. The field is cleared first, so
        // a miss leaves null, which reads as not grounded.
        Vector3 start = _trans.position + Vector.Up * 2f;
        Vector3 end = _trans.position + Vector.Down * 0.5f;
        _groundCollider = null;

        RaycastHit hit;
        if (Physics.Linecast(start, end, out hit, _groundLayers))
            _groundCollider = hit.collider;
    }

    private Transform _trans;
    private Vector3 _lastLocalPos;
    private Transform _lastParent;
    private Smoother.Value<Vector3> _realVel;

    private Collider _coll;
    private Collider _groundCollider;
    private int _groundLayers;
}
