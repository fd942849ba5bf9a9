// Engine stand-in: the high-level networking API as a plain single-process host. The running NetworkManager is
// server and client at once; commands and client RPCs are plain calls that run in place.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	[AttributeUsage (AttributeTargets.Method)] public sealed class CommandAttribute : Attribute { }
	[AttributeUsage (AttributeTargets.Method)] public sealed class ClientRpcAttribute : Attribute { public int channel; }
	[AttributeUsage (AttributeTargets.Method)] public sealed class ServerAttribute : Attribute { }
	[AttributeUsage (AttributeTargets.Method)] public sealed class ClientAttribute : Attribute { }
	[AttributeUsage (AttributeTargets.Method)] public sealed class ClientCallbackAttribute : Attribute { }

	/// Marks a networked object; the host sets isLocalPlayer on the body the local player drives.
	public class NetworkIdentity : Behaviour
	{
		public bool isLocalPlayer;
	}

	public class NetworkClient
	{
		public static bool active { get; internal set; }
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public bool isServer { get { return NetworkManager.server_active; } }
		public bool isClient { get { return NetworkClient.active; } }

		public bool isLocalPlayer {
			get {
				var identity = GetComponent<NetworkIdentity> ();
				return isClient && identity != null && identity.isLocalPlayer;
			}
		}
	}

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;
		internal static bool server_active;

		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public string onlineScene;
		public NetworkClient client;
		string loading_scene;

		/// The first manager is the singleton and lasts across scene loads.
		void Awake ()
		{
			if (singleton != null) return;
			singleton = this;
			DontDestroyOnLoad (gameObject);
		}

		void OnDestroy ()
		{
			if (singleton == this) singleton = null;
		}

		public NetworkClient StartHost ()
		{
			OnStartHost ();
			StartServer ();
			return start_client ();
		}

		/// Starting with an online scene set loads it; OnServerSceneChanged follows once it is loaded.
		public bool StartServer ()
		{
			server_active = true;
			OnStartServer ();
			if (!string.IsNullOrEmpty (onlineScene) && onlineScene != Application.loadedLevelName) {
				loading_scene = onlineScene;
				Application.LoadLevel (onlineScene);
			}
			return true;
		}

		void OnLevelWasLoaded ()
		{
			if (loading_scene == null || loading_scene != Application.loadedLevelName) return;
			loading_scene = null;
			OnServerSceneChanged (Application.loadedLevelName);
		}

		public NetworkClient StartClient () { return start_client (); }

		NetworkClient start_client ()
		{
			client = new NetworkClient ();
			NetworkClient.active = true;
			OnStartClient (client);
			return client;
		}

		public void StopHost ()
		{
			OnStopHost ();
			StopServer ();
			StopClient ();
		}

		public void StopServer ()
		{
			if (!server_active) return;
			server_active = false;
			OnStopServer ();
		}

		public void StopClient ()
		{
			if (client == null) return;
			OnStopClient ();
			client = null;
			NetworkClient.active = false;
		}

		public virtual void OnStartServer () { }
		public virtual void OnStopServer () { }
		public virtual void OnServerSceneChanged (string sceneName) { }
		public virtual void OnStartHost () { }
		public virtual void OnStopHost () { }
		public virtual void OnStartClient (NetworkClient client) { }
		public virtual void OnStopClient () { }
	}
}

namespace UnityEngine.Networking.Match
{
	public class MatchDesc
	{
		public long networkId;
		public string name;
		public int currentSize;
	}

	/// The matchmaker as a plain in-memory list of this process's matches; it answers at once.
	public class NetworkMatch : MonoBehaviour
	{
		internal static readonly List<MatchDesc> matches = new List<MatchDesc> ();

		public void CreateMatch (string matchName, Action<MatchDesc> callback)
		{
			var match = new MatchDesc { networkId = matches.Count + 1, name = matchName, currentSize = 1 };
			matches.Add (match);
			callback (match);
		}

		public void ListMatches (Action<List<MatchDesc>> callback) { callback (new List<MatchDesc> (matches)); }

		/// Answers null when there is no such match.
		public void JoinMatch (long networkId, Action<MatchDesc> callback)
		{
			var match = matches.Find (m => m.networkId == networkId);
			if (match != null) match.currentSize++;
			callback (match);
		}
	}
}

namespace UnityEngine.Networking.NetworkSystem
{
	/// ScoreItem.cs imports this namespace and uses nothing from it.
	static class Imported { }
}
