/*
 * Releases this object through ObjectPoolController once none of the renderers found on it or its
 * children at awake is visible, and keeps checking while enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class DestroyWhenInvisible : GARRETRAMonoBehaviour
{
    protected override void onAwake()
    {
        _renderers.Clear();
        _renderers.AddRange(GetComponentsInChildren<Renderer>());
    }

    protected override void onEnable()
    {
        // With no renderers nothing is scheduled, so such an object is never released by this
        // component.
        if (_renderers.Count > 0)
        {
            InvokeRepeating(checkRenderers, 1);
        }
    }

    private void checkRenderers()
    {
        foreach (var rendererItem in _renderers)
        {
            if (rendererItem.isVisible) { return; }
        }

        ObjectPoolController.Destroy(gameObject);
    }

    private List<Renderer> _renderers = new List<Renderer>();
}
