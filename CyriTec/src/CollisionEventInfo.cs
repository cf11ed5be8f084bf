/// <summary>
/// Base of the per-event settings of a CollisionTriggerSystemBase.
/// </summary>
[System.Serializable]
public class CollisionEventInfo
{
}
