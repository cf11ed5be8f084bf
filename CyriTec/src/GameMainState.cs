/*
 * Abstract base giving top-level game states entry, update and exit hooks.
 */
using UnityEngine;

public abstract class GameMainState : GARRETRAMonoBehaviour , IGarretraFSMState {

	public abstract void onEntry(IGarretraFSMState from);
	public abstract void onUpdate();
	public abstract void onExit();
}
