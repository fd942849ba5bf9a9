using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking.Match;

namespace Oblerio
{
	/// <summary>
	/// Lists, creates and joins online matches through the engine's matchmaker. It sits beside the NetworkManager:
	/// a joined match starts its client; who created one hosts it on MatchCreated.
	/// </summary>
	public class MatchDiscovery : MonoBehaviour
	{
		public event Action MatchCreated;
		public List<MatchDesc> MatchList = new List<MatchDesc>();

		NetworkMatch match;
		Coroutine listing;

		void Awake()
		{
			match = gameObject.AddComponent<NetworkMatch>();
		}

		public void StartMatchList()
		{
			listing = StartCoroutine(list_matches());
		}

		public void StopMatchList()
		{
			StopCoroutine(listing);
		}

		IEnumerator list_matches()
		{
			while (true)
			{
				match.ListMatches(list => MatchList = list);
				yield return new WaitForSeconds(2f);
			}
		}

		public void CreateMatch(string name)
		{
			match.CreateMatch(name, created => { if (MatchCreated != null) MatchCreated(); });
		}

		public void JoinMatch(MatchDesc desc)
		{
			match.JoinMatch(desc.networkId, joined => { if (joined != null) UnityEngine.Networking.NetworkManager.singleton.StartClient(); });
		}
	}
}
