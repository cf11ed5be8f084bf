/*
 * Interaction point that puts a driver into the cashier view or takes them out of it, depending on
 * _toEnter. It only offers itself to the driver of its bus, and only in the direction that changes
 * the driver's cashier mode. Entering adds this interactor's own CashierInputBehavior; leaving
 * removes whichever one the puppet holds.
 */
using UnityEngine;

// Cashier place
public class CashierModelInteractor : Interactible
{
    [Header("If left empty, vehicle is searched in parents.")]
    public Bus targetVehicle;

    public Transform targetCameraPosition;

    private CashierBehavior _cashier;

    /// <summary>
    /// One behavior object per interactor, reused on every entry.
    /// </summary>
    private CashierInputBehavior _behavior = new CashierInputBehavior();

    [SerializeField]
    private bool _toEnter = true;

    public string actionLocaKey = "action_";

    public override string getActionString( Puppet pup )
    {
        return Language.Get( actionLocaKey );
    }
    public override string getHotkeyAction()
    {
        return "Cashier";
    }

	public override int getPriority()
	{
		return 4000;
	}

	protected override void onStart()
    {
        base.onStart();

        if (targetVehicle == null)
        {
            targetVehicle = GetComponentInParent<Bus>();
        }

        _cashier = GetComponentInParent<CashierBehavior>();
        _behavior.setTargetCameraPos(targetCameraPosition);
        _behavior.setTargetCashier(_cashier);
    }

	protected override void onDestroy()
	{
		base.onDestroy();

        // Lets the behavior drop off the driver if the cashier is destroyed while in use.
        _behavior.onCashierDestroy();
	}

    public override bool isValidFor(Puppet pup)
    {
        if (targetVehicle == null)
        {
            return false;
        }

		var driver = pup as Driver;

		// Rejects entering when already in cashier mode, and leaving when not in it.
		if( driver != null && driver.inCashierMode() == _toEnter )
		{
			return false;
		}

        return driver != null && driver.getDrivenVehicle() == this.targetVehicle;
    }
    

    public override bool interact(Puppet interactor)
    {
        if (isValidFor(interactor) == false)
        {
            return false;
        }


		var driver = interactor as Driver;

		if( _toEnter )
		{
			interactor.addBehavior(_behavior);

			if( driver != null )
			{
                driver.setCashierMode(true);
			}
		}
		else
		{
			// Removes only the first cashier behavior found, then stops.
			for(int i=0; i<interactor.getBehaviorCount(); ++i)
			{
				var cashierBehavior = interactor.getBehavior(i) as CashierInputBehavior;

				if( cashierBehavior != null )
				{
					interactor.removeBehavior(cashierBehavior);
					break;
				}
			}

			if( driver != null )
			{
				driver.setCashierMode(false);
			}
		}

        return true;
    }
}
