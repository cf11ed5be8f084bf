/*
 * Tracks whether this object's Renderer is seen by any camera, using Unity's visibility messages,
 * and forwards each change to a callback. isRenderedBy narrows this to one camera by testing the
 * renderer bounds against that camera's frustum.
 */
using UnityEngine;
using Object = UnityEngine.Object;

/**
 * Execute callback when this object's visibility changes.
 */
public class OnVisibilityChangeDelegate : GARRETRAMonoBehaviour
{
    public visiblityHasChanged callbackOnVisiblityChange;

    public bool isVisible()
    {
        return _isVisible;
    }

    protected override void onAwake()
    {
        _renderer = GetComponent<Renderer>();
        if (_renderer == null) { Debug.LogWarning("OnVisibilityChangeDelegate can't work if the GameObject has no Renderer!", gameObject); }
    }

    private void OnBecameVisible()
    {
        _isVisible = true;
        if (callbackOnVisiblityChange != null) { callbackOnVisiblityChange(true); }
    }

    private void OnBecameInvisible()
    {
        _isVisible = false;
        if (callbackOnVisiblityChange != null) { callbackOnVisiblityChange(false); }
    }

    public bool isRenderedBy(Camera cam = null)
    {
        // Without a Renderer the visibility messages never arrive, so the flag stays false and
        // this returns before _renderer is used.
        if (!isVisible()) { return false; }

        if (cam == null) { cam = GARRETRACamera.main; } // Default camera.
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);

        // The test uses the bounding box, so a box that partly overlaps the frustum counts as
        // rendered.
        return GeometryUtility.TestPlanesAABB(planes, _renderer.bounds);
    }
    //---------------------------------------------------------------------------------------------
    private bool _isVisible;
    private Renderer _renderer;
}
