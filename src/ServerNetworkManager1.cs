/*
 * Concrete subclass of NetworkManager1 that adds no members of its own.
 */
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio {
public class ServerNetworkManager1 : NetworkManager1
{
}

} // namespace
