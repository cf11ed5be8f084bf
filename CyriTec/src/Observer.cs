/// <summary>
/// Receives the events of an Observable.
/// </summary>
public interface Observer
{
	void onEvent(int eventID);
}
