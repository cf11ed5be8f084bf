/// Base of the per-event settings of a CollisionTriggerSystemBase.
[System.Serializable]
public class CollisionEventInfo
{
}
