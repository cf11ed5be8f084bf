/// <summary>
/// How long a ticket is valid, with OneTrip as the zero default.
/// </summary>
public enum TicketType
{
	OneTrip,
	Day,
	Week
}
