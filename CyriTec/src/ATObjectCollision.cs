/// <summary>
/// Fires the inherited trigger when a collider enters (index 0) or exits (index 1) this object's
/// trigger volume, optionally only for one chosen collider. Repeats closer together than
/// minTimeBetweenPlay seconds are dropped.
/// </summary>
[UnityEngine.AddComponentMenu("selrolix-studios/Sound/Object Collision")]
public class ATObjectCollision : CustomTrigger
{
    [UnityEngine.HideInInspector]
    public int triggerOnFunctionIndex = 0;

    public UnityEngine.Collider onlyTriggerForCollider = null;
    public float minTimeBetweenPlay = 0.1F;

    private float _lastTriggerTime = -1;

    void OnTriggerEnter(UnityEngine.Collider coll)
    {
        if (triggerOnFunctionIndex == 0)
        {
            triggerSound(coll);
        }
    }

    void OnTriggerExit(UnityEngine.Collider coll)
    {
        if (triggerOnFunctionIndex == 1)
        {
            triggerSound(coll);
        }
    }

    private void triggerSound(UnityEngine.Collider coll) {
        if (onlyTriggerForCollider == null || coll == onlyTriggerForCollider)
        {
            // A negative last time means nothing has fired yet, so the first call is never
            // throttled. Otherwise, with a last time of 2.0 and an interval of 0.1, calls before
            // time 2.1 are dropped.
            if (_lastTriggerTime >= 0 &&
                _lastTriggerTime + minTimeBetweenPlay > UnityEngine.Time.time) {
                return;
            }

            _lastTriggerTime = UnityEngine.Time.time;
            trigger();
        }
    }
}
