/*
 * Holds the scene's StoreManager, found at Awake, and the list that paid StartGameButtons add
 * themselves to, so a purchase can unlock each one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
	public class VrMissionsMenu : MonoBehaviour
	{
		[HideInInspector]
		public StoreManager store;
		[HideInInspector]
		public List<StartGameButton> PaidButtons = new List<StartGameButton>();
		
		void Awake()
		{
			store = FindObjectOfType<StoreManager>();
			if (store != null)
			{
				store.OnBillingReady(OnBillingReady);
			}
		}
			
		void OnBillingReady(bool supported)
		{
		}
	}
}
