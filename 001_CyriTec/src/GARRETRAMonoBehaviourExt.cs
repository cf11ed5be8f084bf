using UnityEngine;

/// GARRETRAMonoBehaviour with restartable coroutines.
public class GARRETRAMonoBehaviourExt : GARRETRAMonoBehaviour
{
	/// With restart, a run of the same coroutine started before is stopped first, so at most one
	/// runs (e.g. when started again on every enable).
	protected Coroutine StartCoroutine(GARRETRACoroutine coroutine, bool restart)
	{
		return restart ? ReStartCoroutine(coroutine.create()) : StartCoroutine(coroutine.create());
	}
}
