using System.Collections.Generic;

/// Receives the network events that NetworkManager passes on to its listeners.
public interface INetworkListener
{
	void OnEvent(byte eventCode, Dictionary<byte, object> eventData);
}
