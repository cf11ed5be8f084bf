/*
 * Drives the driver's hand IK on the steering wheel, reacting to the cockpit enter and leave
 * messages sent for this gameObject. On boarding, it points both hand effectors at the wheel
 * targets, waits grapDelay, then blends their weights from 0 to 1 over grapDuration. On leaving,
 * it stops any blend in progress and clears the targets and weights. _enableIKProcess holds the
 * running coroutine so that unboarding can stop it.
 */
using UnityEngine;
using System.Collections;
using RootMotion.FinalIK;

public class DriverIK : GARRETRAMonoBehaviour
{
    [SerializeField]
    [Tooltip("Initial Delay before the driver will start to grap the steering wheel")]
    private float grapDelay = 2.0f;

    [SerializeField]
    [Tooltip("The duration of the blending between sitting animation and grapping steering wheel")]
    private float grapDuration = 1.0f;

    private Driver _driver;
    private FullBodyBipedIK _fbbIK;

    private IEnumerator _enableIKProcess;

    protected override void onAwake()
    {
        base.onAwake();

        _driver = GetComponent<Driver>();
        _fbbIK = GetComponent<FullBodyBipedIK>();
    }

    protected override void onEnable()
    {
        base.onEnable();
        // The listeners are added in onEnable and removed in onDisable as a pair, so a disabled
        // component does not react.
        Messenger<GameObject>.AddListener<SoundEvent>(SoundEvent.onEnterCockpit, gameObject, onBoardVehicle);
        Messenger<GameObject>.AddListener<SoundEvent>(SoundEvent.onLeaveCockpit, gameObject, onUnboardVehicle);
    }

    protected override void onDisable()
    {
        base.onDisable();
        Messenger<GameObject>.RemoveListener<SoundEvent>(SoundEvent.onEnterCockpit, gameObject, onBoardVehicle);
        Messenger<GameObject>.RemoveListener<SoundEvent>(SoundEvent.onLeaveCockpit, gameObject, onUnboardVehicle);
    }

    private void onBoardVehicle(GameObject go)
    {
        // This relies on the driven vehicle already being set when the enter message arrives.
        // Boarding sets the vehicle before it sends the message.
        VehicleExtraVisuals visuals = _driver.getDrivenVehicle().getCarVisuals();
        if (_fbbIK != null && visuals != null)
        {
            // The enumerator is kept so StopCoroutine can stop this exact instance.
            _enableIKProcess = holdSteeringWheelCO(visuals);
            StartCoroutine(_enableIKProcess);
        }
        else
        {
            Debug.LogWarning("Either the Driver seems to have no FullBodyBipedIK or the boarded Vehicle no CarVisuals; as such hand-animation according to steering wheel rotation is not possible", gameObject);
        }
    }

    private IEnumerator holdSteeringWheelCO(VehicleExtraVisuals visuals)
    {
        _fbbIK.solver.leftHandEffector.target = visuals.SteeringWheelIKLeftTarget;
        _fbbIK.solver.rightHandEffector.target = visuals.SteeringWheelIKRightTarget;

        yield return WaitForSecondsRT(grapDelay);

        float blendFactor = 0;
        while (blendFactor < 1)
        {
            // With grapDuration 1 and a 0.02 s frame, the weight grows by 0.02 per frame, so it
            // takes about 50 frames. Clamping makes the final value exactly 1, which ends the
            // loop. A zero duration gives an infinite step, which clamps to 1 in one frame.
            blendFactor = Mathf.Clamp01(blendFactor + Time.deltaTime / grapDuration);
            setIKWeigths(_fbbIK.solver.leftHandEffector, blendFactor);
            setIKWeigths(_fbbIK.solver.rightHandEffector, blendFactor);
            yield return null;
        }

        // Cleared when finished, so unboarding does not try to stop a coroutine that has already
        // ended.
        _enableIKProcess = null;
    }

    private void setIKWeigths(IKEffector effector, float blendFactor)
    {
        effector.positionWeight = blendFactor;
        effector.rotationWeight = blendFactor;
    }

    private void onUnboardVehicle(GameObject go)
    {
        if (_enableIKProcess != null)
        {
            StopCoroutine(_enableIKProcess);
        }
        _enableIKProcess = null;

        if (_fbbIK != null)
        {
            // With no targets and zero weights, the hands follow the animation again.
            _fbbIK.solver.leftHandEffector.target = null;
            _fbbIK.solver.rightHandEffector.target = null;
            setIKWeigths(_fbbIK.solver.leftHandEffector, 0);
            setIKWeigths(_fbbIK.solver.rightHandEffector, 0);
        }
    }
}
