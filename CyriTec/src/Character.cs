using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RootMotion.FinalIK;


// Require a character motor to be attached to the same game object
[RequireComponent(typeof(CharMotor))]
public class Character : Puppet, GARRETRAFriendSingleton<VoiceOverSystem>.Friend
{
    /// <summary>
    /// Spatial grid shared by all characters: packed cell index to the characters last registered
    /// in that cell.
    /// </summary>
    private static Dictionary<int, HashSet<Character>> _characterGrid = new Dictionary<int, HashSet<Character>>();


    /// <summary>
    /// Static, so the speed modifiers and their product apply to every Character at once.
    /// </summary>
    private static Dictionary<string, float> _speedModifier = new Dictionary<string, float>();

    /// <summary>
    /// Registers a created character in the grid.
    /// </summary>
    private static void onCreation(Character c)
    {
        updateGridFor(c);
    }

    /// <summary>
    /// Removes a deleted character from the grid.
    /// </summary>
    private static void onDeletion(Character c)
    {
        // -1 means the character was never registered, so there is nothing to remove.
        int currentCell = c.getCurrentGridCell();
        if (currentCell >= 0)
            _characterGrid[currentCell].Remove(c); //remove from cell the last updated character
    }

    /// <summary>
    /// Maps a signed coordinate onto a non-negative one.
    /// </summary>
    private static int mapCoord(int n)
    {
        // Zigzag mapping so negative cells fit in unsigned bit fields: 0→0, -1→1, 1→2, -2→3, 2→4.
        return n < 0 ? -2 * n - 1 : 2 * n;
    }

    /// <summary>
    /// Maps a non-negative coordinate back onto the signed one.
    /// </summary>
    private static int invMapCoord(int n)
    {
        // Inverse of mapCoord: 3→-2, 4→2.
        return n % 2 != 0 ? ((-n - 1) / 2) : (n / 2);
    }

    /// <summary>
    /// Returns the cell index in the hastable _cell for the current location. 
    /// </summary>
    public static int getCellIndex(Vector3 pos)
    {
        // Example: pos (-50, 0, 90) with 40 m cells gives cell (-2, 2), mapped to (3, 4), index
        // (3<<16)|4 = 196612.
        return getCellIndex(Mathf.FloorToInt(pos.x / gridCellSize), Mathf.FloorToInt(pos.z / gridCellSize));
    }

    public static int getCellIndex(int xx, int yy)
    {
        int x = mapCoord(xx);
        int y = mapCoord(yy);
        // Mapped x goes in the upper 16 bits and mapped y in the lower 16, so y must stay below
        // 65536 to avoid bleeding into x.
        return (x << 16) | y;
    }

    public static void getCellCoordinates(int index, out int x, out int y)
    {
        x = index >> 16;
        y = index & ((1 << 16) - 1);
        x = invMapCoord(x);
        y = invMapCoord(y);
    }

    /// <summary>
    /// Returns the center of the cell with the given index.
    /// </summary>
    public static Vector3 getCellCenter(int index)
    {
        int x, y;
        getCellCoordinates(index, out x, out y);
        // For index 196612, cell (-2, 2) has its center at (-60, 0, 100).
        return new Vector3((float)(x + 0.5f) * gridCellSize, 0, (float)(y + 0.5f) * gridCellSize);
    }

    public static void getCellCoordinates(Vector3 pos, out int x, out int y)
    {
        x = Mathf.FloorToInt(pos.x / gridCellSize);
        y = Mathf.FloorToInt(pos.z / gridCellSize);
    }


    private static void updateGridFor(Character c)
    {
        int oldIndex = c.getCurrentGridCell();
        int newIndex = getCellIndex(c.getPosition());

        // An unchanged cell needs no work. -1 always falls through so the first registration
        // happens.
        if (oldIndex == newIndex && oldIndex != -1)
            return; //time saver

        if (_characterGrid.ContainsKey(oldIndex))
            _characterGrid[oldIndex].Remove(c); //remove from cell the last updated character

        HashSet<Character> characterInCell;
        if (!_characterGrid.TryGetValue(newIndex, out characterInCell))
        {
            characterInCell = new HashSet<Character>();
            _characterGrid[newIndex] = characterInCell;
        }
        characterInCell.Add(c);
        c.setCurrentGridCell(newIndex);
    }

    /// <summary>
    /// Returns the list of characters in the grid index. Null if none.
    /// </summary>
    public static HashSet<Character> getCellCharacter(int index)
    {
        HashSet<Character> ret;
        return _characterGrid.TryGetValue(index, out ret) ? ret : null;
    }

