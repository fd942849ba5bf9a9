/*
 * Level button that fades out and loads Level, or, for a level with an SKU on a mobile build,
 * first asks the store whether missions are unlocked and otherwise offers a purchase. On start it
 * picks which of the Time, Price and BlockedImage elements show: GearVR-blocked levels read LOCKED
 * and refuse clicks, free levels show Time, paid ones show Price and wait for billing. Paid
 * buttons join the parent VrMissionsMenu's PaidButtons, so one successful purchase unlocks each of
 * them.
 */
using System;
using UnityEngine;

namespace Oblerio
{
	public class StartGameButton : MenuButton
	{
		public string Level;
		public string SKU;
		public bool Blocked;
		public bool BlockedOnGearVR;
		
		protected StoreManager store;
		
		private VrMissionsMenu menu;

		protected override void OnStart()
		{
			// Blocking level on GearVR
			if (PlatformInfo.IsGearVR && BlockedOnGearVR)
			{
				EnableElement("BlockedImage", true);
				EnableElement("Price",        false);
				EnableElement("Time",         true);
				SetText("Time", "LOCKED");

				Blocked = true;
				return;
			}
			
			store = FindObjectOfType<StoreManager>();
			if (String.IsNullOrEmpty(SKU) || store == null)
			{
				EnableElement("Time",  true);
				EnableElement("Price", false);
			}
			else
			{
				EnableElement("Time",  false);
				EnableElement("Price", true);

				// The billing callback decides the price text, while purchase checks wait until a
				// click.
				store.OnBillingReady(OnBillingReady);
				
				menu = GetComponentInParent<VrMissionsMenu>();
				menu.PaidButtons.Add(this);
			}
		}
		
		private void OnBillingReady(bool supported)
		{
			if (!supported)
			{
				SetText("Price", "$");
				EnableElement("Time", false);
				return;
			}
			
			IsBuyed(delegate(bool is_buyed)
				{
					if (is_buyed)
					{
						SetText("Price", string.Empty);
						EnableElement("Time",  true);
					}
					else
					{
						var sinfo = store.GetSkuInfo(SKU);
						EnableElement("Time",  false);
					}
				});
		}
		
		protected override void OnClick()
		{
			if (!enabled)
				return;

			if (Blocked)
				return;

			// Editor and non-mobile runs skip the store and open the level directly, as do buttons
			// with no SKU or no store.
			if (store == null || String.IsNullOrEmpty(SKU) || Application.isEditor || !Application.isMobilePlatform)
			{
				OpenLevel();
				return;
			}

			IsBuyed(delegate(bool is_buyed) {
				if (is_buyed)
				{
					OpenLevel();
				}
				else
				{
					PurchaseMenu.Show(SKU, PurchaseMenuCallback);
				}
			});
		}
		
		private void OpenLevel()
		{
			// Disabling the button makes later clicks return early, so the level loads once.
			enabled = false;
			MusicManager.Stop();
			SoundManager.Play("Click_Heavy_00");
			
			PauseMenu pause = GetComponentInParent<PauseMenu>();
			// true pauses game time only, without the menu camera swap.
			if (pause != null)
				pause.Toggle(true);
			
			AnalyticsApi.LogEvent(gameObject.name, "level.load", "name", Level);
			Fade.FadeOut(OpenLevel2);
		}
		
		private void OpenLevel2()
		{
			Game.ChangeScene(Level);
		}
		
		private void PurchaseMenuCallback(bool success)
		{
			if (success)
			{
				// Every registered paid button is unlocked, not only the one clicked.
				foreach (var btn in menu.PaidButtons)
				{
					btn.UnlockPaidButton();
				}
			}
		}
		
		private void IsBuyed(Action<bool> callback)
		{
			store.IsVrMissionsUnlocked(callback);
		}

		public void UnlockPaidButton()
		{
			EnableElement("Time",  true);
			SetText("Time", "NEW");
			SetText("Price", string.Empty);
		}
	}
}
