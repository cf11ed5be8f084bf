/*
 * Lets other code subscribe to a camera's pre-cull, pre-render and post-render events without
 * being a component on that camera. Each register/unregister pair adds or removes a handler on one
 * multicast delegate. The matching Unity message then hands the cached camera to every subscriber
 * through GARRETRADelegateExecutor.
 */
using System;
using UnityEngine;

/**
 * Forwards various camera callbacks for easy binding to camera-dependent event logic.
 */
public class CameraCallbackDelegator : GARRETRAMonoBehaviour {

    public void registerOnPreRenderCallback(Action<Camera> c)
    {
        _onPreRender += c;
    }

    public void unregisterOnPreRenderCallback(Action<Camera> c)
    {
        _onPreRender -= c;
    }

    public void registerOnPreCullCallback(Action<Camera> c)
    {
        _onPreCull += c;
    }

    public void unregisterOnPreCullCallback(Action<Camera> c)
    {
        _onPreCull -= c;
    }

    public void registerOnPostRenderCallback(Action<Camera> c)
    {
        _onPostRender += c;
    }

    public void unregisterOnPostRenderCallback(Action<Camera> c)
    {
        _onPostRender -= c;
    }

    //---------------------------------------------------------------------------------------------

    protected override void onAwake()
    {
        base.onAwake();
        // Cached once, so every callback receives the Camera on this same GameObject; if there is
        // none, subscribers receive null.
        _camera = GetComponent<Camera>();
    }

    private void OnPreRender()
    {
        // Skipped when no handler is subscribed, because the delegate field is null then.
        if (_onPreRender != null) { GARRETRADelegateExecutor.Execute(_onPreRender, _camera, false); }
    }

    private void OnPostRender()
    {
        if (_onPostRender != null) { GARRETRADelegateExecutor.Execute(_onPostRender, _camera, false); }
    }

    private void OnPreCull()
    {
        if (_onPreCull != null) { GARRETRADelegateExecutor.Execute(_onPreCull, _camera, false); }
    }
    
    private Action<Camera> _onPreRender;
    private Action<Camera> _onPreCull;
    private Action<Camera> _onPostRender;
    private Camera _camera;
}