    private void setCurrentGridCell(int i)
    {
        _currentGridCell = i;
    }

    private int getCurrentGridCell()
    {
        return _currentGridCell;
    }

    /// <summary>
    /// Allow or prevent this character to be automatically despawned when too far away from the mofo thunder
    /// </summary>
    public void setDistanceDespawnable(bool despawnable = true)
    {
        _distanceDespawnable = despawnable;
    }

    /// <summary>
    /// Tell us if this character can be automatically despawned when too far away from the mofo thunder
    /// </summary>
    public bool isDistanceDespawnable()
    {
        return _distanceDespawnable;
    }

    /// <summary>
    /// Use this method to schedule a despawning
    /// </summary>
    public void scheduleDespawn()
    {
        _despawnScheduled = true;
    }

    /// <summary>
    /// Indicates if this characters despawn has been scheduled
    /// </summary>
    public bool isScheduledForDespawn()
    {
        return _despawnScheduled;
    }

    public enum Gender
    {
        Male,
        Female,
    }
    public const float defaultWalkingSpeed = 2.5f;
    public const float sittingChangeDuration = 1.0f;


    private const float zeroVelocitySqr = 0.0001f;
    #region grid
    private const float gridCellSize = 40.0f;
    #endregion grid

    public bool allowFastLateralMovement = false;
    public Gender gender = Gender.Male;

    public TicketPriceClass ticketClass;

    public Color debugDensityColor = Color.white;

    public float speed = defaultWalkingSpeed;
    public float runSpeed = 5.0f;
    public float maxRotationAmount = 10.0f;

    //head has is a child transform set by the editor
    public Transform headTransform;

    //the gameobject that has the skinned mesh renderer as child
    public GameObject meshChild;

    //head direction, either to observe something or to turn somewhere
    protected Vector3 _headDir = Vector.Forward;
    private float _speedFactor = 1;

    protected CharMotor _motor;
    private bool _forceHeadDir;
    private bool _blockedMovement;

    private bool _sitting;
    private Vector3 _initMeshPos;
    private float _lastSittingChangeTime;

    private Vector3 _lastUpVector = Vector.Up;

    private bool _running;
    private bool _meshHidden;
    private List<Renderer> _charRenderer = new List<Renderer>();

    //these two can become different, when allowFastLateralMovement = false, then the smoothing towards _meshChildForwardTarget happens
    private Vector3 _meshChildForward = Vector.One;
    private Vector3 _meshChildForwardTarget = Vector.One;
    private Transform _meshChildTrans;

    private int _currentGridCell = -1;

    private bool _distanceDespawnable = true;

    private bool _despawnScheduled = false;

    private Vector3 _currMoveVector = Vector.Zero;

    #region HeadDir and Velocity stuff
    public override Vector3 getVelocity()
    {
        if (_motor.isEnabled())
            return _motor.getVelocity();

        // With the motor off (e.g. seated), velocity is derived from the current inputs at full
        // speed instead of being measured.
        Vector3 desiredMove = getForwardDirection() * getForwardInput() + getStrafeDirection() * getStrafeInput();

        if (desiredMove.sqrMagnitude > zeroVelocitySqr)
            return desiredMove.normalized * getSpeed();
        return Vector.Zero;
    }

    public override Vector3 getCameraPivotPosition()
    {
        return headTransform.position;
    }

    public float getSpeedFactor()
    {
        return _speedFactor;
    }

    public float getSpeed()
    {
        return getSpeedFactor() * (isRunning() ? runSpeed : speed);
    }

    /// <summary>
    /// Without fast lateral movement, speed scales with alignment to the mesh facing, floored at
    /// 20%. At 2.5 m/s, sideways or backwards movement gives 0.5 m/s.
    /// </summary>
    public float getSpeedIntoDirection(Vector3 dir)
    {
        if (!allowFastLateralMovement)
        {
            return getSpeed() * Mathf.Max(0.2f, Mathf.Clamp01(Vector3.Dot(dir, _meshChildForward)));
        }
        else
        {
            return getSpeed();
        }
    }

    public void setSpeedModifier(string modifierKey, float timeMultiplicator)
    {
        _speedModifier[modifierKey] = timeMultiplicator;
        updateSpeedModifier();
    }

    public float getSpeedModifier(string modifierKey)
    {
        float storedModifier = 1;
        // Unknown keys count as a neutral 1.
        if (_speedModifier.TryGetValue(modifierKey, out storedModifier))
            return storedModifier;

        return 1.0f;
    }

