/*
 * A readable socket with no bytes available means the peer closed; socket errors also count as
 * disconnected.
 */
using System.Net.Sockets;

namespace Oblerio {
	internal static class SocketExtensions {
		public static bool IsConnected (this Socket socket) {
			try {
				return !(socket.Poll (1, SelectMode.SelectRead) && socket.Available == 0);
			} catch (SocketException) {
				return false;
			}
		}
	}
}
