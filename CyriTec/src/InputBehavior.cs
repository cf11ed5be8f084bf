using UnityEngine;

/// <summary>
/// Behavior that can execute Input from the Player
/// </summary>
public abstract class InputBehavior : Behavior
{
    protected Vector3 _pivotPosition;
    protected Vector3 _pivotDirection;

    private bool _executeBehavior = false;
    /// <summary>
    /// When set, the behavior runs only in frames where a ticket was given.
    /// </summary>
    private bool _requireExecutionTicket = false;

    protected Vector3 _cameraPosition = Vector.Zero;
    protected Vector3 _cameraDirection = Vector.Forward;

    private Interactible _focusedInteractible = null;

    public abstract bool executeBehavior(Puppet pup, float dt);
    public abstract void updateCameraFor(Puppet pup);

    public InputBehavior(int priority) : base(priority)
    {
    }

    public override bool isInputBehavior()
    {
        return true;
    }

    /// <summary>
    /// Needs to return the current camera position of the puppet
    /// </summary>
    public Vector3 getCameraPosition()
    {
        return _cameraPosition;
    }
    /// <summary>
    /// Needs to return the current camera direction/rotation of the puppet
    /// </summary>
    /// <returns></returns>
    public Vector3 getCameraDirection()
    {
        return _cameraDirection;
    }
    public virtual void setCameraDirection(Vector3 dir)
    {
        _cameraDirection = dir;
    }

    public Interactible getFocusedInteractible()
    {
        return _focusedInteractible;
    }
    public void setFocusedInteractible(Interactible inter)
    {
        _focusedInteractible = inter;
    }

    /// <summary>
    /// Call to enable the behavior to be execute()d  for a single frame
    /// </summary>
    public void giveBehaviorExecutionTicket()
    {
        _executeBehavior = true;
    }

    public bool hasBehaviorExecutionTicket()
    {
        return _executeBehavior;
    }

    public void setRequireExecutionTickets(bool req)
    {
        _requireExecutionTicket = req;
    }

    // non-abstract methods can be overrided for more best practice, in this case, the behavior execution check was supposed
    // to take place in every defaultInputBehavior
    public override bool executeOn(Puppet pup, float dt)
    {
        // Without the requirement, a ticket is granted on every call, so the behavior runs every
        // frame.
        if (!_requireExecutionTicket)
            giveBehaviorExecutionTicket();

        if (hasBehaviorExecutionTicket())
        {
            base.executeOn(pup, dt);
            bool returnVal = executeBehavior(pup, dt);

            // Interaction is checked after executeBehavior, so it uses the interactible focused
            // during this frame.
            if (_focusedInteractible != null && InputSetup.GetButtonDown("Interact"))
                _focusedInteractible.interact(pup);

            // A ticket is used up after one execution.
            _executeBehavior = false;
            return returnVal;
        }
        return true;
    }

    private class CamTransitionInfo
    {
        public const float camTransitionDuration = 0.8f;

        public bool absoluteCoords = false;
        public Vector3 relPos;
        public Vector3 startDir;
        public Quaternion relQuat;
        /// <summary>
        /// float.MinValue means no transition is active initially.
        /// </summary>
        public float startTime = float.MinValue;
    }

    private CamTransitionInfo _transitionCamInfo = new CamTransitionInfo();

    public virtual void setCameraTransitionData(Vector3 pos, Vector3 dir)
    {
        // The position and direction are absolute. They are turned into an offset from the target
        // on the first frame the transition is applied.
        _transitionCamInfo.startTime = Time.time;
        _transitionCamInfo.relPos = pos;
        _transitionCamInfo.startDir = dir;
        _transitionCamInfo.absoluteCoords = true;
    }

    public virtual void resetCameraTransition()
    {
        // -1 + 0.8 is below any Time.time, so this ends any running transition.
        _transitionCamInfo.startTime = -1.0F;
    }


    protected void applyCameraTransition()
    {
        // apply camera transition if necessary
        if (_transitionCamInfo.startTime + CamTransitionInfo.camTransitionDuration > Time.time)
        {
            // interpolate relative camera position from start to target location ( = relPos = 0.0F)
            Vector3 targetPos = _cameraPosition;
            Vector3 targetDir = _cameraDirection;
            if (_transitionCamInfo.absoluteCoords)
            {
                _transitionCamInfo.absoluteCoords = false;
                // Storing an offset from the target makes the blend follow a target that moves
                // during the transition.
                _transitionCamInfo.relPos = _transitionCamInfo.relPos - targetPos;
                _transitionCamInfo.relQuat = Quaternion.FromToRotation(targetDir, _transitionCamInfo.startDir);
            }
            float interPos = (Time.time - _transitionCamInfo.startTime) / CamTransitionInfo.camTransitionDuration;
            interPos = Mathf.Clamp01(interPos);
            // Weight goes from 1 at the start to 0 after 0.8 s. At 0.4 s the smoothstep weight is
            // 0.5.
            interPos = Mathf.SmoothStep(1.0F, 0.0F, interPos);
            _cameraPosition = targetPos + interPos * _transitionCamInfo.relPos;
            // Slerps from identity to the start rotation, so weight 0 leaves exactly the target
            // direction.
            _cameraDirection = Quaternion.Slerp(Vector.IdentityQuat, _transitionCamInfo.relQuat, interPos) * targetDir;
        }
    }
}