    /// <summary>
    /// The overall factor is the product of every modifier, e.g. 0.5 and 1.5 give 0.75. Results
    /// within 0.001 of 1 snap to exactly 1.
    /// </summary>
    private void updateSpeedModifier()
    {
        float resultingModifier = 1;
        foreach (KeyValuePair<string, float> pair in _speedModifier)
        {
            resultingModifier *= pair.Value;
        }

        if (HelperFunctions.abs(resultingModifier - 1) < 0.001f)
            resultingModifier = 1;
        _speedFactor = resultingModifier;
    }

    private void setHeadDirection(Vector3 dir)
    {
        _headDir = dir;
    }

    public Vector3 getHeadDirection()
    {
        return _headDir;
    }

    /// <summary>
    /// Returns the move vector computed in the last fixed update.
    /// </summary>
    public Vector3 getCurrMoveVector()
    {
        return _currMoveVector;
    }
    #endregion

    #region movements
    /// <summary>
    /// Blocks or unblocks the movement of this character.
    /// </summary>
    public void blockMovement(bool block)
    {
        _blockedMovement = block;
    }

    public bool isMovementBlocked()
    {
        return _blockedMovement;
    }

    public bool isGrounded()
    {
        return _motor.getGroundCollider() != null;
    }

    public bool isMeshHidden()
    {
        return _meshHidden;
    }

    public override void setPosition(Vector3 pos)
    {
        _trans.position = pos;
    }

    public void setForwardDirection(Vector3 forward, bool forceMeshRotate)
    {
        _forceHeadDir |= forceMeshRotate;

        setHeadDirection(forward);
    }

    public override void setForwardDirection(Vector3 forward)
    {
        setHeadDirection(forward);
    }

    public void setRunning(bool run)
    {
        _running = run;
    }

    public bool isRunning()
    {
        return _running;
    }

    public bool isSitting()
    {
        return _sitting;
    }

    public void setSitting(bool sit)
    {
        if (_sitting == sit)
            return;
        _sitting = sit;
        _lastSittingChangeTime = Time.time;
        // Sitting down restores the mesh to its local position from Awake.
        if (_sitting && _meshChildTrans)
            _meshChildTrans.localPosition = _initMeshPos;
    }

    public float getLastSittingChangeTime()
    {
        return _lastSittingChangeTime;
    }

    public bool isCharControllerEnabled()
    {
        return _motor.isEnabled();
    }

    /// <summary>
    /// Enables or disables the character motor.
    /// </summary>
    public virtual void enableCharController(bool enable)
    {
        _motor.setEnabled(enable);
    }

    public CharacterController getCharacterController()
    {
        return _motor.getCharacterController();
    }

    public void setUpVector(Vector3 up)
    {
        _lastUpVector = up;
        // While the motor is enabled the mesh stays upright (see getCurrentUpVector). The stored
        // up vector only takes effect once it is disabled.
        if (!_motor.isEnabled())
        {
            up.Normalize();
            _meshChildTrans.rotation = Quaternion.LookRotation(_meshChildTrans.forward, up);
        }
    }

    /// <summary>
    /// Rotates the character towards the headDir, if non-zero.
    /// </summary>
    public void applyHeadDir(bool smooth = true)
    {
        Vector3 moveVector = _headDir;
        // Only the horizontal part turns the root, so a vertical or zero head direction leaves the
        // facing unchanged.
        moveVector.y = 0;
        if (moveVector == Vector.Zero)
            return;

        moveVector.Normalize();
        _trans.forward = moveVector;

        // The mesh target follows only when forced, for a Driver, or above 0.5 m/s (0.25 squared).
        // Standing characters keep their body facing while the root turns.
        if (_forceHeadDir || this is Driver || getVelocity().sqrMagnitude > 0.25f)
        {
            _meshChildForwardTarget = moveVector;
            // The force flag is consumed here, so it applies to a single call.
            _forceHeadDir = false;
        }

        if (smooth)
            _meshChildForward = Vector3.RotateTowards(_meshChildForward, _meshChildForwardTarget, maxRotationAmount * Mathf.Deg2Rad * GARRETRATime.fixedDeltaTime, 0);
        else
            _meshChildForward = _meshChildForwardTarget;
        _meshChildTrans.rotation = Quaternion.LookRotation(_meshChildForward, getCurrentUpVector());
    }

    public Vector3 getCurrentUpVector()
    {
        return _motor.isEnabled() ? Vector.Up : _lastUpVector;
    }

