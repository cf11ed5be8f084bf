using System;
using System.Collections;

/// <summary>
/// A coroutine by its method, so it can be created anew for each (re)start.
/// </summary>
public class GARRETRACoroutine
{
	readonly Func<IEnumerator> _method;

	public GARRETRACoroutine(Func<IEnumerator> method)
	{
		_method = method;
	}

	public IEnumerator create()
	{
		return _method();
	}
}
