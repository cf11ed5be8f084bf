/// <summary>
/// Samples the object's world or local rotation, chosen by detectLocalRotationOnly, every
/// updateInterval seconds. The angle turned becomes a smoothed speed in degrees per second, which
/// flips a moving/resting state across two thresholds. Each flip sets triggerAction to Play or
/// Stop, swapped by playWhenAtRest, then fires the trigger.
/// </summary>
[UnityEngine.AddComponentMenu("selrolix-studios/Sound/Object Rotation")]
public class ATObjectRotation : CustomTrigger
{
    public bool playWhenAtRest;
    public bool detectLocalRotationOnly;

    public float minTimeBetweenPlays = 0.1F;
    public float updateInterval = 0.1f;
    public float minSpeedForMotion = 5;
    public float maxSpeedForRest = 1f;

    private float _lastStartTime = -1;
    private UnityEngine.Transform _trans;
    private UnityEngine.Quaternion _rot;
    private Smoother.Value<float> _speed;
    private float _inverseUpdateInterval = 1.0f;
    private bool _moving = false;

    protected override void onEnable() {
        InvokeRepeating(checkMotion, updateInterval);
    }

    protected override void onAwake()
    {
        _inverseUpdateInterval = 1.0f / updateInterval;
        _lastStartTime = UnityEngine.Time.time - minTimeBetweenPlays;
        _trans = transform;
        if (detectLocalRotationOnly)
            _rot = _trans.localRotation;
        else
            _rot = _trans.rotation;
        _speed = new Smoother.Value<float>(0.0f);
    }

    void checkMotion() {
        UnityEngine.Quaternion newRot;
        if (detectLocalRotationOnly)
            newRot = _trans.localRotation;
        else
            newRot = _trans.rotation;

        // Quaternion.Angle gives an unsigned angle in degrees. For example, 1 degree over a 0.1 s
        // interval feeds 10 degrees per second into the smoother, above the default start
        // threshold of 5.
        float newRotation = UnityEngine.Quaternion.Angle(newRot, _rot);
        float newSpeed = Smoother.exponential(ref _speed, newRotation * _inverseUpdateInterval, 0.5f);
        _rot = newRot;

        if (_moving)
        {
            if (maxSpeedForRest >= 0 &&
                newSpeed < maxSpeedForRest)
            {
                triggerAction = playWhenAtRest ? AudioTriggerActions.Play : AudioTriggerActions.Stop;
                _moving = false;
                trigger();
            }
        }
        else
        {
            if (minSpeedForMotion >= 0 &&
                newSpeed > minSpeedForMotion &&
                UnityEngine.Time.time > _lastStartTime + minTimeBetweenPlays)
            {
                // Only motion starts are rate-limited by minTimeBetweenPlays. Returning to rest
                // fires without that check.
                _lastStartTime = UnityEngine.Time.time;
                triggerAction = playWhenAtRest ? AudioTriggerActions.Stop : AudioTriggerActions.Play;
                _moving = true;
                trigger();
            }
        }
    }
}
