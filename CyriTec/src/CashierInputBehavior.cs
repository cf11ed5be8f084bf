/*
 * Input mode for a driver at the cashier. While it is on the puppet, the driver is in cashier
 * mode, the linked cashier is active, the cursor is free and the camera holds a fixed cashier
 * view. Adding and removing the behavior switches both flags, and pressing the Cashier button
 * again removes it.
 */
using UnityEngine;

public class CashierInputBehavior : InputBehavior
{
    private Puppet _puppet;

    private Transform _targetCamPos;

    private CashierBehavior _cashier;

    public CashierInputBehavior():base(1010)
    {

    }

    public void setTargetCameraPos(Transform target)
    {
        _targetCamPos = target;
    }

    public void setTargetCashier(CashierBehavior cashier)
    {
        _cashier = cashier;
    }

    /// <summary>
    /// Removes the behavior only when the current puppet is a driver still in cashier mode.
    /// </summary>
    public void onCashierDestroy()
    {
        if (_puppet == null)
        {
            return;
        }

		var driver = _puppet as Driver;

        if (driver != null && driver.inCashierMode())
        {
            _puppet.removeBehavior(this);
        }
    }

    /// <summary>
    /// Holds one puppet at a time; adding it to a second puppet logs an error and replaces the
    /// stored one.
    /// </summary>
    public override void addedToPuppet(Puppet pup)
    {
        if (_puppet != null)
        {
            Debug.LogError("This behavior is designed to be only added to ONE single puppet. Adding more may result in weird behavior! " + _puppet + " vs. " + pup);
        }

        _puppet = pup;

		Driver driver = _puppet as Driver;
        if (driver != null)
        {
            driver.setCashierMode(true);
        }

        if (_cashier != null)
        {
            _cashier.setActive(true);
        }
    }

    public override void removedFromPuppet(Puppet pup)
    {
        if (_cashier != null)
        {
            _cashier.setActive(false);
        }

		Driver driver = _puppet as Driver;
        if (driver != null)
        {
            driver.setCashierMode(false);
        }

        _puppet = null;
    }

    /// <summary>
    /// Returns false for non-drivers; for a driver, the Cashier button removes the behavior and
    /// interactible picking runs from the main camera each frame.
    /// </summary>
    public override bool executeBehavior(Puppet pup, float dt)
    {
		var driver = pup as Driver;

        if (driver == null)
        {
            return false;
        }

        if (InputSetup.GetButtonDown("Cashier"))
        {
            pup.removeBehavior(this);
        }

        setFocusedInteractible(DefaultInputBehavior.interactiblePicking(GARRETRACamera.main, 1.5f, pup));

        return true;
    }

    public override void updateCameraFor(Puppet pup)
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (_targetCamPos != null)
        {
            _cameraDirection = _targetCamPos.forward;
            // The camera slides forward along the target's facing as the field of view widens: 60
            // degrees or less adds 0, 70 adds 0.1, and 80 or more adds 0.2.
            _cameraPosition = _targetCamPos.position + _targetCamPos.forward * Mathf.Lerp(0.0f, 0.2f, Mathf.Clamp01((GARRETRACamera.main.fieldOfView - 60.0f) / 20.0f));
        }
        else
        {
            // Without a target, the camera follows the puppet.
            _cameraPosition = _puppet.getPosition();
            _cameraDirection = _puppet.getForwardDirection();
        }

        applyCameraTransition();
    }
}
