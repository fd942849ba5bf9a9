using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{	
	// Used for direct connection to local network server
	// Normal version using passiv broadcast listeining and pings
	// This version using active broadcast sending and listening

	public class NetworkDiscovery : NetworkBehaviour
	{
		const int kMaxBroadcastMsgSize = 1024;

		[SerializeField] public int m_BroadcastPort = 47777;
		[SerializeField] public int m_BroadcastKey = 1000;
		[SerializeField] public int m_BroadcastVersion = 1;
		[SerializeField] public int m_BroadcastSubVersion = 1;
		[SerializeField] public string m_BroadcastData = "HELLO";
		[SerializeField] public bool m_ShowGUI = true;
		[SerializeField] public int m_OffsetX;
		[SerializeField] public int m_OffsetY;

		public int hostId = -1;
		public bool running;
		private bool m_IsServer;
		private bool m_IsClient;

		byte[] msgOutBuffer;
		byte[] msgInBuffer;

		HostTopology defaultTopology;


		public bool isServer {
			get { return m_IsServer; }
			set { m_IsServer = value; } // For local win other host starts only to server
		}

		public bool isClient {
			get { return m_IsClient; }
			set { m_IsClient = value; } // For local win other host may starts only to client
		}


		static byte[] StringToBytes (string str)
		{
			// Two bytes per char, so a 10 character string becomes 20 bytes; BytesToString expects
			// the same layout.
			byte[] bytes = new byte[str.Length * sizeof(char)];
			Buffer.BlockCopy (str.ToCharArray (), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		static string BytesToString (byte[] bytes)
		{
			// An odd trailing byte is dropped by the division.
			char[] chars = new char[bytes.Length / sizeof(char)];
			Buffer.BlockCopy (bytes, 0, chars, 0, bytes.Length);
			return new string (chars);
		}

		static string GetLocalIP ()
		{
			IPHostEntry host;
			string localIP = "";
			host = Dns.GetHostEntry (Dns.GetHostName ());
			foreach (IPAddress ip in host.AddressList) {
				// Takes the first IPv4 address found, or an empty string if there is none.
				if (ip.AddressFamily == AddressFamily.InterNetwork) {
					localIP = ip.ToString ();
					break;
				}
			}
			return localIP;
		}

		public bool Initialize ()
		{
			if (!NetworkTransport.IsStarted) {
				NetworkTransport.Init ();
			}

			// Messages buffer
			msgInBuffer = new byte[kMaxBroadcastMsgSize];

			// Broadcasts protocol
			ConnectionConfig conf = new ConnectionConfig ();
			conf.AddChannel (QosType.Reliable);
			// One connection on one reliable channel is enough for discovery.
			defaultTopology = new HostTopology (conf, 1);

			if (m_IsServer) {
				StartAsServer ("MP-01");
			}

			if (m_IsClient) {
				// Immediately run in client mode
				StartAsClient ();
			}

			return true;
		}

		public bool StartAsClient ()
		{
			if ((hostId != -1) || running) {
				Debug.LogWarning ("NetworkDiscovery StartAsClient already started");
				return false;
			}

			// Clients bind the broadcast port itself, so only one listener per machine can bind
			// it.
			hostId = NetworkTransport.AddHost (defaultTopology, m_BroadcastPort);
			if (hostId == -1) {
				Debug.LogError ("NetworkDiscovery StartAsClient - addHost failed");
				return false;
			}

			byte error; // Listens and redirects
			NetworkTransport.SetBroadcastCredentials (hostId, m_BroadcastKey, m_BroadcastVersion, m_BroadcastSubVersion, out error);
			msgInBuffer = new byte[kMaxBroadcastMsgSize];

			// Works like BroadcastRaw but no broadcast should be used if you just want to receive broadcast
			running = true;
			m_IsClient = true;
			Debug.Log ("StartAsClient Discovery listening");
			return true;
		}

		public bool StartAsServer (string level_name)
		{
			if ((hostId != -1) || running) {
				Debug.LogWarning ("NetworkDiscovery StartAsServer already started");
				return false;
			}

			// Port 0 lets the transport pick any free port, since the server only sends.
			hostId = NetworkTransport.AddHost (defaultTopology, 0);// No needed port binding/No binding needed or allowed for server
			if (hostId == -1) {
				Debug.LogError ("NetworkDiscovery StartAsServer - addHost failed");
				return false;
			}

			// Fields are joined with ':', so the host name and level name must not contain ':'.
			m_BroadcastData = "vrtps:" + Dns.GetHostName () + ":" + GetLocalIP () + ":" + UnityEngine.Networking.NetworkManager.singleton.networkPort + ":" + level_name;
			Debug.Log ("BroadcastData: " + m_BroadcastData);

			msgOutBuffer = StringToBytes (m_BroadcastData); // should fit ~ 1400 byte packet
			byte error;
			// Rebroadcasts every 5000 ms until stopped.
			if (!NetworkTransport.StartBroadcastDiscovery (hostId, m_BroadcastPort, m_BroadcastKey, m_BroadcastVersion, m_BroadcastSubVersion, msgOutBuffer, msgOutBuffer.Length, 5000, out error)) {
				Debug.LogError ("NetworkDiscovery StartBroadcast failed err: " + error);
				NetworkTransport.RemoveHost (hostId);
				hostId = -1;
				return false;
			}

			running = true;
			m_IsServer = true;
			Debug.Log ("StartAsServer Discovery broadcasting");

			DontDestroyOnLoad (gameObject);
			return true;
		}

		public void StopClient ()
		{
			StopBroadcast ();
		}

		public void StopBroadcast ()
		{
			if (hostId == -1) {
				Debug.LogError ("NetworkDiscovery StopBroadcast not initialized");
				return;
			}

			if (!running) {
				Debug.LogWarning ("NetworkDiscovery StopBroadcast not started");
				return;
			}
			if (m_IsServer) { 
				try {
					NetworkTransport.StopBroadcastDiscovery ();
				} catch (System.Exception) {
					// Driver specific error 
				}
			}
			// Stop all
			NetworkTransport.RemoveHost (hostId);
			// Resetting hostId and running allows a later StartAsServer or StartAsClient to
			// succeed.
			hostId = -1;
			running = false;
			m_IsServer = false;
			m_IsClient = false;
			msgInBuffer = null;
			Debug.Log ("Stopped Discovery broadcasting");

		}

		void Update ()
		{
			if (hostId == -1) {
				return;
			}
			if (m_IsServer) {
				
				return;
			}

			// If client, also listen
			int connectionId;
			int channelId;
			int receivedSize;
			byte error;

			// Drains every queued event this frame until Nothing comes back.
			NetworkEventType networkEvent = NetworkEventType.DataEvent;
			do {
				networkEvent = NetworkTransport.ReceiveFromHost (hostId, out connectionId, out channelId, msgInBuffer, kMaxBroadcastMsgSize, out receivedSize, out error);

				if (networkEvent == NetworkEventType.BroadcastEvent) {
					NetworkTransport.GetBroadcastConnectionMessage (hostId, msgInBuffer, kMaxBroadcastMsgSize, out receivedSize, out error);

					string senderAddr;
					int senderPort;
					NetworkTransport.GetBroadcastConnectionInfo (hostId, out senderAddr, out senderPort, out error);

					OnReceivedBroadcast (senderAddr, senderPort, BytesToString (new ArraySegment<byte> (msgInBuffer, 0, receivedSize).ToArray ()));
				}
			} while (networkEvent != NetworkEventType.Nothing);
		}
		
		public virtual void OnReceivedBroadcast (string fromAddress, int fromPort, string data)
		{
			Debug.Log ("Got broadcast from [" + fromAddress + "] " + data);

			// process message
			string[] tokens = data.Split (':');
			// The "vrtps:host:address:port:level" message built by StartAsServer carries the same
			// address and port as "NetworkManager:address:port".
			if (tokens.Length == 5 && tokens [0] == "vrtps") {
				tokens = new string[] { "NetworkManager", tokens [2], tokens [3] };
			}
			if (tokens.Length != 3) {
				// Expected network configuration; Compatible versions; packet without network manager?
				return;
			}
			// At least Discover packets correct here
			if (tokens [0] != "NetworkManager") {
				// Not a network manager packet
				return;
			}

			if (UnityEngine.Networking.NetworkManager.singleton != null) {
				// Joins only while no client exists, so the first valid broadcast wins and later
				// ones are ignored.
				if (UnityEngine.Networking.NetworkManager.singleton.client == null) {
					// Found server are ready to handle next step

					UnityEngine.Networking.NetworkManager.singleton.networkAddress = tokens [1]; // Networks configuration
					// Throws FormatException if the port field is not a number.
					UnityEngine.Networking.NetworkManager.singleton.networkPort = Convert.ToInt32 (tokens [2]);
					UnityEngine.Networking.NetworkManager.singleton.StartClient ();
				}
			}						
		}
	}
}
