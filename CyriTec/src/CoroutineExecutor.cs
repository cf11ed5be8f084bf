using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// It declares no members; all behaviour comes from GARRETRAFriendSingleton.
/// </summary>
public class CoroutineExecutor : GARRETRAFriendSingleton<CoroutineExecutor>
{
}
