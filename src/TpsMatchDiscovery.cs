using UnityEngine;
using UnityEngine.Networking.Match;

namespace Oblerio
{
	// Extend MatchDiscovery Networking Clion
	// MatchDiscovery should be located at scene at Networking Clion
	// SO this class for match control
	public class TpsMatchDiscovery : MonoBehaviour
	{
		MatchDiscovery discovery;
		NetworkManager2 manager; // Extended manager class

		void Start ()
		{
			manager = GetComponent<NetworkManager2> ();
			discovery = GetComponent<MatchDiscovery> ();

			// Subscribed before listing starts so a match created later goes to StartHost.
			discovery.MatchCreated += MatchCreated;
			discovery.StartMatchList ();
		}

		void MatchCreated ()
		{
			// Must be set before StartHost so the host loads the MP-01 scene.
			manager.onlineScene = "MP-01";
			manager.StartHost ();
		}

		void OnGUI ()
		{
			if (GUILayout.Button ("Create Room")) {
				// Listing is stopped before create or join so the list does not refresh during it.
				discovery.StopMatchList ();
				discovery.CreateMatch ("MP-01");
			}

			if (discovery.MatchList.Count > 0) {
				GUILayout.Label ("Current rooms");
			}
			foreach (MatchDesc desc in discovery.MatchList) {
				if (GUILayout.Button (desc.name)) {
					discovery.StopMatchList ();
					discovery.JoinMatch (desc);
				}
			}
		}

	}
}
