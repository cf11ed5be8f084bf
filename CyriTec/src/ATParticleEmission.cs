/// <summary>
/// Polls a particle system each frame and fires Play while its live particle count is inside the
/// inclusive min–max range, Stop while it is outside. By default only a change between the two
/// fires, tracked in _lastAction. With triggerRepetitiveIfAboveLimit set, the current action fires
/// every frame.
/// </summary>
[UnityEngine.AddComponentMenu("selrolix-studios/Sound/Particle Emission")]
public class ATParticleEmission : CustomTrigger
{
    public UnityEngine.ParticleSystem particleSystemToObserve;
    public bool triggerRepetitiveIfAboveLimit;

    public int minParticleCountToTrigger = 1;
    public int maxParticleCountToTrigger = 1000;

    /// <summary>
    /// Starting at Stop means a count already out of range in the first frame fires nothing in
    /// non-repetitive mode, while one in range fires Play.
    /// </summary>
    private AudioTriggerActions _lastAction = AudioTriggerActions.Stop;

    protected override void onAwake()
    {
        // Without an assigned system, one on this same GameObject is used.
        if (!particleSystemToObserve)
        {
            particleSystemToObserve = GetComponent<UnityEngine.ParticleSystem>();
        }

        if (triggerAction != AudioTriggerActions.Play) {
            triggerAction = AudioTriggerActions.Play;
        }
    }

    void Update()
    {
        if (!particleSystemToObserve)
            return;

        if (particleSystemToObserve.particleCount >= minParticleCountToTrigger &&
            particleSystemToObserve.particleCount <= maxParticleCountToTrigger)
        {
            triggerAction = AudioTriggerActions.Play;
            if (triggerRepetitiveIfAboveLimit)
            {
                trigger(gameObject);
            }
            else if (_lastAction != triggerAction)
            {
                trigger(gameObject);
            }
            _lastAction = triggerAction;
        }

        if (particleSystemToObserve.particleCount < minParticleCountToTrigger ||
            particleSystemToObserve.particleCount > maxParticleCountToTrigger)
        {
            triggerAction = AudioTriggerActions.Stop;
            if (triggerRepetitiveIfAboveLimit)
            {
                trigger(gameObject);
            }
            else if (_lastAction != triggerAction)
            {
                trigger(gameObject);
            }
            _lastAction = triggerAction;
        }
    }
}
