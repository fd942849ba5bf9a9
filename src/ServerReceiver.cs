/*
 * MonoBehaviour whose only member is an empty Start method.
 */
using System.Net.Sockets;
using UnityEngine;

using UnityEngine.Networking;

namespace Oblerio {
public class ServerReceiver : MonoBehaviour
{
	void Start () {
	}
}

} // namespace
