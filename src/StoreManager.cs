using System;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// The store: tells when billing is ready and whether the missions unlock was bought.
	/// </summary>
	public class StoreManager : MonoBehaviour
	{
		// Every paid mission button sells this one unlock.
		const string VR_MISSIONS_SKU = "level_002";

		public void OnBillingReady(Action<bool> supported)
		{
			InAppBilling.Ready(supported);
		}

		public string GetSkuInfo(string sku)
		{
			return InAppBilling.GetSkuInfo(sku);
		}

		public void IsVrMissionsUnlocked(Action<bool> callback)
		{
			callback(InAppBilling.IsBought(VR_MISSIONS_SKU));
		}
	}
}
