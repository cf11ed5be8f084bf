/*
 * Drives a capsule rigidbody in FixedUpdate. It turns the move input into a target horizontal
 * velocity and applies the difference as a clamped force with manual gravity. A jump lifts the
 * vertical speed to a value that decays by gravity each step. Grounding is rebuilt every step from
 * a downward linecast, an optional ring of raycasts and the collision contacts reported in
 * OnCollisionStay. When standing still on static ground, the body turns kinematic to stop sliding.
 * makeDynamic, which AddForce also calls, holds it dynamic for a second. Every 15 steps a position
 * history serves as a backup grounded check when the body has barely moved.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("selrolix-studios/Character/Creature Rigidbody Motor")]
[RequireComponent(typeof(Rigidbody), typeof(CapsuleCollider))]
public class CreatureRigidBodyMotor : CreatureMovementController, KinematicRigidbodyForceHandler {

    // The gravity for the character.
    public float gravity = 9.81f;

    public float maxSpeedChange = 10f;

    public float minSlidingSpeed = 1f;

    // the maximum change of movement per second (relevant when the character is in the air)
    public float inAirMaxSpeedChange = 1f;

    public float jumpHeight = 1f;

    // the maximum force that can be applied
    public float maxForce = 3000f;

    // our internal variable for speeding up the pushing of a character while in the air.
    private float currentInAirMaxSpeedChange;

    // finer control over the character's ability to jump in different
    // situations
    public bool doExtensiveGroundedChecks;

    private float _lastTimeAllowedToJump = -1;
    private bool _allowedToJump;

    // the maximum angle leading to a sliding behavior
    public float maxJumpSteepness = 0.4f;

    private bool _closelyGrounded;
    public float aboveGroundJumpTolerance = 0.45f;

    // the length of the raycasts pointing sideways from the controller
    private float _sideRaycastLength;

    public LayerMask dissolveActionGroundedLayers;

    // objects can be dynamically removed from under a character which
    // then will not recognize any collisions
    // as a work around some backup grounded checks are made from time to time
    private int _frameToNextBackupGroundedCheck = 0;
    private bool _backupGroundedState = false;

    /// <summary>
    /// The minimum upward speed enforced while jumping, lowered by gravity each physics step.
    /// </summary>
    private float _shouldVerticalSpeed = 0;
    private bool _jumping = false;
    /// <summary>
    /// Squared so it can be compared with sqrMagnitude without a square root.
    /// </summary>
    private float _minSlidingSpeedSqr = 1.0f;
    /// <summary>
    /// Until this time, the kinematic switch in FixedUpdate is suppressed.
    /// </summary>
    private float _makeDynamicUntil = -1;

    private LinkedList<Vector3> _positionHistory = new LinkedList<Vector3>();

    // better slope/stair handling
    private List<Vector3> _additionalRaycastPoints = new List<Vector3>();

    public float groundedOnWrongLayerDisolveAcceleration = 5.0f;

    public override Vector3 getVelocity() {
        return _rigidBody.velocity;
    }

    public override float getGravity() {
        return gravity;
    }

    public override void setMoveDirection (Vector3 dir)
	{
        // Flattens before normalizing, so (1,1,0) becomes (1,0,0) and input never pushes
        // vertically.
        _inputMoveDir = dir;
        _inputMoveDir.y = 0;
        _inputMoveDir.Normalize();
    }

    public override void applyKnockbackImpulse(Vector3 impulse) {
    }

    public void AddForce(Vector3 force, ForceMode mode)
	{
        // Switches to dynamic first so the force actually acts on the body.
        makeDynamic();
		_rigidBody.AddForce(force, mode);
	}

    public override void makeDynamic() {
        // A forced kinematic state takes priority over requests to become dynamic.
        if (_forceKinematic) {
            return;
        }
        base.makeDynamic();

        _rigidBody.isKinematic = false;
        _makeDynamicUntil = Time.time + 1.0f;
    }

    protected override void onAwake() {
        base.onAwake();

        _rigidBody.freezeRotation = true;
        // Gravity is added by hand in FixedUpdate so its strength can be tuned.
        _rigidBody.useGravity = false;
        currentInAirMaxSpeedChange = inAirMaxSpeedChange;
        _minSlidingSpeedSqr = minSlidingSpeed * minSlidingSpeed;

        _positionHistory.Clear();


        CapsuleCollider col = (CapsuleCollider)GetComponent<Collider>();

        // Eight points 45 degrees apart around the bottom, at the capsule radius, raised by the
        // radius plus the tolerance. They are the ray starts for the extensive grounded checks.
        Quaternion rot = Quaternion.AngleAxis(45, Vector.Up);
        Vector3 circleDir = new Vector3(0, 0, 1);
        _additionalRaycastPoints.Clear();
        const int numRaycasts = 8;
        for (int i = 0; i < numRaycasts; ++i)
        {
            _additionalRaycastPoints.Add(_bottomPoint + circleDir * col.radius + Vector.Up * col.radius + Vector.Up * _penetrationTolerance);
            circleDir = rot * circleDir;
        }

        // With radius 0.5 this gives 0.1 + 0.5 + 0.45 = 1.05. From a start 0.6 above the bottom,
        // the ray reaches 0.45 below it.
        _sideRaycastLength = _penetrationTolerance + col.radius + aboveGroundJumpTolerance;

        makeDynamic();
    }

    void FixedUpdate()
    {
        // Calculate how fast we should be moving
        Vector3 targetVelocity = getCurrMaxSpeed() * _inputMoveDir;

        // Touching something without being grounded, such as a steep wall, leaves 0, so no
        // horizontal steering is applied.
        float maxSpeedChange = 0;
        if (_grounded) {
            maxSpeedChange = this.maxSpeedChange;
        }
        else if (!_grounded && !_inContact) {
            maxSpeedChange = currentInAirMaxSpeedChange;
        }

        // Remembers when jumping was last possible, so a jump pressed just after leaving an edge
        // still counts within jumpTimeTolerance.
        if (_allowedToJump) {
            _lastTimeAllowedToJump = Time.time;
        }

        if (!_jumping && !isJumpBlocked() && canJump && 
             _jumpInputTime + jumpTimeTolerance > Time.time &&
             _lastTimeJumped + 0.15f < Time.fixedTime && // arbitrary time, so that the character has time to leave the ground
             _lastTimeAllowedToJump + jumpTimeTolerance >= Time.time)
		{
            jump();
            _lastTimeJumped = Time.fixedTime;
            _jumpInputTime = -1;
            currentInAirMaxSpeedChange = inAirMaxSpeedChange;
            _jumping = true;
        }

        if (_jumping) {
            // The jump ends once the enforced speed has decayed below 0.2 and the creature is
            // grounded again.
            if (_shouldVerticalSpeed < 0.2f && _grounded) {
                _jumping = false;
            }

            Vector3 characterVelocity = _rigidBody.velocity;
            // Only raises y and never lowers it. jumpHeight 1 with gravity 9.81 starts at about
            // 4.43, falling by 0.196 per 0.02 s step.
            if (characterVelocity.y < _shouldVerticalSpeed) {
                characterVelocity.y = _shouldVerticalSpeed;
            }
            if (!_rigidBody.isKinematic) {
                _rigidBody.velocity = characterVelocity;
            }

            _shouldVerticalSpeed -= gravity * Time.fixedDeltaTime;
        }


        // Calculate how to reach the target Velocity
        Vector3 velocityChange = (targetVelocity - _rigidBody.velocity);
        // Each horizontal axis is clamped separately. y is zeroed because vertical motion comes
        // from the jump and gravity.
        velocityChange.x = Mathf.Clamp(velocityChange.x, -maxSpeedChange, maxSpeedChange);
        velocityChange.z = Mathf.Clamp(velocityChange.z, -maxSpeedChange, maxSpeedChange);
        velocityChange.y = 0;

        // Calculate acceleration
        Vector3 updateForce = (velocityChange / Time.fixedDeltaTime) * _rigidBody.mass;


        // force clamping 
        float maxForce = this.maxForce;
        float forceMagn = updateForce.magnitude;

        // Scaling keeps the direction. A force of 5000 with maxForce 3000 is multiplied by 0.6.
        if (forceMagn > maxForce) {
            updateForce *= maxForce / forceMagn;
        }

        // Apply gravity (Add it manually to be able to freely control the amount)
        {
            // Added after clamping, so gravity is never cut by maxForce.
            updateForce.y += -gravity * _rigidBody.mass;
        }

        if (   _grounded && _groundCollider != null 
            && dissolveActionGroundedLayers.value != 0
            && (dissolveActionGroundedLayers.value & (1 << _groundCollider.gameObject.layer)) != 0) {
            // dissolve towards normal vector of ground 
            Vector3 posDiff = _rigidBody.position - _groundCollider.transform.position;
            posDiff.y = 0;
            Vector3 normal = posDiff.normalized;
            
            updateForce += normal * groundedOnWrongLayerDisolveAcceleration * _rigidBody.mass;
        }

        // The flags are cleared here and rebuilt by the raycasts below and by OnCollisionStay,
        // which runs after this step. The next FixedUpdate therefore reads fresh values.
        _inContact = false;
        _grounded = _forceGrounded;
        _closelyGrounded = false;
        _allowedToJump = false;

        performGroundedRaycasts();

        Collider ground = getGroundCollider();
        Rigidbody groundBody = (ground != null) ? ground.attachedRigidbody : null;
        // Apply downwards force to avoid bouncing down steep slopes
        if (_forceKinematic || (_grounded
                   && _closelyGrounded
                   && _makeDynamicUntil < Time.time
                   && targetVelocity.sqrMagnitude < _minSlidingSpeedSqr
                   && (_rigidBody.velocity.sqrMagnitude < _minSlidingSpeedSqr
                       && (groundBody == null || groundBody.isKinematic)))) {
            // Velocity is cleared before the switch, and only while the body is still dynamic.
            if (!_rigidBody.isKinematic) {
                _rigidBody.velocity = Vector.Zero;
            }
            _rigidBody.isKinematic = true;

        }
        else {
            _rigidBody.isKinematic = false;
            _rigidBody.AddForce(updateForce, ForceMode.Force);
        }


        // Runs every 15 steps and keeps the last 4 positions, covering 45 steps. A summed path
        // under 0.02 counts as grounded.
        if (--_frameToNextBackupGroundedCheck <= 0) {
            _frameToNextBackupGroundedCheck = 15;

            if (_positionHistory.Count >= 4) {
                _positionHistory.RemoveFirst();
            }
            _positionHistory.AddLast(_trans.position);

            LinkedListNode<Vector3> currEntry = _positionHistory.First;
            float totalPathLength = 0;
            while (currEntry != _positionHistory.Last) {
                totalPathLength += Vector3.Distance(currEntry.Value,
                                                    currEntry.Next.Value);
                currEntry = currEntry.Next;
            }

            // we have the distance
            if (totalPathLength < 0.02f) {
                _backupGroundedState = true;
            }
            else {
                _backupGroundedState = false;
            }
        }

        // The backup state can only set grounding, never clear it.
        if (!_grounded) {
            _grounded = _backupGroundedState;
        }

    }

    public bool canJumpOn(Vector3 normal) {
        // With maxJumpSteepness 0.4, the normal's y must exceed 0.6, which is slopes under about
        // 53 degrees.
        return !_steepnessTestActive || normal.y > (1.0f - maxJumpSteepness);

    }

    public bool canJumpOn(Vector3 point, Vector3 normal) {
        // The hit must also lie within 0.55 vertically of the bottom point.
        return canJumpOn(normal)
            && Mathf.Abs(_bottomPoint.y + _trans.position.y - point.y) <= (_penetrationTolerance + aboveGroundJumpTolerance);

    }

    public bool isGroundedOn(Vector3 normal) {
        // With maxSteepness 0.3, the normal's y must exceed 0.7, which is slopes under about 45.6
        // degrees.
        return !_steepnessTestActive || normal.y > (1.0f - maxSteepness);
    }

    public bool isGroundedOn(Vector3 point, Vector3 normal) {
        return isGroundedOn(normal)
            && Mathf.Abs(_bottomPoint.y + _trans.position.y - point.y) <= (_penetrationTolerance + groundedTolerance);
        
    }


    private void performGroundedRaycasts() {
        RaycastHit hit = new RaycastHit();

        // Starts 0.1 above the bottom and runs 0.55 down, ending 0.45 below it.
        Vector3 start = _bottomPoint + _trans.position + Vector.Up * _penetrationTolerance;

        if (Physics.Linecast(start,
                             start + Vector.Down * (aboveGroundJumpTolerance + _penetrationTolerance), 
                             out hit, groundLayers.value)) {
            if (isGroundedOn(hit.point, hit.normal)) {
                _grounded = true;
                // we use this variable to avoid a sliding effect in standing players when we
                // are just slightly above ground due to floating point issues
                if (Mathf.Abs(_bottomPoint.y + _trans.position.y - hit.point.y) <= 0.15f) {
                    _closelyGrounded = true;
                }
            }
            if (canJumpOn(hit.normal)) {
                _allowedToJump = true;
            }

            // Set for any hit, even one too steep to stand or jump on.
            _groundCollider = hit.collider;
        }

        if (!_grounded && doExtensiveGroundedChecks)
        {
            foreach (Vector3 vPoint in _additionalRaycastPoints)
            {
                Vector3 point = (_trans.InverseTransformDirection(vPoint) + _trans.position);
                if (Physics.Raycast(point, Vector.Down, out hit, _sideRaycastLength, groundLayers.value))
                {
                    _groundCollider = hit.collider;
                    if (canJumpOn(hit.normal))
                    {
                        _allowedToJump = true;
                    }
                    if (isGroundedOn(hit.point, hit.normal))
                    {
                        _grounded = true;
                        // Stops at the first standable hit. Earlier hits may already have replaced
                        // _groundCollider.
                        break;
                    }
                }
            }
        }
    }


    void OnCollisionStay(Collision info) {
        _inContact = true;

        // Only the contact normal is tested here, with no distance check. The loop stops at the
        // first contact that grounds.
        foreach (ContactPoint cp in info.contacts) {
            if (canJumpOn(cp.normal)) {
                _allowedToJump = true;
            }
            if (isGroundedOn(cp.normal)) {
                _grounded = true;
                _groundCollider = info.collider;
                break;
            }
        }
    }

    float calculateJumpVerticalSpeed() {
        // From the jump height and gravity we deduce the upwards speed 
        // for the character to reach at the apex.
        return Mathf.Sqrt(2 * jumpHeight * gravity);
    }

    void jump() {
        _rigidBody.isKinematic = false;

        Vector3 characterVelocity = _rigidBody.velocity;
        // On a dynamic rigidbody, the ground's vertical speed is added so the jump is relative to
        // the moving platform.
        if (_groundCollider == null || _groundCollider.attachedRigidbody == null || _groundCollider.attachedRigidbody.isKinematic) {
            characterVelocity.y = calculateJumpVerticalSpeed();
        }
        else {
            characterVelocity.y = _groundCollider.attachedRigidbody.velocity.y + calculateJumpVerticalSpeed();
        }
        _rigidBody.velocity = characterVelocity;
        // Seeds the decaying minimum vertical speed that FixedUpdate enforces.
        _shouldVerticalSpeed = characterVelocity.y;
    }
}
