/// <summary>
/// How a notification is presented: in the sidebar, as a message or as a hint.
/// </summary>
public enum NotificationType
{
	Sidebar,
	Message,
	Hint
}
