/*
 * Keeps at most one live object per GameObject name. Each instance registers in a static
 * dictionary on awake. A newcomer whose name is already held by a live instance destroys its own
 * GameObject immediately.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * Ensure that only one instance of a specific prefab exists in the scene at any given time.
 */
public class SinglePrefabInstance : GARRETRAMonoBehaviour
{
    protected override void onAwake()
    {
        registerInstance(this, ref _instances);
    }

    protected override void onDestroy()
    {
        unregisterInstance(this, ref _instances);
    }

    private static Dictionary<string, SinglePrefabInstance> _instances = new Dictionary<string, SinglePrefabInstance>();

    private static string getKey(SinglePrefabInstance inst)
    {
        return inst.gameObject.name;
    }

    public static void registerInstance(SinglePrefabInstance newInst, ref Dictionary<string, SinglePrefabInstance> registeredInstances)
    {
        string key = getKey(newInst);

        SinglePrefabInstance i;
        // The Unity null check lets a destroyed earlier instance be replaced instead of blocking
        // its name.
        if (registeredInstances.TryGetValue(key, out i) && i != null)
        {
            // There is already an instance registered => destroy the new one.
            DestroyImmediate(newInst.gameObject);
        }
        else
        {
            registeredInstances[key] = newInst;
        }

    }

    public static void unregisterInstance(SinglePrefabInstance instToRemove, ref Dictionary<string, SinglePrefabInstance> registeredInstances)
    {
        string key = getKey(instToRemove);

        SinglePrefabInstance inst;
        // The identity check matters because a rejected duplicate is destroyed under the same
        // name, and its onDestroy must not remove the surviving instance's entry.
        if (_instances.TryGetValue(key, out inst) && inst == instToRemove)
        {
            registeredInstances.Remove(key);
        }
    }
}
