using UnityEngine.UI;

public class ReputationBar : GARRETRAMonoBehaviour
{
    /// <summary>
    /// Bar that represents the reputation towards levelling up, 
    /// </summary>
    [UnityEngine.SerializeField]
    Slider progress;

    /// <summary>
    /// Shows the current reputation level of company
    /// </summary>
    [UnityEngine.SerializeField]
    Text level;

    /// <summary>
    /// Sets both ui elements of UIState to the parameters specified
    /// </summary>
    /// <param name="repProgress">between 0 and 1</param>
    /// <param name="repLevel">shares display tier</param>
    public void setReputation(float repProgress, float tmpRepProgress, int repLevel)
    {
        // The value is set on the slider as given; on a 0 to 1 slider, 0.5 fills half the bar.
        // tmpRepProgress is not shown.
        progress.value = repProgress;
        level.text = repLevel.ToString();
    }
}
