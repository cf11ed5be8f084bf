/*
 * Remembers this object's world position and rotation at Awake. reset() writes them back, either
 * on demand or automatically on enable or disable, depending on resetEvent.
 */
using UnityEngine;

[AddComponentMenu("selrolix-studios/Utility/Reset Transform On Event (position, rotation)")]
public class ResetTransformOnEvent : GARRETRAMonoBehaviour
{
    public enum ResetEvent
    {
        None,
        OnEnable,
        OnDisable,
    }

    public ResetEvent resetEvent;
    public bool resetPosition = true;
    public bool resetRotation = true;

    private Vector3 _pos;
    private Quaternion _rot;
    private Transform _trans;


    /// <summary>
    /// The pose is captured once, in world space, so every reset returns to the pose at Awake.
    /// </summary>
    protected override void onAwake()
    {
        _trans = transform;
        _pos = _trans.position;
        _rot = _trans.rotation;
    }

    /// <summary>
    /// Relies on onAwake having set _trans.
    /// </summary>
    public void reset()
    {
        if (resetPosition)
            _trans.position = _pos;
        if (resetRotation)
            _trans.rotation = _rot;
    }

    protected override void onEnable()
    {
        if (resetEvent == ResetEvent.OnEnable)
            reset();
    }
    protected override void onDisable()
    {
        if (resetEvent == ResetEvent.OnDisable)
            reset();

    }
}
