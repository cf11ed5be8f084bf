// Stand-in for Steamworks.NET, test-only control (not Steam API): only tests call it, to own an
// app or DLC for the local user, to read the achievements stored by StoreStats, to accept an invite as the user would in Steam's UI,
// and to clear the in-memory Steam state between tests.
namespace Steamworks {
	public static class SteamTestControl {
		public static void setOwned(uint appId, bool owned) {
			if (owned) {
				SteamApps.owned.Add(appId);
			}
			else {
				SteamApps.owned.Remove(appId);
			}
		}

		public static bool isStored(string achievement) {
			return SteamUserStats.stored.Contains(achievement);
		}

		// The local user accepts an invite to the lobby in Steam's own UI: the running game gets Steam's join request.
		public static void acceptInvite(ulong lobby) {
			SteamAPI.queueCallback(new GameLobbyJoinRequested_t { m_steamIDLobby = new CSteamID(lobby) });
		}

		public static void reset() {
			SteamAPI.reset();
			SteamUserStats.reset();
			SteamMatchmaking.reset();
			SteamApps.owned.Clear();
		}
	}
}
