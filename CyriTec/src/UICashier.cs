/*
 * Runs a cashier ticket panel where ticket buttons build up a count of one ticket type and price
 * class, a text line shows that selection with its total price, and print passes it to the parent
 * CashierBehavior. onAwake wires the ticket, print and delete buttons and the passenger-handled
 * callback, and onEnable clears the selection and starts a repeating slowUpdate. slowUpdate turns
 * every control and the raycaster on or off according to whether the cashier is active. The
 * selection is cleared on enable, on delete and whenever the cashier reports a handled passenger.
 */
using System.Collections.Generic;
using UnityEngine;
using CyriTec;
using UnityEngine.UI;

public class UICashier : GARRETRAMonoBehaviour
{
	// Cashier tickets selectors
	[SerializeField] private Text selectionText;
	/// <summary>
	/// Text shown by selectionToString while the count is zero.
	/// </summary>
	[SerializeField] private GARRETRALocaKey noTicketLocaKey = BUSLocaKeys.cashier_noSelection;
	[SerializeField] private UIButton printButton;
	[SerializeField] private UIButton deleteButton;
	[SerializeField] private GraphicRaycaster raycaster;

	// Tickets selected
	private int ticketsAmount = 0;
	private TicketType ticketType = 0;
	private TicketPriceClass priceClass = 0;

	// Cashier object reference
	private CashierBehavior _cashier = null;
	private GameObject _bus = null;

	// Ticket buttons
	[SerializeField] private List<UITicketButton> ticketButtons = new List<UITicketButton>();

	// Locakeys for selectionText
	private readonly GARRETRALocaKey DEFAULT_TICKET_LOCAKEY    =  BUSLocaKeys.cashier_defaultPrice;
	private readonly GARRETRALocaKey DISCOUNT_TICKET_1_LOCAKEY =  BUSLocaKeys.cashier_discountPrice1;
	private readonly GARRETRALocaKey DISCOUNT_TICKET_2_LOCAKEY =  BUSLocaKeys.cashier_discountPrice2;
	private readonly GARRETRALocaKey ONETRIP_TICKET_LOCAKEY    =  BUSLocaKeys.cashier_ticketOneTrip;
	private readonly GARRETRALocaKey DAY_TICKET_LOCAKEY        =  BUSLocaKeys.cashier_ticketDay;
	private readonly GARRETRALocaKey WEEK_TICKET_LOCAKEY       =  BUSLocaKeys.cashier_ticketWeek;




	protected override void onEnable()
	{
		resetSelection();

		InvokeRepeating(slowUpdate, 0.5f);
	}

	private void resetSelection()
	{
		ticketsAmount = 0;
		// Only the count is cleared; ticketType and priceClass keep their last values until the
		// next ticket press.
		printButton.setInteractable(false);
		deleteButton.setInteractable(false);

		selectionText.text = this.selectionToString();
	}

	protected override void onAwake()
	{
		// Found among the parents; if none exists, slowUpdate keeps the whole panel
		// non-interactive.
		_cashier = this.GetComponentInParent<CashierBehavior>();
		if(_cashier != null)
		{
			_cashier.registerOnPassengerHandled(this.onPassengerHandled);
		}

		foreach(UITicketButton button in ticketButtons)
		{
			button.registerOnInput(this.onTicketPressed);
		}

		printButton.registerOnInput(this.onPrintPressed);
		deleteButton.registerOnInput(this.onDeletePressed);
	}

	protected override void onStart()
	{
		base.onStart();

		Bus bus = this.GetComponentInParent<Bus>();
		if (bus != null)
		{
			_bus = bus.gameObject;
		}
	}

	protected override void onDestroy()
	{
		if (_cashier != null)
		{
			_cashier.unregisterOnPassengerHandled(this.onPassengerHandled);
		}
	}

	void slowUpdate()
	{
		this.setInteractible(_cashier != null && _cashier.isActive());
	}

	private void setInteractible(bool inter)
	{
		// Print and delete need both an active cashier and at least one selected ticket.
		printButton.setInteractable(inter && (ticketsAmount > 0));
		deleteButton.setInteractable(inter && (ticketsAmount > 0));

		foreach (UITicketButton button in ticketButtons)
		{
			button.setInteractable(inter);
		}

		// Turning the raycaster off stops pointer input on this canvas while the cashier is
		// inactive.
		raycaster.enabled = inter;
	}

	private void onTicketPressed(byte value, GameObject sender)
	{
		UITicketButton tbutton = sender.GetComponent<UITicketButton>();

		// A press with a different type or class starts the count over, so two Day presses then
		// one Week press give 1 Week, not 3.
		if (ticketType != tbutton.getTicketType() || priceClass != tbutton.getPriceClass())
		{
			ticketsAmount = 0;
		}

		ticketsAmount++;

		ticketType = tbutton.getTicketType();
		priceClass = tbutton.getPriceClass();

		selectionText.text = this.selectionToString();

		printButton.setInteractable(true);
		deleteButton.setInteractable(true);

		Messenger<GameObject>.Invoke(SoundEvent.onCashierButtonPressed, _bus.gameObject, this.gameObject);
	}

	private void onPrintPressed(byte value)
	{
		if(ticketsAmount <= 0)
		{ return; }

		// Hands over the count and the unit price, not the total.
		_cashier.setPrintedTicket(ticketType, priceClass, ticketsAmount, Config.data.getTicketPrice(ticketType, priceClass));

		Debug.Log("Player wants to print" + this.selectionToString());
		Messenger<GameObject>.Invoke(SoundEvent.onCashierPrintButtonPressed, _bus.gameObject, this.gameObject);
	}
	
	private void onDeletePressed(byte value)
	{
		this.resetSelection();
		Messenger<GameObject>.Invoke(SoundEvent.onCashierDelButtonPressed, _bus.gameObject, this.gameObject);
	}

	/// <summary>
	/// Any handled passenger clears the selection, whatever the arguments.
	/// </summary>
	private void onPassengerHandled(CharacterNPC npc, float moneyReceived, float returnMoney)
	{
		this.resetSelection();
	}

	private string selectionToString()
	{
		if (ticketsAmount > 0)
		{
			// Starting from string.Empty makes the int concatenate as text.
			string ret = string.Empty + ticketsAmount + " ";

			switch (ticketType)
			{
				case TicketType.OneTrip:
					ret += Language.Get(ONETRIP_TICKET_LOCAKEY);
					break;
				case TicketType.Day:
					ret += Language.Get(DAY_TICKET_LOCAKEY);
					break;
				case TicketType.Week:
					ret += Language.Get(WEEK_TICKET_LOCAKEY);
					break;
			}

			ret += " ";

			switch (priceClass)
			{
				case TicketPriceClass.Regular:
					ret += Language.Get(DEFAULT_TICKET_LOCAKEY);
					break;
				case TicketPriceClass.Student:
					ret += Language.Get(DISCOUNT_TICKET_1_LOCAKEY);
					break;
				case TicketPriceClass.Senior:
					ret += Language.Get(DISCOUNT_TICKET_2_LOCAKEY);
					break;
			}

			float price = Config.data.getTicketPrice(ticketType, priceClass);

			// The total is unit price times count, so 2.50 with 3 tickets appends " 7.50"; a price
			// of zero or less shows the marker text instead.
			ret += (price > 0.0f) ? (price * ticketsAmount).ToString(" ###.00") : " PRICE UNDEFINED!";
			
			return ret;
		}
		else
		{
			return Language.Get(noTicketLocaKey);
		}
	}
}
