/*
 * Spawns a list of prefabs at one chosen lifecycle moment. Each hook compares onEvent with its own
 * event and calls instantiate when they match; None never spawns. Each prefab is created through
 * ObjectPoolController and can optionally be parented to this object and have its local position
 * and rotation reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class InstantiateOnEvent : GARRETRAMonoBehaviour
{
    public enum InstantiateEvent
    {
        None,
        Awake,
        Start,
        OnEnable,
        OnDisable,
        OnDestroy,
    }



    public InstantiateEvent onEvent;
    public bool resetPosition;
    public bool resetRotation;
    [HeavyDutyInspector.ReorderableList(false, false)]
    public List<GameObject> prefabs = new List<GameObject>();
    public bool instantiateAsChildren = true;



    protected override void onAwake()
    {
        if (onEvent == InstantiateEvent.Awake)
            instantiate();
    }
    protected override void onStart()
    {
        if (onEvent == InstantiateEvent.Start)
            instantiate();
    }
    protected override void onEnable()
    {
        if (onEvent == InstantiateEvent.OnEnable)
            instantiate();
    }
    protected override void onDisable()
    {
        if (onEvent == InstantiateEvent.OnDisable)
            instantiate();
    }
    protected override void onDestroy()
    {
        if (onEvent == InstantiateEvent.OnDestroy)
            instantiate();
    }
    private void instantiate()
    {
        // Null entries are skipped, and an empty list spawns nothing.
        foreach (GameObject o in prefabs)
        {
            if (o == null)
                continue;

            GameObject g = (GameObject)ObjectPoolController.Instantiate(o);
            // Parenting happens before the resets, so the zeroed local values place the object at
            // this transform's origin.
            if (instantiateAsChildren)
                g.transform.SetParent(transform);

            if (resetPosition)
                g.transform.localPosition = Vector.Zero;
            if (resetRotation)
                g.transform.localRotation = Vector.IdentityQuat;
        }
    }
}
