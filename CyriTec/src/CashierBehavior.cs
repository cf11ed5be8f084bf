/*
 * Tracks one ticket sale at a bus cashier, from the passenger's request until they take their
 * change. setDesiredTicket stores the request, posts a notification and may queue a spoken line.
 * setPrintedTicket checks a printed ticket against that request. setMoneyGiven and addReturnMoney
 * add up the cash paid and the change handed out, and each replaces the notification on screen.
 * passengerTookMoney reports the totals and the elapsed time to listeners, then calls reset. All
 * these steps share one notification id, so each step removes the previous notification before it
 * adds its own.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Implements the friend interfaces so it can reach UISoundController and VoiceOverSystem through
/// GARRETRAFriendSingleton.instance(this).
/// </summary>
public class CashierBehavior : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<UISoundController>.Friend, GARRETRAFriendSingleton<VoiceOverSystem>.Friend
{  

    /// <summary>
    /// Set by CashierInputBehavior while a driver is at the cashier; when false, the request
    /// notification also shows the hint for the Cashier button.
    /// </summary>
    private bool _active = false;
	private bool _outOfOrder = false;
    
	private TicketType _desiredTicketType;
	private TicketPriceClass _desiredTicketPriceClass;
	/// <summary>
	/// Set to -1 by reset, so a printed ticket cannot match until setDesiredTicket stores a real
	/// count.
	/// </summary>
	private int _desiredTicketAmount;
	
	/// <summary>
	/// Total for the whole order, the per-ticket price times the count, set only when a printed
	/// ticket matches.
	/// </summary>
	private float _ticketPrice;
    private float _moneyReceived;
    private float _returnMoney;
    /// <summary>
    /// Id of the notification shown for this sale, or -1 when none has been added since the last
    /// reset.
    /// </summary>
    private int _msgId = -1;

    /// <summary>
    /// Raised by a wrong printed ticket and cleared by consumeInvalidTicket, while
    /// _invalidTicketCount keeps counting every wrong ticket until reset.
    /// </summary>
    private bool _invalidTicketPrinted;
    /// <summary>
    /// Becomes true once money is given; coin buttons check it before they add change.
    /// </summary>
    private bool _enableReturnMoney;

    /// <summary>
    /// Time.time when the request arrived; passengerTookMoney subtracts it to get
    /// _lastTicketReceivedDuration.
    /// </summary>
    private float _ticketRequestTime;
    private float _lastTicketReceivedDuration;

    private int _invalidTicketCount;

	/// <summary>
	/// Called with the passenger, the money received and the change returned when the passenger
	/// takes the money.
	/// </summary>
	Action<CharacterNPC, float, float> _onPassengerHandled;

	/// <summary>
	/// Key prefix shared by all ticket voice lines; the constants below are appended to it to
	/// select subsets of keys.
	/// </summary>
	private const string ticketVOPrefix = "vo_ticketBuy_";
	private const string genOneTicket = "gen_one";
	private const string genTwoTicket = "gen_two";
	private const string genFewTicket = "gen_few";

	private const string oneTripReg = "1trip_reg";
	private const string oneTripStu = "1trip_stu";
	private const string oneTripSen = "1trip_sen";

	private const string dayReg = "day_reg";
	private const string dayStu = "day_stu";
	private const string daySen = "day_sen";

	private const string weekReg = "week_reg";
	private const string weekStu = "week_stu";
	private const string weekSen = "week_sen";
	
	/// <summary>
	/// A single-ticket request uses the lines for its type and class when Random.value exceeds
	/// this, and the generic one-ticket lines otherwise.
	/// </summary>
	private const float chanceForGenericVO = 0.5f;

	public bool isActive()
	{
		return _active;
	}
	
	public void setActive( bool b )
	{
		_active = b;
	}
	
	public bool isOutOfOrder()
	{
		return _outOfOrder;
	}
	
	public void setOutOfOrder( bool outOfOrder )
	{
		_outOfOrder = outOfOrder;
	}

	public float getTicketPrice()
	{
		return _ticketPrice;
	}

	public float getChangeAmount()
	{
		return _returnMoney;
	}

    public bool allowedToReturnMoney()
    {
        return _enableReturnMoney;
    }

    public int getInvalidTicketCount()
    {
        return _invalidTicketCount;
    }

    public float getLastTicketReceiveDuration()
    {
        return _lastTicketReceivedDuration;
    }

	public void registerOnPassengerHandled( Action<CharacterNPC, float, float> c )
	{
		_onPassengerHandled += c;
	}

	public void unregisterOnPassengerHandled( Action<CharacterNPC, float, float> c )
	{
		_onPassengerHandled -= c;
	}

	protected override void onAwake()
	{
		reset();
	}

    /// <summary>
    /// Clears all per-sale state and removes the current notification; it runs on awake, at the
    /// start of every request and after a passenger is handled. The desired type and price class
    /// keep their old values, but the amount of -1 stops them from matching.
    /// </summary>
    public void reset()
    {
        _enableReturnMoney = false;
        _moneyReceived = 0.0f;
        _ticketPrice = 0.0f;
        _invalidTicketPrinted = false;
        _desiredTicketAmount = -1;

		_returnMoney = 0.0f;
        _invalidTicketCount = 0;

        _ticketRequestTime = 0.0f;

        GARRETRASingleton<NotificationSystem>.inst.removeNotification( _msgId, 0 );
        _msgId = -1;
    }

	/// <summary>
	/// Generic lines keyed 1, 2 and 3, for one ticket, two tickets and a few tickets.
	/// </summary>
	private static Dictionary<int, List<GARRETRALocaKey>> genericTicketVO;
	private static Dictionary<TicketType, Dictionary<TicketPriceClass, List<GARRETRALocaKey>>> specificTicketVO;
	/// <summary>
	/// Cache of all keys with the ticket prefix, filled on the first call to findMatchingKeys.
	/// </summary>
	private static List<GARRETRALocaKey> allTicketVOKeys;

	protected override void onStart()
	{
		base.onStart();

		// The static tables are filled by the first instance to start; later instances skip this
		// because the reference is no longer null, so all cashiers share the tables.
		if( genericTicketVO == null )
		{
			genericTicketVO = new Dictionary<int, List<GARRETRALocaKey>>();
			genericTicketVO[1] = findMatchingKeys( genOneTicket );
			genericTicketVO[2] = findMatchingKeys( genTwoTicket );
			genericTicketVO[3] = findMatchingKeys( genFewTicket );

			specificTicketVO = new Dictionary<TicketType, Dictionary<TicketPriceClass, List<GARRETRALocaKey>>>(); 
			specificTicketVO[TicketType.OneTrip] = new Dictionary<TicketPriceClass, List<GARRETRALocaKey>>();
			specificTicketVO[TicketType.Day] = new Dictionary<TicketPriceClass, List<GARRETRALocaKey>>();
			specificTicketVO[TicketType.Week] = new Dictionary<TicketPriceClass, List<GARRETRALocaKey>>();

			specificTicketVO[TicketType.OneTrip][TicketPriceClass.Regular] = findMatchingKeys( oneTripReg );
			specificTicketVO[TicketType.OneTrip][TicketPriceClass.Student] = findMatchingKeys( oneTripStu );
			specificTicketVO[TicketType.OneTrip][TicketPriceClass.Senior] = findMatchingKeys( oneTripSen );

			specificTicketVO[TicketType.Day][TicketPriceClass.Regular] = findMatchingKeys( dayReg );
			specificTicketVO[TicketType.Day][TicketPriceClass.Student] = findMatchingKeys( dayStu );
			specificTicketVO[TicketType.Day][TicketPriceClass.Senior] = findMatchingKeys( daySen );

			specificTicketVO[TicketType.Week][TicketPriceClass.Regular] = findMatchingKeys( weekReg );
			specificTicketVO[TicketType.Week][TicketPriceClass.Student] = findMatchingKeys( weekStu );
			specificTicketVO[TicketType.Week][TicketPriceClass.Senior] = findMatchingKeys( weekSen );
		}
	}

	/// <summary>
	/// Filters the cached keys by prefix, so "day_stu" selects every key starting with
	/// vo_ticketBuy_day_stu.
	/// </summary>
	private List<GARRETRALocaKey> findMatchingKeys( string value )
	{
		if( allTicketVOKeys == null )
		{
			allTicketVOKeys = GARRETRALocaKey.getKeysStartingWith( ticketVOPrefix );
		}

		string keyStart = ticketVOPrefix + value;
		return allTicketVOKeys.FindAll( x => x.getKey().StartsWith( keyStart ) );
	}

	public void setDesiredTicket( CharacterNPC reqChar,
	                              TicketType type,
	                              TicketPriceClass priceClass,
	                              int ticketCount )
	{
        // Starts from a clean slate, which also removes any notification left from an earlier
        // request.
        reset();

		this._desiredTicketType = type;
		this._desiredTicketPriceClass = priceClass;
		this._desiredTicketAmount = ticketCount;
        _ticketRequestTime = Time.time;
		
		string notificationText = Language.Get( BUSLocaKeys.message_requestedTickets );
		notificationText += ": " + ticketCount;
		notificationText += " " + Language.Get( "message_ticketClass" + priceClass );
		notificationText += ", " + Language.Get( "cashier_ticket" + type );

		// Hint for the key that opens the cashier, shown only while no driver is at it.
		if( !this._active )
		{
			notificationText += " [" + InputSetup.getAssignedButton( "Cashier" ) + "]";
		}

        _msgId = GARRETRASingleton<NotificationSystem>.inst.addNotificationAsText( notificationText, NotificationSystem.symbols.info, -1, NotificationType.Message, NotificationSystem.colors.info );
        GARRETRAFriendSingleton<UISoundController>.instance( this ).play( UISoundEvent.onNotification );

		// Drunk passengers get the notification but no voice line.
		if( !(reqChar is DrunkCharacterNPC) )
		{		
			GARRETRALocaKey? line;
			if( ticketCount > 1 )
			{
				// Precedence reads this as ((0 or 1) + ticketCount) >= 3 ? 3 : 2. A two-ticket
				// request picks the "two" or the "few" lines at random (2 + 0 = 2 gives 2, 2 + 1 =
				// 3 gives 3), while three or more tickets always give 3.
				int index = Mathf.RoundToInt( UnityEngine.Random.value ) + ticketCount >= 3 ? 3 : 2;
				line = getRandomVoKey( genericTicketVO[index] );
			}
			else
			{
				// Both lookups assume the type and price class are among those filled in onStart.
				line = getRandomVoKey( UnityEngine.Random.value > chanceForGenericVO 
				                      							? specificTicketVO[type][priceClass]
				                      							: genericTicketVO[1] );
			}

			// The line passed here is null when no key matched the chosen list.
			GARRETRAFriendSingleton<VoiceOverSystem>.instance( this ).enqueue( reqChar.gameObject, line
			                                                                     , 0, false, false	
			                                                                     , null, null, true					);
		}
	}

	/// <summary>
	/// Picks a random key, or returns null for a null or empty list, so callers need no check of
	/// their own.
	/// </summary>
	private static GARRETRALocaKey? getRandomVoKey( List<GARRETRALocaKey> locaKeys )
	{
		if( locaKeys != null && locaKeys.Count > 0 )
		{
			return HelperFunctions.getRandom( locaKeys );
		}
		return null;
	}

	/// <summary>
	/// Returns true only when type, price class and count all equal the request. The price is per
	/// ticket, so 2 tickets at 2.50 set _ticketPrice to 5.00.
	/// </summary>
	public bool setPrintedTicket( TicketType type,
	                              TicketPriceClass priceClass,
	                              int ticketCount,
	                              float price )
	{
		if( type == this._desiredTicketType &&
		    priceClass == this._desiredTicketPriceClass &&
		    ticketCount == this._desiredTicketAmount )
		{
			this._ticketPrice =  price * ticketCount;
            // The request notification disappears once the correct ticket is printed.
            GARRETRASingleton<NotificationSystem>.inst.removeNotification( _msgId, 0.0f );
            _msgId = -1;
			Messenger<GameObject>.Invoke<MsgEvent>( MsgEvent.onCorrectTicketPrinted, this.gameObject, this.gameObject );
			return true;
		}
		else
		{
            // A wrong ticket leaves the request and its notification in place, so a correct ticket
            // can still follow.
            _invalidTicketPrinted = true;
            _invalidTicketCount++;
            return false;
		}
	}

    /// <summary>
    /// Reports a pending wrong ticket once and clears the flag, so a second call returns false
    /// until another wrong ticket is printed.
    /// </summary>
    public bool consumeInvalidTicket()
    {
        if (_invalidTicketPrinted)
        {
            _invalidTicketPrinted = false;
            return true;
        }
        else
        {
            return false;
        }
    }

	/// <summary>
	/// Money is added to what was already received, not replacing it; an amount below the ticket
	/// price is only logged and still accepted.
	/// </summary>
	public void setMoneyGiven( float val )
	{
        if (_ticketPrice > val)
        {
            Debug.LogError("The given money was less than the ticket price, this is not expected!", gameObject);
        }

        _moneyReceived += val;
        // From here on, coin buttons may add change.
        _enableReturnMoney = true;

        GARRETRASingleton<NotificationSystem>.inst.removeNotification( _msgId, 0.0f );

        string notificationText = Language.Get( BUSLocaKeys.message_moneyReceived ) + ": ";
        notificationText += _moneyReceived.toCurrency();
        _msgId = GARRETRASingleton<NotificationSystem>.inst
                                               .addNotificationAsText( notificationText, NotificationSystem.symbols.money, -1, NotificationType.Message, NotificationSystem.colors.info );
        GARRETRAFriendSingleton<UISoundController>.instance( this ).play( UISoundEvent.onPositiveNotification );
	}

	/// <summary>
	/// Change is always added, but the notification showing both totals is rebuilt only after some
	/// money has been received.
	/// </summary>
	public void addReturnMoney( float val )
	{
		_returnMoney += val;

        if( _moneyReceived > 0.0f )
        {
            GARRETRASingleton<NotificationSystem>.inst.removeNotification( _msgId, 0.0f );
            string notificationText = Language.Get( BUSLocaKeys.message_moneyReceived ) + ": ";
            notificationText += _moneyReceived.toCurrency();
            notificationText += "  |  " + Language.Get( BUSLocaKeys.message_moneyReturned ) + ": ";
            notificationText += _returnMoney.toCurrency();
            _msgId = GARRETRASingleton<NotificationSystem>.inst
                                                   .addNotificationAsText( notificationText, NotificationSystem.symbols.money, -1, NotificationType.Message, NotificationSystem.colors.info );
        }
	}

    /// <summary>
    /// Listeners see the totals before reset clears them; the duration runs from the request to
    /// this call.
    /// </summary>
    public void passengerTookMoney(CharacterNPC passenger)
    {
		if( _onPassengerHandled != null )
		{
			_onPassengerHandled( passenger, _moneyReceived, _returnMoney );
		}

        _lastTicketReceivedDuration = Time.time - _ticketRequestTime;
		Messenger<GameObject>.Invoke( MsgEvent.onCashierPassengerHandled, this.gameObject, passenger.gameObject );
        reset();
    }
}
