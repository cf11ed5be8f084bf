/*
 * Turns a character's head towards the player, or towards the bus the player drives, using a
 * FinalIK LookAtIK component. onEnable creates a child target transform and points the solver at
 * it. Every LateUpdate, updateLookAtTarget picks a position and a target weight of 0 or 1, the
 * target transform is moved there, and the applied weight moves linearly towards the target over
 * lookAtReactionTime so the head turns in and out smoothly. Subclasses override updateLookAtTarget
 * and reuse setAsTargetIfValid for the distance and angle test.
 */
using RootMotion.FinalIK;
using UnityEngine;

public class HeadIKController : GARRETRAMonoBehaviour
{
    [SerializeField]
    private float lookAtReactionTime = 1.0f;

    [SerializeField]
    private float lookAtPlayerDistance = 8f;

    [SerializeField]
    private float lookAtPlayerAngle = 45f; // in degrees (from straight ahead)

    [SerializeField]
    private float lookAtBusDistance = 15f;

    [SerializeField]
    private float lookAtBusAngle = 40f; // in degrees (from straight ahead)

    private Smoother.Value<float> _currWeight;
    private float _targetWeight;

    private Transform _trans;
    private Transform _lookAtTrans;

    private LookAtIK _lookAtIK;

    protected Character _char;

    private void setLookAtPos(Vector3 pos)
    {
        _lookAtTrans.position = pos;
    }

    private void setWeight(float f)
    {
        // Sets the overall look-at weight to f while the other solver weights stay fixed, so a
        // weight of 0 turns the effect off.
        _lookAtIK.solver.SetLookAtWeight(f, 0f, 1f, 0.5f, 0.5f, 0.5f, 0.3f);
    }

    protected override void onEnable()
    {
        base.onEnable();

        _trans = transform;

        _char = GetComponent<Character>();

        _lookAtIK = GetComponent<LookAtIK>();
        _targetWeight = 0f;

        _currWeight = new Smoother.Value<float>(0f);

        // The target is created only once, 1.7 m up and 3 m ahead of the character, and is reused
        // on later enables.
        if (_lookAtTrans == null)
        {
            GameObject goLookAtTarget = new GameObject("LookAtTarget");
            _lookAtTrans = goLookAtTarget.transform;
            _lookAtTrans.parent = _trans;
            _lookAtTrans.localRotation = Quaternion.identity;
            _lookAtTrans.localPosition = new Vector3(0f, 1.7f, 3f);
        }

        if (_lookAtIK != null)
        {
            _lookAtIK.solver.target = _lookAtTrans;
            setWeight(0f);
        }
    }

    // for passengers this updates the targetWeight and the target when next to the bus
    protected virtual void updateLookAtTarget( out float targetWeight, out Vector3 pos )
    {
        targetWeight = 0f;
        
        // default is the player's position, if bus is being driven, then we aim for the bus
        Bus driverBus = Registry.player.getDrivenVehicle() as Bus;
        // The target is raised 1.7 m above the player or bus position, roughly to head height.
        pos =  (driverBus == null) ? Registry.player.getPosition() : driverBus.getPosition();
        pos += Vector3.up * 1.7f;
        // a driven bus is only looked at while it is moving
        var maxDistance = (driverBus == null) ? lookAtPlayerDistance : (driverBus.getForwardSpeed() > 0.5f ? lookAtBusDistance : 0f);
        // A stopped or reversing bus gets a maximum distance of 0, which the distance test can
        // never pass, so the weight stays 0.
        var maxAngle = (driverBus == null) ? lookAtPlayerAngle : lookAtBusAngle;
        setAsTargetIfValid(pos, out targetWeight, maxDistance, maxAngle);
    }

    protected void setAsTargetIfValid( Vector3 pos, out float targetWeight, float maxDistance, float maxAngle )
    {
        targetWeight = 0f;
        var delta = pos - _trans.position;
        delta.y = 0f;

        // Checks only the horizontal distance and the angle from the head direction, or the
        // transform's forward without a Character, e.g. a player 6 m away at 30 degrees passes the
        // 8 m and 45 degree defaults and gets weight 1.
        if (delta.sqrMagnitude < HelperFunctions.squared(maxDistance))
        {
            float heading = Vector3.Angle(delta,
                _char != null ? _char.getHeadDirection() : _trans.forward);
            if (heading < maxAngle)
            {
                targetWeight = 1f;
            }
        }
    }

    protected void LateUpdate()
    {
        // Nothing to look at without a player, and nothing to drive without the IK component; the
        // current weight is left unchanged in both cases.
        if (Registry.player == null)
        {
            return;
        }

        if (_lookAtIK == null)
        {
            return;
        }

        Vector3 targetPos;

        updateLookAtTarget( out _targetWeight, out targetPos );
        setLookAtPos(targetPos);
        setWeight(Smoother.linear(ref _currWeight, _targetWeight, lookAtReactionTime, false));
    }
}
