/*
 * Ticket button whose inspector-set ticket type and price class UICashier reads when it is
 * pressed.
 */
using UnityEngine;
using CyriTec;

public class UITicketButton : UIButton
{
	[SerializeField] private TicketType _ticketType;
	[SerializeField] private TicketPriceClass _priceClass;
	
	
	public TicketType getTicketType()
	{
		return _ticketType;
	}
	public TicketPriceClass getPriceClass()
	{
		return _priceClass;
	}
}
