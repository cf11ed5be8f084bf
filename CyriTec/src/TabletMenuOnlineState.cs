/*
 * A tablet menu state whose enter and leave hooks do nothing.
 */
using UnityEngine;

public class TabletMenuOnlineState : BasicBusMenuState, Company.Friend, NetworkManager.Friend {

	protected override void onEnter () {}
	protected override void onLeave () {}
}
