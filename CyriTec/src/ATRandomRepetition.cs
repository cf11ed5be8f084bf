/// <summary>
/// Fires the trigger once startDelay seconds have passed after start. It then repeats at intervals
/// drawn at random between minPeriod and maxPeriod seconds.
/// </summary>
[UnityEngine.AddComponentMenu("selrolix-studios/Sound/Random Repetition")]
public class ATRandomRepetition : CustomTrigger
{
    public float startDelay;

    public float minPeriod = 1;
    public float maxPeriod = 1;

    private float _nextTriggerTime;

    protected override void onStart()
    {
        _nextTriggerTime = UnityEngine.Time.time + startDelay;
    }

    void Update()
    {
        if (_nextTriggerTime < UnityEngine.Time.time)
        {
            trigger(gameObject);
            _nextTriggerTime = UnityEngine.Time.time + UnityEngine.Random.Range(minPeriod, maxPeriod);
        }
    }
}
