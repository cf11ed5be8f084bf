/*
 * Registers the AudioSource on the same object with AudioLODSystem when started, and unregisters
 * it again when destroyed.
 */
using UnityEngine;

public class AudioLODRegisterSource : GARRETRAMonoBehaviour
{
    private AudioSource _src;


    protected override void onStart()
    {
        base.onStart();
        this._src = this.GetComponent<AudioSource>();
        AudioLODSystem.instance.registerAudioSource(this._src);
    }

    protected override void onDestroy()
    {
        AudioLODSystem.instance.unregisterAudioSource(this._src);
        base.onDestroy();
    }
}
