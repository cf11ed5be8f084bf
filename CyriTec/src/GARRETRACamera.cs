/*
 * Keeps a static reference to the main camera. An enabled camera tagged MainCamera claims it and
 * disabling clears it. The getter falls back to Camera.main and adds this component there, so that
 * camera clears the reference when disabled.
 */
using UnityEngine;

public class GARRETRACamera : GARRETRAMonoBehaviour
{
    public GARRETRACamera()
    {
    }

    public static Camera main
    {
        get
        {
            if (_currMainCam == null)
            {
                _currMainCam = Camera.main;

                if (_currMainCam != null && _currMainCam.GetComponent<GARRETRACamera>() == null)
                {
                    _currMainCam.gameObject.AddComponent<GARRETRACamera>();
                    Debug.Log("GARRETRACamera component auto-added to MainCamera: " + _currMainCam.name, _currMainCam);
                }
            }

            return _currMainCam;
        }
    }

    protected override void onAwake()
    {
        base.onAwake();
        _camera = GetComponent<Camera>();
        if (_camera == null)
        {
            Debug.LogWarning("GARRETRACamera needs a camera component!");
            Destroy(this);
        }
    }

    protected override void onEnable()
    {
        base.onEnable();
        if (tag == "MainCamera")
        {
            _currMainCam = _camera;
        }
    }

    protected override void onDisable()
    {
        // Cleared only when this is the cached camera, so disabling any other camera leaves the
        // reference intact.
        if (_currMainCam == _camera)
        {
            _currMainCam = null;
        }
        base.onDisable();
    }

    private Camera _camera;

    private static Camera _currMainCam;
}
