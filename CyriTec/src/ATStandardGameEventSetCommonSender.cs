/// <summary>
/// On awake, writes its receiveEventsFrom into every ATStandardGameEvent on this GameObject or its
/// children, including inactive ones, that has no sender set yet.
/// </summary>
public class ATStandardGameEventSetCommonSender : GARRETRAMonoBehaviour
{
    [UnityEngine.Tooltip("Event receiver for all ATStandardGameEvents on this GameObject will be overwritten with this value.")]
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject receiveEventsFrom;


    protected override void onAwake()
    {
        base.onAwake();

        if (receiveEventsFrom)
        {
            ATStandardGameEvent[] events = 
                GetComponentsInChildren<ATStandardGameEvent>(true);

            // Events read the sender in their own onAwake, so the value only affects those that
            // awake after this component.
            foreach (ATStandardGameEvent gameEvent in events)
            {
                if (gameEvent && gameEvent.receiveEventsFrom == null)
                {
                    gameEvent.receiveEventsFrom = receiveEventsFrom;
                }
            }
        }
    }
}
