// Stand-in for the game's room server (not part of this project): client ids, online counts, rooms, and room
// messages passed on to the room's other players. Match rules (invites, results, scene loads) are not rebuilt:
// they are sent through Send.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
	/// <summary>
	/// Speaks what ClientConnection, RoomManager and PlayersManager read and write; call Start once, Update every
	/// frame.
	/// </summary>
	public class RoomServer
	{
		class Client
		{
			public NetworkConnection Link;
			public int ID, Room = -1, Object, Uid, Team;
			public RoomType Type;
			public string Name;
			public Vector3 Position;
			public bool Spawned;
		}

		/// <summary>
		/// Hands on each packet cut to its size, so it can be passed on unchanged.
		/// </summary>
		class Socket : NetworkSocket
		{
			protected override void OnDataEvent (int id, int channel, byte[] buffer, int buffer_size, int size, byte error)
			{
				Connections[id].Receive (channel, buffer.AsSpan (0, size).ToArray ());
			}
		}

		NetworkSocket socket = new Socket ();
		NetworkConnectionMessageHandlers handlers = new NetworkConnectionMessageHandlers ();
		Dictionary<NetworkConnection, Client> clients = new Dictionary<NetworkConnection, Client> ();
		// Client ids are also the object ids of the players' bodies, so they start above RoomObjectID's.
		int next_id = 100, next_room;

		public void Start ()
		{
			foreach (NetworkMessageType type in Enum.GetValues (typeof (NetworkMessageType)))
				handlers[type] = relay;
			handlers[NetworkMessageType.ClientInfo] = on_client_info;
			handlers[NetworkMessageType.JoinRoom] = on_join_room;
			handlers[NetworkMessageType.PlayerSpawn] = on_player_spawn;
			handlers[NetworkMessageType.LeaveRoom] = (link, reader, channel, data) => leave (clients[link]);
			handlers[NetworkMessageType.LoadScene] = (link, reader, channel, data) => log (link, "LoadScene");
			handlers[NetworkMessageType.SceneLoaded] = (link, reader, channel, data) => log (link, "SceneLoaded " + reader.ReadString ());
			handlers[NetworkMessageType.DeviceHealth] = (link, reader, channel, data) =>
				log (link, "DeviceHealth " + reader.ReadInt32 () + " serial '" + reader.ReadString () + "' battery " + reader.ReadSingle ());

			socket.SocketPort = Config.ServerPort;
			socket.Broadcast.Port = NetworkConfig.ClientPort;
			socket.Broadcast.Key = NetworkConfig.BroadcastKey;
			socket.Broadcast.Interval = 500;
			socket.OnConnection += link => {
				link.OnReceive += handlers.ExecuteHandler;
				link.OnDisconnect += on_disconnect;
			};
			socket.Start ();
			socket.StartBroadcast (null);
			Debug.Log ("RoomServer: on " + NetworkTransport.BindAddress + ":" + Config.ServerPort);
		}

		public void Update ()
		{
			socket.Update ();
		}

		public void Stop ()
		{
			socket.ClosePort ();
		}

		/// <summary>
		/// Sends a message to a client on the reliable channel; a room message's first value is the object id.
		/// </summary>
		public void Send (int client_id, NetworkMessageType type, params object[] values)
		{
			foreach (var client in clients.Values.Where (c => c.ID == client_id))
				send (client, Message (type, values));
		}

		/// <summary>
		/// The message type byte, then the values as NetworkWriter writes them.
		/// </summary>
		public static byte[] Message (NetworkMessageType type, params object[] values)
		{
			var writer = new NetworkWriter ();
			writer.Write (type);
			foreach (var value in values)
			{
				switch (value)
				{
				case int v: writer.Write (v); break;
				case RoomObjectID v: writer.Write (v); break;
				case byte v: writer.Write (v); break;
				case long v: writer.Write (v); break;
				case float v: writer.Write (v); break;
				case bool v: writer.Write (v); break;
				case string v: writer.Write (v); break;
				case Vector3 v: writer.Write (v); break;
				default: throw new ArgumentException ("RoomServer.Message: " + value);
				}
			}
			return writer.ToArray ();
		}

		/// <summary>
		/// Version, device, client id (-1 when new), server id, scene; answered with the client id to keep.
		/// </summary>
		void on_client_info (NetworkConnection link, NetworkReader reader, int channel, byte[] data)
		{
			string version = reader.ReadString ();
			var client = new Client { Link = link, Name = reader.ReadString (), ID = reader.ReadInt32 () };
			if (client.ID < 0)
				client.ID = next_id;
			next_id = Math.Max (next_id, client.ID + 1);
			clients[link] = client;
			log (link, "ClientInfo " + version + " " + client.Name + " server " + reader.ReadInt64 () + " scene " + reader.ReadString ());
			send (client, Message (NetworkMessageType.ClientInfo, client.ID));
			send_counts ();
		}

		/// <summary>
		/// Room id -1 joins the open room of that type, or a new one; the room's spawned players are sent to the joiner.
		/// </summary>
		void on_join_room (NetworkConnection link, NetworkReader reader, int channel, byte[] data)
		{
			var client = clients[link];
			client.Object = reader.ReadInt32 ();
			client.Type = reader.ReadRoomType ();
			int room = reader.ReadInt32 ();
			if (room < 0)
			{
				var open = clients.Values.FirstOrDefault (c => c.Room >= 0 && c.Type == client.Type);
				room = open != null ? open.Room : next_room++;
			}
			client.Room = room;
			log (link, "JoinRoom " + room);
			send (client, Message (NetworkMessageType.JoinRoom, client.Object, room));
			foreach (var other in room_of (client).Where (c => c.Spawned))
				send (client, spawn_message (other, client.Object));
			send_counts ();
		}

		/// <summary>
		/// Uid, position, team in; passed on in the layout PlayersManager.OnPlayerSpawn reads.
		/// </summary>
		void on_player_spawn (NetworkConnection link, NetworkReader reader, int channel, byte[] data)
		{
			var client = clients[link];
			reader.ReadInt32 ();
			client.Uid = reader.ReadInt32 ();
			client.Position = reader.ReadVector3 ();
			client.Team = reader.ReadInt32 ();
			client.Spawned = true;
			foreach (var other in room_of (client))
				send (other, spawn_message (client, other.Object));
		}

		byte[] spawn_message (Client client, int object_id)
		{
			return Message (NetworkMessageType.PlayerSpawn, object_id, client.ID, client.Name, client.Uid, client.Position, 0f, true, client.Team);
		}

		void relay (NetworkConnection link, NetworkReader reader, int channel, byte[] data)
		{
			Client client;
			if (clients.TryGetValue (link, out client))
				foreach (var other in room_of (client))
					other.Link.Send (channel, data);
		}

		void leave (Client client)
		{
			if (client.Room < 0)
				return;
			foreach (var other in room_of (client))
				send (other, Message (NetworkMessageType.DisconnectRemote, other.Object, client.ID));
			client.Room = -1;
			client.Spawned = false;
			send_counts ();
		}

		void on_disconnect (NetworkConnection link)
		{
			Client client;
			if (!clients.TryGetValue (link, out client))
				return;
			log (link, "disconnected");
			leave (client);
			clients.Remove (link);
			send_counts ();
		}

		List<Client> room_of (Client client)
		{
			return clients.Values.Where (c => c != client && c.Room >= 0 && c.Room == client.Room).ToList ();
		}

		void send_counts ()
		{
			var online = Message (NetworkMessageType.OnlineClientsCount, clients.Count);
			var playing = Message (NetworkMessageType.OnlinePlayersCount, clients.Values.Count (c => c.Room >= 0));
			foreach (var client in clients.Values)
			{
				send (client, online);
				send (client, playing);
			}
		}

		void send (Client client, byte[] data)
		{
			client.Link.Send (socket.ReliableChannelID, data);
		}

		void log (NetworkConnection link, string text)
		{
			Client client;
			Debug.Log ("RoomServer: client " + (clients.TryGetValue (link, out client) ? client.ID : -1) + " " + text);
		}
	}
}
