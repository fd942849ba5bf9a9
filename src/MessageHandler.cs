using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    /// <summary>
    /// Signature of the message handlers of both network versions (handlers may take a PlayerInfo and a
    /// NetworkReader); they read their payload from reader in the order the sender wrote it.
    /// </summary>
    public delegate void MessageHandler(NetworkConnection connection, NetworkMessageType message_type, TpsNetworkReader reader);
    public delegate void NetworkConnectionMessage(NetworkConnection connection, NetworkReader reader, int channel_id, byte[] data);
}
