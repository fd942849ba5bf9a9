// Engine stand-in: UnityEngine.Networking.NetworkTransport, hosts, connections and broadcasts over UDP through LiteNetLib, written from the callers in src/.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LiteNetLib;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
	/// <summary>
	/// Each host is a LiteNetLib NetManager bound to BindAddress. Events are queued per host and handed out one per
	/// ReceiveFromHost call. Channel ids are LiteNetLib channel numbers; unreliable packets also carry it as a first byte. A broadcast is an unconnected datagram: "UNBC", key, version, subversion (int32
	/// little-endian each), then the payload; it is re-sent whenever a NetworkTransport call finds it due.
	/// Error bytes: 0 is OK, anything else a failure.
	/// </summary>
	public static class NetworkTransport
	{
		/// <summary>The IPv4 address every new host binds.</summary>
		public static string BindAddress = "127.0.0.1";

		/// <summary>The IPv4 addresses each broadcast is sent to.</summary>
		public static List<string> BroadcastAddresses = new List<string> { "127.0.0.1" };

		const byte Ok = 0, WrongHost = 1, WrongConnection = 2, WrongChannel = 3, NoResources = 4, BadMessage = 5,
			Timeout = 6, MessageTooLong = 7, WrongOperation = 8;
		const string ConnectKey = "UnityEngine.Networking";
		const int HeaderSize = 16;
		static readonly byte[] Magic = { (byte)'U', (byte)'N', (byte)'B', (byte)'C' };

		sealed class Conn { public int Id; public NetPeer Peer; public string Address; public int Port; public bool Closed; }

		sealed class Event
		{
			public NetworkEventType Type; public int ConnId; public int Channel; public byte Error; public byte[] Data;
			public string Address; public int Port;
		}

		sealed class Host
		{
			public NetManager Net; public QosType[] Channels; public int MaxConnections;
			public readonly Dictionary<int, Conn> Conns = new Dictionary<int, Conn>();
			public int NextConnId = 1;
			public readonly Queue<Event> Events = new Queue<Event>();
			public bool Listening; public int Key, Version, Subversion;
			public string BroadcastAddress; public int BroadcastPort; public byte[] BroadcastMessage;
		}

		sealed class Broadcast { public Host Host; public int Port; public byte[] Packet; public int Interval; public long Next; }

		static readonly List<Host> hosts = new List<Host>();
		static Broadcast broadcast;
		static bool started;

		public static bool IsStarted { get { Tick(); return started; } }

		public static void Init() { started = true; Tick(); }

		/// <summary>Stops every host and the broadcast; host ids start again from 0.</summary>
		public static void Shutdown()
		{
			foreach (Host h in hosts)
				if (h != null) h.Net.Stop();
			hosts.Clear();
			broadcast = null;
			started = false;
		}

		/// <summary>Binds BindAddress:port (0 = any free port); returns the host id, or -1.</summary>
		public static int AddHost(HostTopology topology, int port)
		{
			Tick();
			IPAddress address;
			// Every host binds BindAddress, by default loopback only, unlike Unity, where AddHost
			// without an address listens on all interfaces.
			if (topology == null || port < 0 || port > 65535 || !IPAddress.TryParse(BindAddress, out address)
				|| address.AddressFamily != AddressFamily.InterNetwork)
				return -1;
			var host = new Host { Channels = topology.Config.Channels.ToArray(), MaxConnections = topology.MaxConnections };
			var listener = new EventBasedNetListener();
			host.Net = new NetManager(listener) {
				UnconnectedMessagesEnabled = true,
				IPv6Enabled = false,
				ChannelsCount = (byte)Math.Clamp(host.Channels.Length, 1, 64),
				MaxConnectAttempts = Math.Max(1, (int)topology.Config.MaxConnectionAttempt),
			};
			listener.ConnectionRequestEvent += request => OnRequest(host, request);
			listener.PeerConnectedEvent += peer => OnConnected(host, peer);
			listener.PeerDisconnectedEvent += (peer, info) => OnDisconnected(host, peer, info);
			listener.NetworkReceiveEvent += (peer, reader, channel, method) => OnReceive(host, peer, reader, channel, method);
			listener.NetworkReceiveUnconnectedEvent += (endPoint, reader, type) => OnUnconnected(host, endPoint, reader);
			bool ok;
			try { ok = host.Net.Start(address, IPAddress.IPv6Any, port); }
			catch (Exception) { ok = false; }
			if (!ok) {
				host.Net.Stop();
				return -1;
			}
			started = true;
			hosts.Add(host);
			return hosts.Count - 1;
		}

		public static bool RemoveHost(int hostId)
		{
			Host h = Find(hostId);
			if (h == null) return false;
			hosts[hostId] = null;
			if (broadcast != null && broadcast.Host == h) broadcast = null;
			h.Net.Stop();
			return true;
		}

		/// <summary>Returns the new connection id; a failed or refused connect later gives its DisconnectEvent.</summary>
		public static int Connect(int hostId, string address, int port, int exceptionConnectionId, out byte error)
		{
			Tick();
			Host h = Find(hostId);
			if (h == null) { error = WrongHost; return 0; }
			IPAddress ip = Resolve(address);
			if (ip == null || port <= 0 || port > 65535) { error = BadMessage; return 0; }
			foreach (Conn c in h.Conns.Values)
				if (!c.Closed && c.Port == port && c.Address == ip.ToString()) { error = Ok; return c.Id; }
			NetPeer peer = h.Net.Connect(new IPEndPoint(ip, port), ConnectKey);
			if (peer == null) { error = NoResources; return 0; }
			var existing = peer.Tag as Conn;
			error = Ok;
			return existing != null && !existing.Closed ? existing.Id : NewConn(h, peer).Id;
		}

		/// <summary>Both ends get a DisconnectEvent, this side at once.</summary>
		public static bool Disconnect(int hostId, int connectionId, out byte error)
		{
			Tick();
			Host h = Find(hostId);
			if (h == null) { error = WrongHost; return false; }
			Conn c;
			if (!h.Conns.TryGetValue(connectionId, out c) || c.Closed) { error = WrongConnection; return false; }
			Close(h, c);
			error = Ok;
			return true;
		}

		public static bool DisconnectNetworkHost(int hostId, out byte error)
		{
			Tick();
			Host h = Find(hostId);
			if (h == null) { error = WrongHost; return false; }
			foreach (Conn c in new List<Conn>(h.Conns.Values))
				if (!c.Closed) Close(h, c);
			error = Ok;
			return true;
		}

		/// <summary>The channel id picks the QosType of the host's config and is LiteNetLib's channel number.</summary>
		public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
		{
			Tick();
			Host h = Find(hostId);
			if (h == null) { error = WrongHost; return false; }
			Conn c;
			if (!h.Conns.TryGetValue(connectionId, out c) || c.Closed || c.Peer.ConnectionState != ConnectionState.Connected) {
				error = WrongConnection;
				return false;
			}
			if (channelId < 0 || channelId >= h.Channels.Length || channelId >= 64) { error = WrongChannel; return false; }
			if (buffer == null || size < 0 || size > buffer.Length) { error = BadMessage; return false; }
			DeliveryMethod method = MethodOf(h.Channels[channelId]);
			try {
				if (method != DeliveryMethod.Unreliable)
					c.Peer.Send(buffer, 0, size, (byte)channelId, method);
				else {
					// LiteNetLib does not carry the channel of unreliable packets: it goes as a first byte.
					var packet = new byte[size + 1];
					packet[0] = (byte)channelId;
					Array.Copy(buffer, 0, packet, 1, size);
					c.Peer.Send(packet, (byte)channelId, method);
				}
			}
			catch (TooBigPacketException) { error = MessageTooLong; return false; }
			error = Ok;
			return true;
		}

		/// <summary>Hands out one queued event of the host (Nothing when none), copying data into buffer.</summary>
		public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer,
			int bufferSize, out int receivedSize, out byte error)
		{
			Tick();
			connectionId = 0; channelId = 0; receivedSize = 0; error = Ok;
			Host h = Find(hostId);
			if (h == null) return NetworkEventType.Nothing;
			h.Net.PollEvents();
			if (h.Events.Count == 0) return NetworkEventType.Nothing;
			Event e = h.Events.Dequeue();
			connectionId = e.ConnId;
			channelId = e.Channel;
			error = e.Error;
			if (e.Type == NetworkEventType.DataEvent)
				error = Copy(e.Data, buffer, bufferSize, out receivedSize);
			else if (e.Type == NetworkEventType.DisconnectEvent)
				h.Conns.Remove(e.ConnId);
			else if (e.Type == NetworkEventType.BroadcastEvent) {
				h.BroadcastAddress = e.Address;
				h.BroadcastPort = e.Port;
				h.BroadcastMessage = e.Data;
			}
			return e.Type;
		}

		public static void GetConnectionInfo(int hostId, int connectionId, out string address, out int port,
			out NetworkID network, out NodeID dstNode, out byte error)
		{
			Tick();
			address = ""; port = 0; network = NetworkID.Invalid; dstNode = NodeID.Invalid;
			Host h = Find(hostId);
			if (h == null) { error = WrongHost; return; }
			Conn c;
			if (!h.Conns.TryGetValue(connectionId, out c)) { error = WrongConnection; return; }
			address = c.Address;
			port = c.Port;
			error = Ok;
		}

		/// <summary>Sends at once and then every timeout ms until StopBroadcastDiscovery; one broadcast at a time.</summary>
		public static bool StartBroadcastDiscovery(int hostId, int broadcastPort, int key, int version, int subversion,
			byte[] buffer, int size, int timeout, out byte error)
		{
			Tick();
			Host h = Find(hostId);
			if (h == null) { error = WrongHost; return false; }
			if (broadcast != null) { error = WrongOperation; return false; }
			if (size < 0 || size > (buffer == null ? 0 : buffer.Length) || broadcastPort <= 0 || broadcastPort > 65535) {
				error = BadMessage;
				return false;
			}
			var packet = new byte[HeaderSize + size];
			Magic.CopyTo(packet, 0);
			BinaryPrimitives.WriteInt32LittleEndian(packet.AsSpan(4), key);
			BinaryPrimitives.WriteInt32LittleEndian(packet.AsSpan(8), version);
			BinaryPrimitives.WriteInt32LittleEndian(packet.AsSpan(12), subversion);
			if (size > 0) Array.Copy(buffer, 0, packet, HeaderSize, size);
			broadcast = new Broadcast { Host = h, Port = broadcastPort, Packet = packet, Interval = Math.Max(1, timeout) };
			Tick();
			error = Ok;
			return true;
		}

		public static void StopBroadcastDiscovery() { broadcast = null; }

		/// <summary>From now on the host gets a BroadcastEvent for each broadcast with exactly these values.</summary>
		public static bool SetBroadcastCredentials(int hostId, int key, int version, int subversion, out byte error)
		{
			Tick();
			Host h = Find(hostId);
			if (h == null) { error = WrongHost; return false; }
			h.Listening = true; h.Key = key; h.Version = version; h.Subversion = subversion;
			error = Ok;
			return true;
		}

		/// <summary>The sender of the last BroadcastEvent handed out: its address and its host's bound port.</summary>
		public static void GetBroadcastConnectionInfo(int hostId, out string address, out int port, out byte error)
		{
			Tick();
			address = ""; port = 0;
			Host h = Find(hostId);
			if (h == null) { error = WrongHost; return; }
			if (h.BroadcastMessage == null) { error = WrongOperation; return; }
			address = h.BroadcastAddress;
			port = h.BroadcastPort;
			error = Ok;
		}

		/// <summary>Copies the payload of the last BroadcastEvent handed out.</summary>
		public static void GetBroadcastConnectionMessage(int hostId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			Tick();
			receivedSize = 0;
			Host h = Find(hostId);
			if (h == null) { error = WrongHost; return; }
			if (h.BroadcastMessage == null) { error = WrongOperation; return; }
			error = Copy(h.BroadcastMessage, buffer, bufferSize, out receivedSize);
		}

		static Host Find(int hostId)
		{
			return hostId >= 0 && hostId < hosts.Count ? hosts[hostId] : null;
		}

		/// <summary>
		/// Broadcasts go out only when some NetworkTransport call runs this, so with no calls none
		/// are sent; Unity's transport re-sends on its own every timeout milliseconds.
		/// </summary>
		static void Tick()
		{
			Broadcast b = broadcast;
			long now = Environment.TickCount64;
			if (b == null || now < b.Next) return;
			b.Next = now + b.Interval;
			foreach (string a in BroadcastAddresses) {
				IPAddress ip;
				if (a == null || !IPAddress.TryParse(a, out ip)) continue;
				try { b.Host.Net.SendUnconnectedMessage(b.Packet, new IPEndPoint(ip, b.Port)); }
				catch (Exception) { }
			}
		}

		static byte Copy(byte[] data, byte[] buffer, int bufferSize, out int receivedSize)
		{
			int room = buffer == null ? 0 : Math.Max(0, Math.Min(bufferSize, buffer.Length));
			receivedSize = Math.Min(room, data.Length);
			if (receivedSize > 0) Array.Copy(data, buffer, receivedSize);
			return receivedSize < data.Length ? MessageTooLong : Ok;
		}

		static DeliveryMethod MethodOf(QosType qos)
		{
			switch (qos) {
			case QosType.Reliable: return DeliveryMethod.ReliableOrdered;
			case QosType.ReliableSequenced: return DeliveryMethod.ReliableSequenced;
			case QosType.UnreliableSequenced: return DeliveryMethod.Sequenced;
			default: return DeliveryMethod.Unreliable;
			}
		}

		static IPAddress Resolve(string address)
		{
			if (string.IsNullOrEmpty(address)) return null;
			IPAddress ip;
			if (!IPAddress.TryParse(address, out ip)) {
				try { ip = Array.Find(Dns.GetHostAddresses(address), a => a.AddressFamily == AddressFamily.InterNetwork); }
				catch (Exception) { return null; }
			}
			if (ip != null && ip.IsIPv4MappedToIPv6) ip = ip.MapToIPv4();
			return ip != null && ip.AddressFamily == AddressFamily.InterNetwork ? ip : null;
		}

		static string AddressOf(IPAddress address)
		{
			return (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString();
		}

		static Conn NewConn(Host h, NetPeer peer)
		{
			var c = new Conn { Id = h.NextConnId++, Peer = peer, Address = AddressOf(peer.Address), Port = peer.Port };
			peer.Tag = c;
			h.Conns[c.Id] = c;
			return c;
		}

		static void Close(Host h, Conn c)
		{
			c.Closed = true;
			h.Events.Enqueue(new Event { Type = NetworkEventType.DisconnectEvent, ConnId = c.Id });
			h.Net.DisconnectPeer(c.Peer);
		}

		static void OnRequest(Host h, ConnectionRequest request)
		{
			int open = 0;
			foreach (Conn c in h.Conns.Values)
				if (!c.Closed) open++;
			if (open >= h.MaxConnections) {
				request.Reject();
				return;
			}
			NetPeer peer = request.AcceptIfKey(ConnectKey);
			var existing = peer == null ? null : peer.Tag as Conn;
			if (peer != null && (existing == null || existing.Closed)) NewConn(h, peer);
		}

		static void OnConnected(Host h, NetPeer peer)
		{
			var c = peer.Tag as Conn;
			if (c != null && c.Closed) return;
			if (c == null) c = NewConn(h, peer);
			h.Events.Enqueue(new Event { Type = NetworkEventType.ConnectEvent, ConnId = c.Id });
		}

		static void OnDisconnected(Host h, NetPeer peer, DisconnectInfo info)
		{
			var c = peer.Tag as Conn;
			if (c == null || c.Closed) return;
			c.Closed = true;
			bool clean = info.Reason == DisconnectReason.RemoteConnectionClose || info.Reason == DisconnectReason.DisconnectPeerCalled;
			h.Events.Enqueue(new Event { Type = NetworkEventType.DisconnectEvent, ConnId = c.Id, Error = clean ? Ok : Timeout });
		}

		static void OnReceive(Host h, NetPeer peer, NetPacketReader reader, byte channel, DeliveryMethod method)
		{
			var c = peer.Tag as Conn;
			byte[] data = reader.GetRemainingBytes();
			reader.Recycle();
			if (method == DeliveryMethod.Unreliable) {
				if (data.Length == 0) return;
				channel = data[0];
				data = data.AsSpan(1).ToArray();
			}
			if (c != null && !c.Closed)
				h.Events.Enqueue(new Event { Type = NetworkEventType.DataEvent, ConnId = c.Id, Channel = channel, Data = data });
		}

		static void OnUnconnected(Host h, IPEndPoint from, NetPacketReader reader)
		{
			byte[] data = reader.GetRemainingBytes();
			reader.Recycle();
			if (!h.Listening || data.Length < HeaderSize || !data.AsSpan(0, 4).SequenceEqual(Magic)
				|| BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(4)) != h.Key
				|| BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(8)) != h.Version
				|| BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(12)) != h.Subversion)
				return;
			h.Events.Enqueue(new Event {
				Type = NetworkEventType.BroadcastEvent, Address = AddressOf(from.Address), Port = from.Port,
				Data = data.AsSpan(HeaderSize).ToArray(),
			});
		}
	}
}
