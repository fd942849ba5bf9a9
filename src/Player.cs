using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// A player's body, local or remote.
	/// </summary>
	public class Player : NetworkComponent
	{
		[HideInInspector]
		public PlayerCamera Camera;

		/// <summary>
		/// Identity and link of the player in the peer-to-peer version.
		/// </summary>
		[HideInInspector]
		public NetUid uid;
		[HideInInspector]
		public NetworkConnection Connection;
	}
}
