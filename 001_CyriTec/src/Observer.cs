/// Receives the events of an Observable.
public interface Observer
{
	void onEvent(int eventID);
}
