/*
 * Plays or stops an audio item on a game object when a subclass calls trigger or an animation
 * event calls triggerForAnimationEvents. Play depends on triggerProbability and, optionally, on
 * the listener from AudioLODSystem being within the item's maximum distance; a negative volume
 * plays at full volume. Stop acts immediately, or after triggerDelay in a coroutine, and then
 * stops the first matching audio object among the target's direct children.
 */
using System.Collections;
using UnityEngine;


public class CustomTrigger : GARRETRAMonoBehaviour
{
    [HideInInspector] public string triggerEvent = "UnSet";
    [HideInInspector] public int triggerAudioCategory;
    [HideInInspector] public float volume = 1f;
    public AudioTriggerActions triggerAction;
    [Tooltip("The selected action is triggered after this delay.")] public float triggerDelay;
    [Tooltip("The selected action is triggered with the following probability.")] public float triggerProbability = 1f;
    public bool performDistanceCheck;

    protected void trigger()
    {
        this.trigger(gameObject);
    }

    protected void trigger(GameObject gobj)
    {
        // The default "UnSet" event makes the trigger do nothing.
        if (this.triggerEvent == "UnSet")
        {
            return;
        }

        // The float Random.Range includes both ends, so a probability of 1 always plays.
        if (this.triggerAction == AudioTriggerActions.Play && Random.Range(0f, 1f) <= this.triggerProbability)
        {
            // When no listener is found, the distance check is skipped and the sound plays anyway.
            if (this.performDistanceCheck && AudioLODSystem.instance.getAudioListener() != null)
            {
                var audioListenerPos = AudioLODSystem.instance.getAudioListener().transform.position;
                if (Vector3.Distance(gobj.transform.position, audioListenerPos) > getAudioItemMaxDistance(this.triggerEvent))
                {
                    return;
                }
            }

            if (this.volume < 0f)
            {
                AudioController.Play(this.triggerEvent, gobj.transform, 1f, this.triggerDelay);
            }
            else
            {
                AudioController.Play(this.triggerEvent, gobj.transform, this.volume, this.triggerDelay);
            }
        }
        else if (this.triggerAction == AudioTriggerActions.Stop)
        {
            if (this.triggerDelay > 0f)
            {
                this.StartCoroutine(this.stopAudioItemCo(gobj));
            }
            else
            {
                stopAudioItemOfTransform(this.triggerEvent, gobj.transform);
            }
        }
    }

    public void triggerForAnimationEvents()
    {
        this.trigger(this.gameObject);
    }

    IEnumerator stopAudioItemCo(GameObject gobj)
    {
        yield return new WaitForSeconds(this.triggerDelay);
        stopAudioItemOfTransform(this.triggerEvent, gobj.transform);
    }

    public static void stopAudioItemOfTransform(string audioItem, Transform parent)
    {
        // Searches only direct children, and stops only the first playing, non-fading object whose
        // ID matches.
        foreach (Transform child in parent)
        {
            AudioObject childAudio = child.GetComponent<AudioObject>();
            if (childAudio != null && !childAudio.isFadingOut && childAudio.audioID == audioItem && childAudio.IsPlaying())
            {
                childAudio.Stop();
                break;
            }
        }
    }

    /// <summary>
    /// Uses the item's own max distance when it overrides source settings. Otherwise it reads the
    /// AudioSource on the category's prefab, or on the controller's prefab if the category has
    /// none.
    /// </summary>
    public static float getAudioItemMaxDistance(string audioItemName)
    {
        var audioItem = AudioController.GetAudioItem(audioItemName);
        if (audioItem.overrideAudioSourceSettings)
        {
            return audioItem.audioSource_MaxDistance;
        }
        else
        {
            //get the default audio prefab max distance
            return audioItem.category.AudioObjectPrefab != null
                ? audioItem.category.AudioObjectPrefab.GetComponent<AudioSource>().maxDistance
                : audioItem.category.audioController.AudioObjectPrefab.GetComponent<AudioSource>().maxDistance;
        }
    }
}
