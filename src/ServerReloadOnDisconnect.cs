/*
 * MonoBehaviour that declares no fields or methods of its own.
 */
using System.Net.Sockets;
using UnityEngine;

namespace Oblerio {
public class ServerReloadOnDisconnect : MonoBehaviour {
}

} // namespace
