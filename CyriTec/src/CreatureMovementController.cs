/*
 * Base for character movement. It stores input (move direction, jump, walk mode, head direction)
 * and the grounding state that subclasses fill in. It also holds timed overrides (forced
 * grounding, forced kinematic, blocked vertical snapping), which are set now and cleared later
 * through Invoke. onAwake caches the transform, the rigidbody, a capsule-derived bottom point and
 * the "Mesh" child. Update caps upward velocity, pins the mesh's local position and turns the mesh
 * toward the head direction at a limited rate, reporting the turn to registered callbacks.
 */
using UnityEngine;

public abstract class CreatureMovementController : GARRETRAMonoBehaviour {

    public float speed = 5f;

    public float walkSpeed = 2.5f;

    public bool walkEnableOnStart = false;

    public bool canJump;

    // should we check for steepness in collision maths etc?
    protected bool _steepnessTestActive = true;

    public float jumpTimeTolerance = 0.1f;

    // the maximum steepness of the obstacle
    public float maxSteepness = 0.3f;

    // the layers that will be treated as ground
    public LayerMask groundLayers;

    public bool updateMeshRotation = true;

    public float maxTurningSpeed = 90.0f;

    public float groundedTolerance = 0.35f;


    // internal component variables -------------------------------------
    protected Vector3 _bottomPoint;

    protected const float _penetrationTolerance = 0.1f;

    protected Transform _trans;

    protected Vector3 _inputMoveDir;

    protected bool _inputJump = false;
    protected bool _jumpBlocked = false;
    protected bool _jumpBlockedByMeccanim = false;

    protected float _jumpInputTime;
    protected float _lastTimeJumped;

    protected bool _inContact = false;
    protected bool _grounded = false;

    protected Collider _groundCollider = null;

    protected Vector3 _correctionVelocity;

    protected Rigidbody _rigidBody;

    protected Transform _meshTransform;
    private Vector3 _initialMeshLocalPosition;

    protected Vector3 _headDir;

    protected bool _meshRotationUpdateEnabled = true;
    protected bool _meshLocationUpdateEnabled = true;

    protected bool _walking;

    private System.Action<float> _onMeshRotationCb;
    /// <summary>
    /// A negative value turns off the upward speed cap in Update; setMaxUpwardsSpeed turns it on.
    /// </summary>
    [System.NonSerialized]
    private float _maxCharacterUpSpeed = -1;
    [System.NonSerialized]
    protected bool _forceGrounded = false;
    [System.NonSerialized]
    protected bool _forceKinematic = false;
    [System.NonSerialized]
    protected bool _blockVerticalSnapping = false;



    public void registerOnMeshRotation(System.Action<float> cb) {
        _onMeshRotationCb += cb;
    }

    public void unregisterOnMeshRotation(System.Action<float> cb) {
        _onMeshRotationCb -= cb;
    }

    public bool isGrounded() {
        return _grounded;
    }
    public Collider getGroundCollider(){
        return _groundCollider;
    }

    public bool getInputJump() {
        return _inputJump;
    }

    /// <summary>
    /// Reuses the 0.1 distance tolerance as seconds. Jumping at fixed time 5.0 reports true until
    /// 5.1.
    /// </summary>
    public bool isJumping() {
        return _lastTimeJumped + _penetrationTolerance >= Time.fixedTime;

    }

    public virtual void setMoveDirection(Vector3 dir) {
        // A zero vector stays zero after normalizing, which leaves isMoving depending only on
        // grounding.
        _inputMoveDir = dir.normalized;
    }

    public Vector3 getMoveDirection() {
        return _inputMoveDir;
    }

    /// <summary>
    /// Only a press records a time, so subclasses can still accept a recent press within a
    /// tolerance window after release.
    /// </summary>
    public void setJumpInput(bool jumping) {
        _inputJump = jumping;

        if (_inputJump) {
            _jumpInputTime = Time.time;
        }
    }


    public bool isMoving() {
        // An airborne creature counts as moving even with no input.
        return _inputMoveDir != Vector.Zero || !_grounded;
    }

    public void setCorrectionVelocity(Vector3 vel) {
        _correctionVelocity = vel;
    }

    public void blockJump(bool b) {
        _jumpBlocked = b;
    }

    public void meccanimBlockJump(bool b) {
        _jumpBlockedByMeccanim = b;
    }


    public abstract Vector3 getVelocity();

    public Vector3 getMeshForwardDirection() {
        return _meshTransform.forward;
    }

    public Transform getMeshTransform() {
        return _meshTransform;
    }

    public float getCurrMaxSpeed() {
        return _walking ? walkSpeed : speed;
    }

    public void setWalking(bool b) {
        _walking = b;
    }

    public bool isWalking() {
        return _walking;
    }

    public bool isJumpBlockedFromOutside() {
        return _jumpBlocked;
    }

    public bool isJumpBlocked() {
        return _jumpBlocked || _jumpBlockedByMeccanim;
    }

    public void setHeadDirection(Vector3 dir) {
        _headDir = dir;
    }

    public Vector3 getHeadDirection() {
        return _headDir;
    }

    public void enableMeshRotationUpdate(bool enable) {
        _meshRotationUpdateEnabled = enable;
    }
    public void enableMeshLocationUpdate(bool enable) {
        _meshLocationUpdateEnabled = enable;
    }

    public Vector3 getBottomPointWorld() {
        return _trans.position + _bottomPoint;
    }

    public void setMaxUpwardsSpeed(float upSpeedLimit) {
        _maxCharacterUpSpeed = upSpeedLimit;
    }

    public virtual bool isSliding() {
        return false;
    }

    public abstract float getGravity();

    public abstract void applyKnockbackImpulse(Vector3 impulse);

