using UnityEngine;

/// <summary>
/// Parents a game object on awake and keeps the global transformation values.
/// </summary>
[AddComponentMenu("selrolix-studios/Other/Runtime parenter")]
public class RuntimeParenter : GARRETRAMonoBehaviour
{
    /// <summary>
    /// The transform to parent to.
    /// </summary>
    public Transform parent;

    /// <summary>
    /// The local values reset after parenting, if the flags are set.
    /// </summary>
    public bool resetRotation = false;
    public bool resetPosition = true;

    /// <summary>
    /// Setting transform.parent keeps the world transform, so without the resets the object stays
    /// where it is in the world.
    /// </summary>
    protected override void onAwake()
    {
        // - Parent to the transform when provided
        if (parent)
        {
            // - Parent this transform
            this.transform.parent = parent;

            // - Reset its position and rotation
            if (this.resetPosition) this.transform.localPosition = Vector.Zero;
            if (this.resetRotation) this.transform.localRotation = Vector.IdentityQuat;
        }
    }
}
