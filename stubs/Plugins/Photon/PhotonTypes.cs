// Stand-in for the Photon client library (ExitGames.Client.Photon): the hashtable, the protocol and
// status codes, and the operation responses and events that LoadBalancingClient hands to the game.
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon {
	public class Hashtable : Dictionary<object, object> {
		public new object this[object key] {
			get {
				object value;
				TryGetValue(key, out value);
				return value;
			}
			set { base[key] = value; }
		}
	}

	public enum ConnectionProtocol {
		Udp,
	}

	public enum StatusCode {
		Connect,
		Disconnect,
		DisconnectByServer,
	}

	public class OperationResponse {
		public byte OperationCode;
		public short ReturnCode;
		public string DebugMessage;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

		public object this[byte key] {
			get {
				object value;
				Parameters.TryGetValue(key, out value);
				return value;
			}
		}

		public string ToStringFull() {
			return string.Format("OperationResponse {0}: ReturnCode: {1} ({2}). Parameters: {{{3}}}", OperationCode, ReturnCode, DebugMessage, string.Join(", ", Parameters.Select(p => p.Key + "=" + p.Value)));
		}
	}

	public class EventData {
		public byte Code;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

		public object this[byte key] {
			get {
				object value;
				Parameters.TryGetValue(key, out value);
				return value;
			}
		}
	}
}
