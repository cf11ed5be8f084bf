/*
 * Exposes one mission goal's Text and Toggle for other code to set.
 */
using UnityEngine.UI;

public class UIMissionGoal : GARRETRAMonoBehaviour
{
    public Text text;
    public Toggle toggle;
}
