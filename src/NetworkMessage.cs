/*
 * Gives a networked object its identity, a table of per-type message handlers and send helpers.
 * Awake looks up a RoomManager and a peer NetworkManager; Start registers with the room unless
 * SkipAddNetworkObject is set, and OnDestroy unregisters. Each send goes to the room's server
 * connection and to the peer manager, whichever are present. Every Init call returns the same
 * writer held by this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
	[RequireComponent(typeof(NetworkObject))]
	public class NetworkComponent : MonoBehaviour
	{
		[HideInInspector]
		public NetworkObject net;

		/// <summary>
		/// Subclasses that override Awake must call base.Awake, or net stays null.
		/// </summary>
		protected virtual void Awake()
		{
			net = GetComponent<NetworkObject>();
		}
	}
	
	public class NetworkMessageHandlers : Dictionary<NetworkMessageType, MessageHandler>
	{
	}

	[DisallowMultipleComponent]
	public sealed class NetworkObject : MonoBehaviour
	{
		[HideInInspector]
		public RoomManager manager;

		/// <summary>
		/// The peer-to-peer manager when the scene runs on one: it hands this object its messages and takes its sends.
		/// </summary>
		[HideInInspector]
		public NetworkManager peers;

		[HideInInspector]
		public bool SkipAddNetworkObject;
		
		public RoomObjectID ID;
		
		void Awake()
		{
			manager = FindObjectOfType<RoomManager>();
			peers = FindObjectOfType<NetworkManager>();
		}
		
		void Start()
		{
			if (manager != null && !SkipAddNetworkObject)
					manager.AddNetworkObject(this);
		}
		
		public void AddMessageHandler(NetworkMessageType type, MessageHandler handler)
		{
			// A second handler for the same type throws, since Dictionary.Add rejects duplicate
			// keys.
			MessageHandlers.Add(type, handler);
			if (peers != null)
			{
				peers.AddNetworkObject(this);
				peers.AddObjectMessageType(type);
			}
		}

		#region Writers

		// methods
		public NetworkWriter InitWriter()
		{
			if (writer == null)
				writer = new NetworkWriter();

			return writer;
		}

		/// <summary>
		/// Rewinds the shared writer and starts a message: type byte, then UID.
		/// </summary>
		public NetworkWriter InitWriter(NetworkMessageType type)
		{
			if (writer == null)
				writer = new NetworkWriter();

			writer.Write(type);
			writer.Write(UID);
			return writer;
		}

		public NetworkWriter InitDirectWriter(NetworkMessageType type, PlayerInfo pi)
		{
			return InitDirectWriter(type, pi.ID);
		}

		/// <summary>
		/// A direct message starts with a zero byte and the target player id, then the type as one
		/// byte and UID; rewinding first overwrites anything the writer held.
		/// </summary>
		public NetworkWriter InitDirectWriter(NetworkMessageType type, int player_id)
		{
			if (writer == null)
				writer = new NetworkWriter();
			else
				writer.SeekZero ();

			writer.Write ((byte)0);
			writer.Write(player_id);
			writer.Write((byte)type);
			writer.Write(UID);

			return writer;
		}
		#endregion

		// Intrenal
		[HideInInspector]
		public int UID
		{
			get
			{
				// A nonzero scene ID wins; otherwise the runtime uid applies, which is -1 until
				// set. Example: ID 0 and uid 7 give 7.
				return (int)ID != 0 ?(int)ID: uid;
			}
			set
			{
				uid = value;
			}
		}
		private int uid = -1;
		public NetworkMessageHandlers MessageHandlers = new NetworkMessageHandlers();
		private NetworkWriter writer;

		void OnDestroy()
		{
			if (manager != null)
				manager.RemoveNetworkObject(this);
		}

		public void SendReliable(NetworkWriter writer)
		{
			// maybe it's destroyed offline
			SendReliable(writer.ToArray());
		}

		public void SendReliable(byte[] data)
		{
			// One call can deliver the same bytes to both the room server and the peer manager.
			if (manager != null && manager.Connection != null && manager.Connection.Server != null)
				manager.Connection.Server.Send(manager.Connection.Socket.ReliableChannelID, data);
			if (peers != null)
				peers.SendReliable(data);
		}

		public void SendUnReliable(byte[] data)
		{
			if (manager != null && manager.Connection != null && manager.Connection.Server != null)
				manager.Connection.Server.Send(manager.Connection.Socket.UnreliableChannelID, data);
			if (peers != null)
				peers.SendUnReliable(data);
		}
	}
}
