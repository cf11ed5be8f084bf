using UnityEngine;

/// <summary>
/// GARRETRAMonoBehaviour with restartable coroutines.
/// </summary>
public class GARRETRAMonoBehaviourExt : GARRETRAMonoBehaviour
{
	/// <summary>
	/// With restart, a run of the same coroutine started before is stopped first, so at most one
	/// runs (e.g. when started again on every enable).
	/// </summary>
	protected Coroutine StartCoroutine(GARRETRACoroutine coroutine, bool restart)
	{
		return restart ? ReStartCoroutine(coroutine.create()) : StartCoroutine(coroutine.create());
	}
}
