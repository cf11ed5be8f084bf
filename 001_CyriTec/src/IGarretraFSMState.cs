/// A state of a GarretraFSM.
public interface IGarretraFSMState
{
	void onEntry(IGarretraFSMState from);
	void onUpdate();
	void onExit();
}
