/// <summary>
/// Price category of a ticket, with Regular as the zero default.
/// </summary>
public enum TicketPriceClass
{
	Regular,
	Student,
	Senior
}
