using System;
using UnityEngine;

/// <summary>
/// Singleton that forwards every Unity log message to the registered callbacks.
/// </summary>
public class GARRETRALogCallback : GARRETRAMonoBehaviour
{
    /// <summary>
    /// Automatically used and created from RegisterLogCallback() / UnregisterLogCallback(), to force this class to never be null
    /// </summary>
    private static GARRETRALogCallback _inst;
    /// <summary>
    /// Automatically used from RegisterLogCallback() / UnregisterLogCallback()
    /// </summary>
    private Application.LogCallback _callbacks;


    /// <summary>
    /// Returns the instance of this class with guaranteeing that it cannot be null.
    /// If no instance exists it will be created automatically.
    /// </summary>
    protected static GARRETRALogCallback inst
    {
        // Reading this can create a new GameObject when no instance exists in the scene.
        get
        {
            if (_inst == null)
            {
                _inst = FindObjectOfType(typeof(GARRETRALogCallback)) as GARRETRALogCallback;
                if (_inst == null)
                {
                    GameObject obj = new GameObject("GARRETRALogCallback_Singleton");
                    _inst = obj.AddComponent<GARRETRALogCallback>();
                }
            }
            return _inst;
        }
    }


    //___________________________________________________________________________________________________________
    /// <summary>
    /// Registers a callback to the Application.LogCallback via Application.logMessageReceived.
    /// It automatically populates all parameters and catches all exceptions for you.
    /// </summary>
    public static void RegisterLogCallback(Application.LogCallback callback)
    {
        // The add is skipped when FindIndexOf reports the callback already in the invocation list,
        // so registering twice does not deliver each message twice.
        if (inst._callbacks == null || HelperFunctions.FindIndexOf(inst._callbacks.GetInvocationList(), callback) == -1)
            inst._callbacks += callback;
    }
    /// <summary>
    /// Removes a callback from the invokation list which is executed by the Application.LogCallback
    /// </summary>
    public static void UnregisterLogCallback(Application.LogCallback callback)
    {
        // Uses _inst rather than inst so unregistering never creates a singleton just to remove
        // from it.
        if (_inst)
            _inst._callbacks -= callback;
    }


    //___________________________________________________________________________________________________________
    protected override void onAwake()
    {
        // first set instance if possible
        if (_inst == null)
            _inst = this;

        // if it already exists kill this instance
        else if (_inst != this)
        {
            Debug.Log("Removing double instance of GARRETRALogCallback");
            // Destroys only this component, not its GameObject. The return keeps the duplicate
            // from subscribing to logMessageReceived.
            Destroy(this);
            return;
        }

        Application.logMessageReceived += handler;
    }
    protected override void onDestroy()
    {
        // Only the active instance unsubscribes, because a destroyed duplicate never subscribed.
        if (_inst == this)
        {
            Application.logMessageReceived -= handler;
            _inst = null;
        }
        _callbacks = null;
    }

    private void handler(string msg, string stackTrace, LogType type)
    {
        if (_callbacks == null)
            return;

        // Each callback is called separately, so one that throws is logged and the remaining
        // callbacks still run.
        foreach (Application.LogCallback c in _callbacks.GetInvocationList())
        {
            try
            { c(msg, stackTrace, type); }
            catch (Exception ex)
            { Debug.LogException(ex); }
        }
    }
}
