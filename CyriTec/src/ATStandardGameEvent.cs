/// <summary>
/// Subscribes callback to a named Messenger event on awake and removes it on destroy. The
/// subscription is either global or tied to one sender object: receiveEventsFrom, or this
/// GameObject when that is empty. Each event fires the trigger with the GameObject it passes,
/// unless forcedSoundSource overrides it.
/// </summary>
[UnityEngine.AddComponentMenu("selrolix-studios/Sound/Standard Game Event")]
public class ATStandardGameEvent : CustomTrigger
{
    [UnityEngine.HideInInspector]
    [UnityEngine.Tooltip("Globally listen to the event.")]
    public bool globalListener;

    [UnityEngine.HideInInspector]
    public UnityEngine.GameObject receiveEventsFrom = null;

    public UnityEngine.GameObject forcedSoundSource = null;

    private UnityEngine.GameObject _obj;

    [UnityEngine.HideInInspector]
    public string callbackName = string.Empty;

    protected override void onAwake() {
        if (globalListener)
        {
            Messenger<UnityEngine.GameObject>.AddGlobalListener(callbackName, callback);
        }
        else {
            // The resolved sender is stored so destroy removes the listener from the same object,
            // even if receiveEventsFrom changes later.
            _obj = receiveEventsFrom == null ? gameObject : receiveEventsFrom;
            Messenger<UnityEngine.GameObject>.AddListener(callbackName, _obj, callback);
        }
    }

    protected override void onDestroy()
    {
        if (globalListener)
        {
            Messenger<UnityEngine.GameObject>.RemoveGlobalListener(callbackName, callback);
        }
        else {
            Messenger<UnityEngine.GameObject>.RemoveListener(callbackName, _obj, callback);
        }
    }

    public void callback(UnityEngine.GameObject soundSource)
    {
        if (forcedSoundSource == null)
            trigger(soundSource);
        else
            trigger(forcedSoundSource);
    }
}
