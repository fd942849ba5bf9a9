/*
 * Extends Unity's NetworkManager so that other code can read the current role and subscribe to
 * role changes. The overridden start and stop callbacks set the isServer, isClient and isHost
 * flags before calling the base handling. Server start, server stop and client start also raise C#
 * events. StopAll reads those flags to decide which stop calls to make. OnEnable destroys any
 * second manager so that one instance remains.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
	public class NetworkManager2 : UnityEngine.Networking.NetworkManager
	{
		[HideInInspector]
		public bool isServer;
		[HideInInspector]
		public bool isClient;
		[HideInInspector]
		public bool isHost;

		public event Action OnStartServerEvent;
		public event Action OnStopServerEvent;
		public event Action<NetworkClient> OnStartClientEvent;


		void OnEnable ()
		{
			// Destroys this object only when another manager already holds the singleton. The
			// first instance survives.
			if ((UnityEngine.Networking.NetworkManager.singleton != null) && (UnityEngine.Networking.NetworkManager.singleton != this)) {
				// Allow single instance only
				Destroy (gameObject);
			}
		}

		public override void OnStartServer ()
		{
			isServer = true;
			base.OnStartServer ();

			// An event with no subscribers is null, so the check skips raising it when nothing
			// listens.
			if (OnStartServerEvent != null) {
				OnStartServerEvent ();
			}
		}

		public override void OnStopServer ()
		{
			isServer = false;
			base.OnStopServer ();

			if (OnStopServerEvent != null) {
				OnStopServerEvent ();
			}
		}

		public override void OnServerSceneChanged (string sceneName)
		{
			base.OnServerSceneChanged (sceneName);
			// Clears onlineScene after the base handling, so a scene name set before a start, such
			// as the one TpsMatchDiscovery sets, applies to that start only.
			onlineScene = null;
		}

		public override void OnStartHost ()
		{
			isClient = true;
			isHost = true;
			base.OnStartHost ();
			// Callback do not exists 
		}

		public override void OnStopHost ()
		{
			isClient = false;
			isHost = false;
			base.OnStopHost ();
			// Callback do not exists 
		}

		public override void OnStartClient (NetworkClient client)
		{
			isClient = true;
			base.OnStartClient (client);

			if (OnStartClientEvent != null) {
				OnStartClientEvent (client);
			}
		}

		public override void OnStopClient ()
		{
			isClient = false;
			base.OnStopClient ();
			// Callback do not exists 
		}

		void OnApplicationQuit ()
		{
		}

		void OnApplicationPause (bool pauseStatus)
		{

		}

		/// <summary>
		/// Checks host, then server, then client. Each check depends on the flags that the
		/// callbacks above keep current.
		/// </summary>
		public void StopAll ()
		{
			// Explicit stop anything
			if (isHost) {
				StopHost ();
			}

			if (isServer) {
				StopServer ();
			}

			if (isClient) {
				StopClient ();
			}
		}
	} // end class
}
