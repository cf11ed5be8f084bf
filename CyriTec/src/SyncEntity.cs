/// <summary>
/// Abstract base deriving from GARRETRAMonoBehaviour that adds no members of its own.
/// </summary>
public abstract class SyncEntity : GARRETRAMonoBehaviour
{
}
