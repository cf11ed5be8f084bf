/*
 * Base for input behaviours that take over the camera. Each camera update frees and shows the
 * cursor, then moves the camera toward the position and direction the subclass supplies.
 */
using UnityEngine;

public abstract class BaseInputSequence : InputBehavior
{
    protected float _startTime;

    public BaseInputSequence(int priority = 1010/*EXCLUSIVE*/) : base(priority)
    {
    }

    protected abstract Vector3 getDesiredCamPos();

    protected abstract Vector3 getDesiredCamDir();

    public override void addedToPuppet(Puppet pup)
    {
        base.addedToPuppet(pup);
        // Marks the moment of attachment for subclasses to time against.
        _startTime = Time.time;
    }

    protected virtual void onAnimationStart(Puppet pup) { }

    protected virtual void onSequenceDone(Puppet pup) { }

    public override void updateCameraFor(Puppet pup)
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        _cameraPosition = getDesiredCamPos();
        _cameraDirection = getDesiredCamDir();
        applyCameraTransition();
    }
}
