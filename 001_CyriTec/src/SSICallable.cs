/// A component that SSICaller runs; it sets done when it has finished.
public interface SSICallable
{
	void call(Bool done);
}
