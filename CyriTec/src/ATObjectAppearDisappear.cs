/// <summary>
/// Fires the inherited trigger once, either on start (index 0, after an optional delay) or on
/// destroy (index 1). Any other index never fires it.
/// </summary>
[UnityEngine.AddComponentMenu("selrolix-studios/Sound/Object Appear Disappear")]
public class ATObjectAppearDisappear : CustomTrigger
{
    [UnityEngine.HideInInspector]
    public int triggerOnFunctionIndex = 0;
    public float delay = 0.0F;

    protected override void onStart()
    {
        StartCoroutine(onStartCo());
    }

    private System.Collections.IEnumerator onStartCo()
    {
        if (triggerOnFunctionIndex == 0)
        {
            // With a delay of zero or less, trigger runs in the start frame without waiting.
            if (delay > 0)
                yield return new UnityEngine.WaitForSeconds(delay);
            trigger();
        }
    }

    protected override void onDestroy() {
        if (triggerOnFunctionIndex == 1) {
            trigger();
        }
    }
}
