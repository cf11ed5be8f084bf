using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A singleton that maps footstep types to prefab lists set in the inspector. The lists are
/// registered in onAwake, and a lookup picks one entry at random or falls back to the default
/// prefab. FemalePassengers and MalePassengers share values with InBus and OnRoad, so they resolve
/// to those lists.
/// </summary>
public class FootstepPrefabDatabase : GARRETRASingleton<FootstepPrefabDatabase>
{

    public enum Type
    {
        Default,
        DriverOnRoad,
        DriverInBus,
        OnRoad,
        InBus,
        FemalePassengers = InBus,
        MalePassengers = OnRoad
    }

    [SerializeField]
    private GameObject defaultFootstepPrefab;
    [SerializeField]
    private List<GameObject> driverOnRoadFootsteps = new List<GameObject>();
    [SerializeField]
    private List<GameObject> driverInBusFootsteps = new List<GameObject>();
    [SerializeField]
    private List<GameObject> onRoadFootsteps = new List<GameObject>();
    [SerializeField]
    private List<GameObject> inBusFootsteps = new List<GameObject>();

    private Dictionary<Type, List<GameObject>> _footstepPrefabs = new Dictionary<Type, List<GameObject>>();

    protected override void onAwake()
    {
        base.onAwake();

        // Clearing first means a repeated onAwake rebuilds the map instead of keeping old entries.
        _footstepPrefabs.Clear();
        _footstepPrefabs[Type.DriverOnRoad] = driverOnRoadFootsteps;
        _footstepPrefabs[Type.DriverInBus] = driverInBusFootsteps;
        _footstepPrefabs[Type.OnRoad] = onRoadFootsteps;
        _footstepPrefabs[Type.InBus] = inBusFootsteps;
    }

    /// <summary>
    /// return footsteps prefab for given type, or default if not defined or list is empty
    /// </summary>
    public GameObject getFootstepPrefab(Type type)
    {
        // Default is never in the map, so it goes straight to the fallback. A type that is
        // missing, or whose list is null or empty, also returns the default prefab.
        if (type != Type.Default)
        {
            List<GameObject> prefabs;
            if (_footstepPrefabs.TryGetValue(type, out prefabs) && prefabs != null && prefabs.Count > 0)
            {
                return HelperFunctions.getRandom(prefabs); // return random entry from list
            }
        }
        return defaultFootstepPrefab;
    }
}
