/*
 * MonoBehaviour whose only member is an empty Start method.
 */
using System.Net.Sockets;
using UnityEngine;

using UnityEngine.Networking;

namespace Oblerio {
public class ServerSender : MonoBehaviour {
	void Start () {
	}
}

} // namespace
