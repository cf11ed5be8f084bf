/// <summary>
/// Samples the object's position every updateInterval seconds, turns the distance moved into a
/// smoothed speed, and switches between moving and resting across two separate thresholds. Each
/// switch sets triggerAction to Play or Stop, swapped by playWhenAtRest, and fires the trigger. The
/// position comes from the collider's attached rigidbody or this object's rigidbody when one is
/// found, otherwise from the transform.
/// </summary>
[UnityEngine.AddComponentMenu("selrolix-studios/Sound/Object Motion")]
public class ATObjectMotion : CustomTrigger
{
    public bool playWhenAtRest;

    public float minTimeBetweenPlays = 0.1F;
    public float updateInterval = 0.5f;
    public float minSpeedForMotion = 1;
    public float maxSpeedForRest = 0.1f;

    private float _lastStartTime = -1;
    private UnityEngine.Rigidbody _rb;
    private UnityEngine.Transform _trans;
    private UnityEngine.Vector3 _pos;
    private Smoother.Value<float> _speed;
    private float _inverseUpdateInterval = 1.0f;
    private bool _moving = false;

    protected override void onEnable()
    {
        InvokeRepeating(checkMotion, updateInterval);
    }

	protected override void onAwake()
    {
        // Multiplying one sample's distance by this gives speed per second. For example, 0.2 units
        // over a 0.5 s interval gives 1/0.5 = 2, so 0.2 × 2 = 0.4.
        _inverseUpdateInterval = 1.0f / updateInterval;
        // Backdating the last start keeps the first motion start from being held back by
        // minTimeBetweenPlays.
        _lastStartTime = UnityEngine.Time.time - minTimeBetweenPlays;
        _rb = GetComponent<UnityEngine.Collider>() != null ? GetComponent<UnityEngine.Collider>().attachedRigidbody : GetComponent<UnityEngine.Rigidbody>();
        _trans = transform;
        if (_rb)
            _pos = _rb.position;
        else
            _pos = _trans.position;
        _speed = new Smoother.Value<float>(0.0f);
    }

    void checkMotion()
    {
        UnityEngine.Vector3 newPos;
        if (_rb)
            newPos = _rb.position;
        else
            newPos = _trans.position;

        float newMovement = (newPos - _pos).magnitude;
        float newSpeed = Smoother.exponential(ref _speed, newMovement * _inverseUpdateInterval, 0.5f);
        _pos = newPos;

        if (_moving)
        {
            // A negative threshold disables its transition. Starting needs a speed above
            // minSpeedForMotion and stopping needs one below maxSpeedForRest, so speeds between
            // the two keep the current state.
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
                _lastStartTime = UnityEngine.Time.time;
                triggerAction = playWhenAtRest ? AudioTriggerActions.Stop : AudioTriggerActions.Play;
                _moving = true;
                trigger();
            }
        }
    }
}
