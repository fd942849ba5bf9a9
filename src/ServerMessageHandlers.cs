using System.Collections.Generic;
using UnityEngine.Networking;

namespace Oblerio {

/// Handler of one server message; the reader stands past the message type byte
public delegate void ServerMessageHandler (NetworkReader reader, int channel_id, byte[] data);

/// Handlers of server messages by message type
public class ServerMessageHandlers : Dictionary<NetworkMessageType, ServerMessageHandler> {
}

} // namespace
