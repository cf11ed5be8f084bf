/*
 * Tracks whether an object is burning and which GameObject started it. startBurn ignores repeat
 * calls while the object is burning. Subclasses supply initBurning to begin the effect and
 * hasBurnedOut to report when it is finished.
 */
using UnityEngine;

public abstract class BurnableObject : GARRETRAMonoBehaviour
{
    protected bool _burning = false;

    private GameObject _causedBy;

    public virtual void startBurn(GameObject causedBy) {
        if (_burning) {
            return;
        }
        startBurnInternal(causedBy);
    }

    /// <summary>
    /// Skips the already-burning guard, so subclasses can restart burning directly.
    /// </summary>
    protected void startBurnInternal(GameObject causedBy) {
        _burning = true;
        _causedBy = causedBy;
        initBurning();
    }

    public bool isBurning() {
        return _burning;
    }

    /// <summary>
    /// Only clears the flag. getBurningInitiator then returns null even though _causedBy is kept.
    /// </summary>
    public void resetBurningState() {
        _burning = false;
    }

    public GameObject getBurningInitiator() {
        if (!_burning) {
            return null;
        } else {
            return _causedBy;
        }
    }
    
    protected abstract void initBurning();

    public abstract bool hasBurnedOut();
}
