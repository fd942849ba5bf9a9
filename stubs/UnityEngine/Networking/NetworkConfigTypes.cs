// Engine stand-in: UnityEngine.Networking transport settings and events (QosType, NetworkEventType, ConnectionConfig, HostTopology), written from the callers in src/.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public enum QosType { Reliable, Unreliable, ReliableSequenced, UnreliableSequenced }

	public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing, BroadcastEvent }

	public class ConnectionConfig
	{
		readonly List<QosType> channels = new List<QosType>();

		/// <summary>Channel kinds in the order added; the index is the channel id.</summary>
		public List<QosType> Channels { get { return channels; } }

		/// <summary>Kept only; the transport does not use it.</summary>
		public byte NetworkDropThreshold { get; set; } = 5;

		/// <summary>How many connect requests are sent before a connect fails.</summary>
		public byte MaxConnectionAttempt { get; set; } = 10;

		/// <summary>Adds a channel and returns its id.</summary>
		public byte AddChannel(QosType value)
		{
			channels.Add(value);
			return (byte)(channels.Count - 1);
		}
	}

	public class HostTopology
	{
		public HostTopology(ConnectionConfig config, int maxConnections)
		{
			Config = config ?? new ConnectionConfig();
			MaxConnections = maxConnections;
		}

		public ConnectionConfig Config { get; private set; }
		public int MaxConnections { get; private set; }
	}
}
