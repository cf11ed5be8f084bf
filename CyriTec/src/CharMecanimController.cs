/*
 * Drives the character's Animator every frame from the Character found in its parents. It sets the
 * sitting state, the velocity as Forward and Strafe relative to the character's facing, and the
 * head turning speed as a smoothed Rotate value. For a CharacterNPC it also sets the idle, talking
 * and phone parameters. onEnable resets the stored head direction and the Rotate smoother, so
 * turning is measured from the pose the character has when it is enabled.
 */
using UnityEngine;

public class CharMecanimController : BUSMecanimController
{
    /// <summary>
    /// Wraps a trigger name. The implicit string conversion lets an instance be passed directly to
    /// Animator methods that take a parameter name.
    /// </summary>
    public class AnimationTrigger
    {
        private readonly string _value;
        public float duration;

        public AnimationTrigger(string value)
        {
            _value = value;
            duration = 0.0f;
        }

        public static implicit operator string(AnimationTrigger trigger)
        {
            return trigger._value;
        }
    }

    protected Character _char;

    [Tooltip("When the character turns with this speed (deg/sec), the Rotate value will be +1 or -1.")]
    public float turnSpeedForMaxRotateValue = 90;

    [Tooltip("The Rotate value is smoothed, and reaches the target value after this time (linearly).")]
    public float rotateValueSmoothTime      = 0.25f;
    private Vector3 _oldHeadDir2d;
    private Smoother.Value<float> _rotate;

    [Tooltip("The number of talking animations assignable for the character")]
    public int numTalkingAnimations         = 15;

    protected override void onAwake()
    {
        base.onAwake();
        _char = GetComponentInParent<Character>();
        _rotate = new Smoother.Value<float>(0, false);
    }

    protected override void onEnable()
    {
        base.onEnable();
        // The forward vector is flattened to the horizontal plane, so the first Update measures
        // turning from the current facing and not from a direction stored before the component was
        // disabled.
        _oldHeadDir2d = transform.forward;
        _oldHeadDir2d.y = 0;

        // Called with target 0 and time 0, so a re-enabled character does not continue a turn left
        // over from before.
        Smoother.linear(ref _rotate, 0, 0, false);
    }


    // Update is called once per frame
    private void Update()
    {
        if (_anim == null || _char == null)
        {
            return;
        }

        if (!_anim.enabled || !_anim.gameObject.activeInHierarchy)
        {
            return;
        }

        _anim.SetBool("SittingDown", _char.isSitting()); // Make transition to smoothly transition into sitting

        // Stays zero while sitting, so Forward and Strafe ease toward 0.
        Vector2 dir = Vector.Zero2;
        if (!_char.isSitting())
        {
            Vector3 globalDir = _char.getVelocity();
            // x is the velocity component along Cross(Vector.Up, forward) and y is the component
            // along forward. Dividing by runSpeed and clamping maps both to -1..1. Example: with
            // runSpeed 6, moving straight ahead at 3 gives Forward 0.5 and Strafe 0.
            dir.x = Vector3.Dot(Vector3.Cross(Vector.Up, _char.getForwardDirection()).normalized, globalDir);
            dir.y = Vector3.Dot(_char.getForwardDirection(), globalDir);
            dir /= _char.runSpeed;
            dir.x = Mathf.Clamp(dir.x, -1.0f, 1.0f);
            dir.y = Mathf.Clamp(dir.y, -1.0f, 1.0f);
        }

        // The 0.05 damp time makes the Animator ease toward the new value instead of jumping to
        // it.
        _anim.SetFloat("Forward", dir.y, 0.05f, Time.deltaTime);
        _anim.SetFloat("Strafe", dir.x, 0.05f, Time.deltaTime);



        // Frames with zero deltaTime are skipped because the angle would be divided by zero. The
        // old head direction is then kept.
        if (Time.deltaTime > 0.0f)
        {
            var dir2d  = _char.getHeadDirection();
            dir2d.y    = 0;
            // The angle is signed around Up, so the target lies in -1..1. Example:
            // turnSpeedForMaxRotateValue 90, dt 0.02 and 0.9° give 0.9 / 1.8 = 0.5.
            Smoother.linear(ref _rotate, 
                            Mathf.Clamp(Vector3.SignedAngle(_oldHeadDir2d, dir2d, Vector3.up) / (Time.deltaTime * turnSpeedForMaxRotateValue), -1.0f, 1.0f), 
                            rotateValueSmoothTime,
                            true);
            _oldHeadDir2d = dir2d;
        }
        _anim.SetFloat("Rotate", _rotate);

        CharacterNPC npc            = _char as CharacterNPC;
        if (npc != null)
        {
            // Idle and talking only apply while dir is nearly zero, so a moving NPC keeps its
            // locomotion animation.
            if (npc.isDoingNothing() && dir.sqrMagnitude < HelperFunctions.squared(0.05f))
            {
                if (npc.getForwardInput() > 0.1f)
                {
                    Debug.LogWarning(name + ": This should not happen! Probably there is an issue in your code?", gameObject);
                }
                _anim.SetBool("BoolDoingNothing", true);
            }
            else
            {
                _anim.SetBool("BoolDoingNothing", false);
            }

            if (npc.isTalking() && dir.sqrMagnitude < HelperFunctions.squared(0.05f))
            {
                _anim.SetBool("IsTalking", true);
            }
            else
            {
                _anim.SetBool("IsTalking", false);
            }


            // The trigger is set again on every frame while isTalkingOnPhone returns true.
            if (npc.isTalkingOnPhone())
            {
                _anim.SetTrigger("TriggerPhone");
            }
        }
    }
}
