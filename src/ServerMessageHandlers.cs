using System.Collections.Generic;

namespace Oblerio {

/// Handlers of server messages by message type
public class ServerMessageHandlers : Dictionary<NetworkMessageType, ServerMessageHandler> {
}

} // namespace
