/// <summary>
/// A component that SSICaller runs; it sets done when it has finished.
/// </summary>
public interface SSICallable
{
	void call(Bool done);
}
