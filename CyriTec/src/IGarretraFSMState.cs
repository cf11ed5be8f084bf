/// <summary>
/// A state of a GarretraFSM.
/// </summary>
public interface IGarretraFSMState
{
	void onEntry(IGarretraFSMState from);
	void onUpdate();
	void onExit();
}