    public virtual void makeDynamic() {
    }

    /// <summary>
    /// Any earlier scheduled reset is cancelled first, so a new call restarts the timer. A time of
    /// zero or less keeps the flag set until unforceGrounded is called.
    /// </summary>
    public void forceGrounded(float time = 1.0f) {
        _forceGrounded = true;
        CancelInvoke(new System.Action(unforceGrounded));
        if (time > 0) {
            Invoke(new System.Action(unforceGrounded), time);
        }
    }

    public void unforceGrounded() {
        CancelInvoke(new System.Action(unforceGrounded));
        _forceGrounded = false;
    }

    /// <summary>
    /// Uses the same timer pattern as forceGrounded.
    /// </summary>
    public void forceKinematic(float time = 1.0f) {
        _forceKinematic = true;
        CancelInvoke(new System.Action(unforceKinematic));
        if (time > 0) {
            Invoke(new System.Action(unforceKinematic), time);
        }
    }

    public void unforceKinematic() {
        CancelInvoke(new System.Action(unforceKinematic));
        _forceKinematic = false;
    }

    /// <summary>
    /// Uses the same timer pattern as forceGrounded.
    /// </summary>
    public void blockVerticalSnapping(float duration) {
        _blockVerticalSnapping = true;
        CancelInvoke(new System.Action(unblockVerticalSnapping));
        if (duration > 0) {
            Invoke(new System.Action(unblockVerticalSnapping), duration);
        }
    }

    public void unblockVerticalSnapping() {
        CancelInvoke(new System.Action(unblockVerticalSnapping));
        _blockVerticalSnapping = false;
    }

    public void setSteepnessTestActive(bool active) {
        _steepnessTestActive = active;
    }

    override protected void onAwake() {
        _trans = transform;
        _rigidBody = GetComponent<Rigidbody>();

        setWalking(walkEnableOnStart);

        _inputJump = false;
        _jumpBlocked = false;
        _jumpBlockedByMeccanim = false;

        _jumpInputTime = -1.0f;
        _lastTimeJumped = -1.0f;

        _inContact = false;
        _grounded = false;

        _groundCollider = null;

        _correctionVelocity = Vector.Zero;
        _inputMoveDir = Vector.Zero;

        _meshRotationUpdateEnabled = true;
        _meshLocationUpdateEnabled = true;

        // The cast requires a CapsuleCollider on this object.
        CapsuleCollider col = (CapsuleCollider)GetComponent<Collider>();
        // Offset from the pivot to the capsule's lowest point. With center.y 1 and height 2, it is
        // (-1 + max(r, 1)) = 0, so the bottom sits at the pivot. Max with the radius covers
        // capsules shorter than their diameter.
        _bottomPoint = (-col.center.y + Mathf.Max(col.radius, col.height * 0.5f)) * Vector.Down;

        // Needs a direct child named "Mesh", because the next line reads from it.
        _meshTransform = transform.Find("Mesh");
        _initialMeshLocalPosition = _meshTransform.localPosition;

        // An empty mask only logs a warning; ground raycasts then hit nothing.
        if (groundLayers.value == 0) {
            Debug.LogWarning(name + ": you did not specify any ground-layers!", gameObject);
        }
    }

    public virtual void Update() {
        // The cap is skipped for kinematic bodies, since their velocity is not used by physics.
        if (_maxCharacterUpSpeed >= 0 && !_rigidBody.isKinematic) {
            // a few checks in multiplayer showed sometimes suspicious high velocties received
            // on clients
            Vector3 charVelocity = _rigidBody.velocity;
            if (charVelocity.y > _maxCharacterUpSpeed) {
                _rigidBody.velocity = new Vector3(_rigidBody.velocity.x, _maxCharacterUpSpeed, _rigidBody.velocity.z);
            }
        }

        // it looks like in Unity4 or newer the mesh is scaled
        // if "Read/Write Enabled" is disabled on imported meshes
        // many of the "Scale Animations" (.e.g _recoilFlickFront)
        // will then move the meshes local position away from (0,0,0)
        // (even though the scale is 1.0 afterwards)
        // rigidbody and collider though do not move away
        if (_meshLocationUpdateEnabled) {
            _meshTransform.localPosition = _initialMeshLocalPosition;
        }

        if (updateMeshRotation && _meshRotationUpdateEnabled) {
            if (maxTurningSpeed > 0.0f) {
                // Example: 90 degrees per second at a 0.02 s frame allows a turn of 1.8 degrees.
                float maxRot = maxTurningSpeed * Time.deltaTime;
                if (maxRot > 0) {
                    Quaternion rot = HelperFunctions.fromToRotationLimited(_meshTransform.forward, _headDir, maxRot);
                    Vector3 meshDir = rot * _meshTransform.forward;
                    // Dropping y keeps the mesh facing a horizontal direction.
                    meshDir.y = 0.0f;
                    _meshTransform.forward = meshDir.normalized;
                    if (_onMeshRotationCb != null) {
                        // The yaw is mapped from 0..360 to -180..180, then divided by the frame's
                        // allowance. A 0.9 degree turn with a 1.8 allowance reports 0.5.
                        float angle = rot.eulerAngles.y;
                        if (angle > 180) {
                            angle -= 360;
                        }
                        _onMeshRotationCb(angle / maxRot);
                    }
                } else {
                    // A zero delta time, such as a paused game, reports no turn.
                    if (_onMeshRotationCb != null) {
                        _onMeshRotationCb(0);
                    }
                }   
            }
            else {
                // A non-positive turning speed snaps the mesh to the head direction and invokes no
                // callback.
                _meshTransform.forward = _headDir;
            }
        }
    }
}
