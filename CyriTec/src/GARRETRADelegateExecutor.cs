/*
 * Calls every handler subscribed to an Action separately, so an exception from one handler is
 * logged and the rest still run. Each Execute overload takes a snapshot of the delegate's
 * invocation list. It walks that list in subscription order, or in reverse when reverse is set,
 * and hands each entry to a matching private helper that casts, invokes and catches. The receiver
 * must not be null: calling GetInvocationList on a null delegate throws before any handler runs.
 */
using System;
using UnityEngine;

public static class GARRETRADelegateExecutor
{
	public static void Execute<T, T2, T3> (this Action<T, T2, T3> self, T param, T2 param2, T3 param3, bool reverse = false)
	{
		// Delegates are immutable, so this array is a fixed snapshot. Handlers added or removed by
		// a handler during the loop take effect only on the next Execute.
		Delegate[] invocationList = self.GetInvocationList ();

		// Reverse order runs the most recently subscribed handler first.
		if (reverse) {
			for (int i = invocationList.Length - 1; i >= 0; i--) {
				ExecuteItemFromDelegateList (invocationList, i, param, param2, param3);
			}
		} else {
			for (int i = 0; i < invocationList.Length; i++) {
				ExecuteItemFromDelegateList (invocationList, i, param, param2, param3);
			}
		}
	}

	private static void ExecuteItemFromDelegateList<T, T2, T3> (Delegate[] delegates, int i, T param, T2 param2, T3 param3)
	{
		// The try wraps a single handler, so its exception is logged through Debug.LogException
		// and the caller's loop moves on to the next entry.
		try {
			Action<T, T2, T3> action = (Action<T, T2, T3>)delegates [i];
			action (param, param2, param3);
		} catch (System.Exception e) {
			Debug.LogException (e);
		}
	}

	public static void Execute<T, T2> (this Action<T, T2> self, T param, T2 param2, bool reverse = false)
	{
		Delegate[] invocationList = self.GetInvocationList ();

		if (reverse) {
			for (int i = invocationList.Length - 1; i >= 0; i--) {
				ExecuteItemFromDelegateList (invocationList, i, param, param2);
			}
		} else {
			for (int i = 0; i < invocationList.Length; i++) {
				ExecuteItemFromDelegateList (invocationList, i, param, param2);
			}
		}
	}

	private static void ExecuteItemFromDelegateList<T, T2> (Delegate[] delegates, int i, T param, T2 param2)
	{
		try {
			Action<T, T2> action = (Action<T, T2>)delegates [i];
			action (param, param2);
		} catch (System.Exception e) {
			Debug.LogException (e);
		}
	}

	public static void Execute<T> (this Action<T> self, T param, bool reverse = false)
	{
		Delegate[] invocationList = self.GetInvocationList ();

		if (reverse) {
			for (int i = invocationList.Length - 1; i >= 0; i--) {
				ExecuteItemFromDelegateList (invocationList, i, param);
			}
		} else {
			for (int i = 0; i < invocationList.Length; i++) {
				ExecuteItemFromDelegateList (invocationList, i, param);
			}
		}
	}

	private static void ExecuteItemFromDelegateList<T> (Delegate[] delegates, int i, T param)
	{
		try {
			Action<T> action = (Action<T>)delegates [i];
			action (param);
		} catch (System.Exception e) {
			Debug.LogException (e);
		}
	}

	/// <summary>
	/// With verbose set, each handler's target object and method are logged before and after the
	/// call. A handler that throws gets its start line but no finish line.
	/// </summary>
	public static void Execute (this Action self, bool reverse = false, bool verbose = false)
	{
		Delegate[] invocationList = self.GetInvocationList ();

		if (reverse) {
			for (int i = invocationList.Length - 1; i >= 0; i--) {
				ExecuteItemFromDelegateList (invocationList, i, verbose);
			}
		} else {
			for (int i = 0; i < invocationList.Length; i++) {
				ExecuteItemFromDelegateList (invocationList, i, verbose);
			}
		}
	}

	private static void ExecuteItemFromDelegateList (Delegate[] delegates, int i, bool verbose)
	{
		try {
			Action action = (Action)delegates [i];

			if (verbose)
				Debug.LogFormat ("Executing action: {0}.{1}", action.Target, action.Method);
			action ();
			if (verbose)
				Debug.LogFormat ("Finished action: {0}.{1}", action.Target, action.Method);
		} catch (System.Exception e) {
			Debug.LogException (e);
		}
	}
}
