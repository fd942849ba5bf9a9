using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    /// <summary>
    /// Signature of the weapons' remote handlers; they read their payload from reader in the order
    /// the sender wrote it.
    /// </summary>
    public delegate void MessageHandler(PlayerInfo pi, NetworkMessageType message_type, NetworkReader reader);
    public delegate void NetworkConnectionMessage(NetworkConnection connection, NetworkReader reader, int channel_id, byte[] data);
}