    public void hideMesh(bool hide)
    {
        if (meshChild == null || _meshHidden == hide)
            return;
        _meshHidden = hide;
        for (int i = 0; i < _charRenderer.Count; i++)
            _charRenderer[i].gameObject.layer = !hide ? LayerMask.NameToLayer("CharProxy") : LayerMask.NameToLayer("InvisibleToMainCam");
    }

    #endregion movements

    #region monoBehavior

    protected override void onAwake()
    {
        base.onAwake();
        _headDir = _trans.forward;
        _motor = GetComponent<CharMotor>();
        if (meshChild)
        {
            _meshChildTrans = meshChild.transform;
            _initMeshPos = _meshChildTrans.localPosition;
            _meshChildForward = _meshChildForwardTarget = _meshChildTrans.forward;
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                if (r != null && r.enabled)
                    _charRenderer.Add(r);
            }
        }
        _distanceDespawnable = true;
        _speedModifier.Clear();
        updateSpeedModifier();
    }

    protected override void onEnable()
    {
        base.onEnable();
        StartCoroutine(updateCellLocationCo());
    }

    protected override void onStart()
    {
        base.onStart();
        onCreation(this);
    }

    protected override void onDestroy()
    {
        base.onDestroy();
        onDeletion(this);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // A character with no behaviors receives no input and stands still.
        if (getBehaviorCount() <= 0)
        {
            setForwardInput(0);
            setStrafeInput(0);
        }

        Vector3 wantedMoveDir = Vector.Zero;
        wantedMoveDir += getForwardInput() * getForwardDirection();
        wantedMoveDir += getStrafeInput() * getStrafeDirection();

        float wantedMoveDirMag = wantedMoveDir.magnitude;
        Vector3 wantedMoveDirUnit = wantedMoveDir / wantedMoveDirMag;

        if (this is Driver && !FirstPersonCamVolume.isPlayerInAnyVolume())
        { //Driver body is slightly closer to the geometry, test the direction in which we are about to move.
            // Sphere cast from 1 m above the feet with 1.5× the motor radius, reaching 0.2 m plus
            // one fixed step of travel.
            float searchRadius = _motor.getRadius() * 1.5f;

            RaycastHit[] hits = Physics.SphereCastAll(getPosition() + Vector.Up, searchRadius, wantedMoveDirUnit, 0.2f + getSpeed() * Time.fixedDeltaTime,
                    (int)Layers.Start().AddVehicles().AddVehicleInteriors().AddStatic());
            if (hits != null && hits.Length > 0)
            {
                Vector3 bottom = getPosition() + Vector.Up;
                bool foundOne = false;
                foreach (RaycastHit hit in hits)
                {
                    // Skips surfaces facing along the motion and hits where the cast origin lies
                    // behind the surface.
                    if (HelperFunctions.dot(wantedMoveDirUnit, hit.normal) > 0f || HelperFunctions.dot(bottom - hit.point, hit.normal) < 0)
                        continue;
                    // Hits on a Bus rigidbody in the Vehicle layer do not block. Every other hit
                    // counts as a wall.
                    if (hit.collider.gameObject.layer != LayerMask.NameToLayer("Vehicle") || hit.rigidbody == null || hit.rigidbody.gameObject.GetComponent<Bus>() == null)
                    {
                        if (foundOne)
                        {
                            // We hit two walls and must stop our driver.
                            wantedMoveDirUnit = Vector.Zero;
                            break;
                        }
                        else
                        {
                            Vector3 flatWallNormal = HelperFunctions.projOnXZPlane(hit.normal);
                            // Since XZ-Magnitude is no matter for the normal, normalizing would give the heights of y = -1 or y = 1 (if that would matter).
                            wantedMoveDirUnit = Vector3.ProjectOnPlane(wantedMoveDirUnit, flatWallNormal);
                            foundOne = true;
                        }
                    }
                }
            }
        }

        // A blocked character gets a zero move vector and also keeps its facing.
        if (!isMovementBlocked() && wantedMoveDirUnit.sqrMagnitude > zeroVelocitySqr)
            _currMoveVector = wantedMoveDirUnit * getSpeedIntoDirection(wantedMoveDirUnit);
        else
            _currMoveVector = Vector.Zero;

        if (!isMovementBlocked())
        {
            applyHeadDir(true);
        }
    }

    private IEnumerator updateCellLocationCo()
    {
        // The random start offset staggers characters, so their grid updates spread across frames
        // instead of all landing on the same one.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.25f));

        while (true)
        {
            updateGridFor(this);
            yield return new WaitForSeconds(0.25f);
        }
    }
    #endregion

}
