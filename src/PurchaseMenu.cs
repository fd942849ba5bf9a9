using System;

namespace Oblerio
{
	/// <summary>
	/// The purchase screen for one product; success tells whether it was bought.
	/// </summary>
	public static class PurchaseMenu
	{
		public static void Show(string sku, Action<bool> success)
		{
			InAppBilling.Purchase(sku, success);
		}
	}
}
