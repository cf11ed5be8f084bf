using UnityEngine;

/// <summary>
/// Unparents a transform at start and disables the component afterwards.
/// </summary>
public class Unparenter : GARRETRAMonoBehaviour
{
    /// <summary>
    /// Wheter to unparent this transform automatically on start.
    /// </summary>
    public bool unparentOnStart = true;

    protected override void onStart()
    {
        // Runs once, in the start hook of the base class.
        if (this.unparentOnStart) this.unparent();
    }

    /// <summary>
    /// Unparent this transform from its parent.
    /// </summary>
    public void unparent()
    {
        // The world position is kept. The component is then disabled, but unparent can still be
        // called.
        this.transform.parent = null;
        this.enabled = false;
    }
}
