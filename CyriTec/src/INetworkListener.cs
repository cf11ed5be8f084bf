using System.Collections.Generic;

/// <summary>
/// Receives the network events that NetworkManager passes on to its listeners.
/// </summary>
public interface INetworkListener
{
	void OnEvent(byte eventCode, Dictionary<byte, object> eventData);
}
