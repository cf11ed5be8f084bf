/*
 * Coin buttons at the cashier add their coinValue to the change handed back, and an observer
 * animates a button for a moment after it is pressed. The interactor only works for a driver in
 * cashier mode at an active cashier that has already received money. A press calls addReturnMoney
 * and broadcasts a message scoped to the bus, which the observer on that button uses to record the
 * press time.
 */
using UnityEngine;

// Cashier button.
public class CashierCoinButtonInteractor : Interactible
{
    private CashierBehavior _cashier;
    private GameObject _bus;
    public float coinValue = 1.0f;

    public string actionLocaKey = "action_";

    public override string getActionString( Puppet pup )
    {
        // The label is the localized action followed by the coin value, formatted as currency with
        // the registry's culture.
        return Language.Get( actionLocaKey ) + " " + coinValue.ToString( "C", Registry.currencyCultureInfo );
    }

	public override string getHotkeyAction()
	{
        return string.Empty;
	}
	
	public override int getPriority()
	{
        // Priority falls as coin value rises: 0.5 gives 9950 and 2.0 gives 9800.
        return 10000 - (int)(coinValue * 100.0f);
	}

	protected override void onStart()
    {
        base.onStart();
        // Both lookups search parents, so the button has to sit under the cashier and bus objects.
        _cashier = GetComponentInParent<CashierBehavior>();
        Bus b = GetComponentInParent<Bus>();
        if (b)
        {
            _bus = b.gameObject;
        }
    }

    public override bool isValidFor(Puppet pup)
    {
        if (_cashier == null)
        {
            return false;
        }

		var driver = pup as Driver;
        return driver != null && _cashier.isActive() && driver.inCashierMode() && _cashier.allowedToReturnMoney();
    }


    public override bool interact(Puppet interactor)
    {
        if (isValidFor(interactor) == false)
        {
            return false;
        }

        _cashier.addReturnMoney(coinValue);
        Messenger<GameObject>.Invoke(MsgEvent.onCashierCoinButtonPressed, _bus, this.gameObject);
        Messenger<GameObject>.Invoke(SoundEvent.onChangeTriggerPressed, _bus, this.gameObject);
        return true;
    }
}

// Observe the coin button
public class CashierCoinButtonObserver : ObserverButton
{
    private GameObject _bus;

    private CashierCoinButtonInteractor _coinButtonInteractor;

    private float _buttonPressTime = -1.0f;
     
	protected override void onStart()
    {
        base.onStart();
        _coinButtonInteractor = GetComponentInParent<CashierCoinButtonInteractor>();

        var bus = GetComponentInParent<Bus>();
        if (bus)
        {
            _bus = bus.gameObject;
        }

        Messenger<GameObject>.AddListener(MsgEvent.onCashierCoinButtonPressed, 
                                          _bus,
                                          this.onButtonPressed);
    }

    protected override void onDestroy()
    {
        Messenger<GameObject>.RemoveListener(MsgEvent.onCashierCoinButtonPressed, 
                                             _bus, 
                                             this.onButtonPressed);
    }

    private void onButtonPressed(GameObject obj)
    {
        // Every coin button on the bus hears the same message, so presses from other buttons are
        // ignored.
        if (obj != _coinButtonInteractor.gameObject)
        {
            return;
        }

        _buttonPressTime = Time.time;
    }

    void Update()
    {
        // Shows the button as pressed for 0.3 seconds after the last press; the start value of -1
        // keeps it released until the first press.
        updateButton(_buttonPressTime + 0.3f > Time.time, 0.05f, false);
    }
}
