// Stand-in for Photon LoadBalancing, test-only control (not Photon API): only tests call it, to read what the in-process
// server holds (rooms, their actors and properties, the job table), to take the server off the network and back, and
// to clear it between tests.
using System.Linq;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon.LoadBalancing {
	public static class PhotonTestControl {
		// Offline, every connected client is dropped (the server's disconnect) and new connections fail.
		public static bool online {
			get { return LoadBalancingServer.online; }
			set { LoadBalancingServer.setOnline(value); }
		}

		public static object roomProperty(string room, string key) {
			LoadBalancingServer.GameRoom r = LoadBalancingServer.room(room);
			return r == null ? null : r.properties[key];
		}

		// The actors' user ids by actor number; inactive actors (left, coming back) are marked "(inactive)".
		public static string[] actors(string room) {
			LoadBalancingServer.GameRoom r = LoadBalancingServer.room(room);
			return r == null ? new string[0] : r.actors.Select(a => a.number + ":" + a.userId + (a.client == null ? " (inactive)" : "")).ToArray();
		}

		public static Hashtable[] jobs() { return LoadBalancingServer.jobs.ToArray(); }

		public static void reset() { LoadBalancingServer.reset(); }
	}
}
