// Stand-in for the platform's in-app billing service, which cannot be had here: billing is ready, nothing is paid
// and a purchase never goes through. Only a test's own MarkBought call marks a product bought.
using System;
using System.Collections.Generic;

public static class InAppBilling
{
	static readonly HashSet<string> bought = new HashSet<string> ();

	/// Calls back once billing is ready: at once, and supported.
	public static void Ready (Action<bool> supported) { supported (true); }

	public static bool IsBought (string sku) { return bought.Contains (sku); }

	/// No payment can be taken, so every purchase fails.
	public static void Purchase (string sku, Action<bool> success) { success (false); }

	/// Product info; the stand-in knows only the product's id.
	public static string GetSkuInfo (string sku) { return sku; }

	/// For tests only.
	public static void MarkBought (string sku, bool is_bought)
	{
		if (is_bought) bought.Add (sku);
		else bought.Remove (sku);
	}
}
