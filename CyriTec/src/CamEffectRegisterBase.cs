/*
 * Triggers a camera effect on start, when applyOnStart is set, and whenever the TriggerDelegate
 * fires. Each trigger calls the subclass's registerEffect after delay seconds.
 */
using UnityEngine;

public abstract class CamEffectRegisterBase : GARRETRAMonoBehaviour 
{
	public bool applyOnStart = true;

    public float duration = 1.0f;

    public TriggerDelegate applyOnTriggerEnter;
    public float delay;

    protected override void onStart() {
        if (applyOnStart) {
            triggerEffect();
        }
        if (applyOnTriggerEnter != null) {
            applyOnTriggerEnter.registerOnTriggerEnter(triggerEffect);
        }
    }

    public void triggerEffect() {
        Invoke(new System.Action(registerEffect), delay);
    }

	protected abstract void registerEffect();
}
